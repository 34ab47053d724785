namespace MWLib
{
		/// <summary>
		/// An installed web browser (registry StartMenuInternet), as offered for URL shortcuts.
		/// </summary>
		public class Browser
		{
				public Browser()
				{
				}

				public string Name { get; set; }

				/// <summary>
				/// Command that starts the browser (quoted exe path).
				/// </summary>
				public string Path { get; set; }

				public string IconPath { get; set; }

				public override string ToString()
				{
						return Name;
				}
		}
}
