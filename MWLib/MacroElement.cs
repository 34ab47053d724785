using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MWLib
{
		/// <summary>
		/// One row of a macro: recorded keystrokes, a text, a shortcut (file or web page) or a scriplet function.
		/// </summary>
		[Serializable]
		[DataContract]
		public class MacroElement
		{
				private List<int[]> _scanCodes = new List<int[]>();
				private List<ScripletFunc> _functions = new List<ScripletFunc>();
				private List<string> _customMacro = new List<string>();

				public MacroElement()
				{
				}

				/// <summary>
				/// Text shown for the row in the macro grids.
				/// </summary>
				[DataMember]
				public string Text { get; set; }

				/// <summary>
				/// Description written into the script as the tag of the row, e.g. "Keys[...]", "Text[...]".
				/// </summary>
				[DataMember]
				public string Description { get; set; }

				[DataMember]
				public bool isKeycaptureMacro { get; set; }

				[DataMember]
				public bool isTextMacro { get; set; }

				[DataMember]
				public bool isShortcutMacro { get; set; }

				[DataMember]
				public bool isFunctionMacro { get; set; }

				/// <summary>
				/// Recorded keys: each entry is { scan code, 1 = make / 0 = break }.
				/// </summary>
				[DataMember]
				public List<int[]> ScanCodes
				{
						get { return _scanCodes; }
						set { _scanCodes = value; }
				}

				[DataMember]
				public string ShortcutPath { get; set; }

				[DataMember]
				public string URL { get; set; }

				/// <summary>
				/// Quoted path of the browser that opens URL.
				/// </summary>
				[DataMember]
				public string WebBrowser { get; set; }

				/// <summary>
				/// The macro function of a function row; null for other rows.
				/// </summary>
				[DataMember]
				public Scriplet Scriplet { get; set; }

				/// <summary>
				/// The functions of the scriplet with the values given to their parameters.
				/// </summary>
				[DataMember]
				public List<ScripletFunc> Functions
				{
						get { return _functions; }
						set { _functions = value; }
				}

				/// <summary>
				/// Script lines of a row that is kept as written.
				/// </summary>
				[DataMember]
				public List<string> CustomMacro
				{
						get { return _customMacro; }
						set { _customMacro = value; }
				}
		}
}
