using System;
using System.Xml.Serialization;

namespace MWLib
{
		/// <summary>
		/// User settings, stored with ObjectXMLSerializer in AppSettings\app.xml:
		/// &lt;AppSettings&gt;&lt;Font/&gt;&lt;Mode/&gt;&lt;ErrorLog/&gt;&lt;EnableHWMode/&gt;&lt;EnableWizards/&gt;&lt;EnableAdvancedEditor/&gt;&lt;/AppSettings&gt;
		/// </summary>
		[Serializable]
		[XmlRoot("AppSettings")]
		public class AppSettings
		{
				public AppSettings()
				{
				}

				/// <summary>
				/// Font family name of the editor.
				/// </summary>
				[XmlElement("Font")]
				public string Font { get; set; } = "";

				/// <summary>
				/// "Prohibited", "Invisible" or empty for normal.
				/// </summary>
				[XmlElement("Mode")]
				public string Mode { get; set; } = "";

				/// <summary>
				/// "0" or "1".
				/// </summary>
				[XmlElement("ErrorLog")]
				public string ErrorLog { get; set; } = "";

				/// <summary>
				/// "0" disables, anything else enables.
				/// </summary>
				[XmlElement("EnableHWMode")]
				public string EnableHWMode { get; set; } = "";

				[XmlElement("EnableWizards")]
				public string EnableWizards { get; set; } = "";

				[XmlElement("EnableAdvancedEditor")]
				public string EnableAdvancedEditor { get; set; } = "";
		}
}
