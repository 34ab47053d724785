using System;
using System.Net;
using MW3r;
using Xunit;

namespace MacroWorks.Tests
{
	/// <summary>
	/// Help > Check for Updates: the version file comes from the local stand-in server (stubs/VersionServer).
	/// </summary>
	public class MainGUIVersionCheckTests
	{
		private const string VersionXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><MacroWorks><Name>MacroWorks 3.1</Name><Version>3.1.99.0</Version><Download>http://localhost/MacroWorks3.1.zip</Download></MacroWorks>";

		[Fact]
		public void NewerVersionIsFoundInTheServedFile()
		{
			int port = 18000 + new Random().Next(1000);
			using (VersionServer.Server server = new VersionServer.Server(port, VersionXml))
			{
				Environment.SetEnvironmentVariable("MW3_VERSION_URL", server.Url);
				try
				{
					Assert.Equal(server.Url, MainGUI.VersionFileURL());
					string xml;
					using (WebClient wc = new WebClient())
					{
						xml = wc.DownloadString(MainGUI.VersionFileURL());
					}
					string[] newer = MainGUI.NewerVersion(xml, "3.1.0.0");
					Assert.NotNull(newer);
					Assert.Equal("3.1.99.0", newer[0]);
					Assert.Equal("MacroWorks 3.1", newer[1]);
					Assert.Equal("http://localhost/MacroWorks3.1.zip", newer[2]);
					Assert.Null(MainGUI.NewerVersion(xml, "3.1.99.0"));
				}
				finally
				{
					Environment.SetEnvironmentVariable("MW3_VERSION_URL", null);
				}
			}
		}

		[Fact]
		public void WithoutTheSettingTheProductUrlIsUsed()
		{
			Environment.SetEnvironmentVariable("MW3_VERSION_URL", null);
			Assert.Equal(MWLib.MW.VersionXMLURL, MainGUI.VersionFileURL());
		}
	}
}
