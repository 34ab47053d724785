using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MWLib
{
		/// <summary>
		/// One macro of a button for one scope: layer, application and key state.
		/// Software macros are lists of MacroElements; hardware macros also carry their bytes as Hex.
		/// </summary>
		[Serializable]
		[DataContract]
		public class Macro
		{
				private List<MacroElement> _macroElements = new List<MacroElement>();
				private App _app = new App();
				private Layer _layer = new Layer();
				private MacroState _macroState = MacroState.Press;
				private string _hex = "";

				public Macro()
				{
				}

				[DataMember]
				public List<MacroElement> MacroElements
				{
						get { return _macroElements; }
						set { _macroElements = value; }
				}

				[DataMember]
				public App App
				{
						get { return _app; }
						set { _app = value; }
				}

				[DataMember]
				public Layer Layer
				{
						get { return _layer; }
						set { _layer = value; }
				}

				[DataMember]
				public MacroState MacroState
				{
						get { return _macroState; }
						set { _macroState = value; }
				}

				/// <summary>
				/// Hardware macro bytes as two-digit hex values separated by blanks, e.g. "AA 01 04".
				/// </summary>
				[DataMember]
				public string Hex
				{
						get { return _hex; }
						set { _hex = value; }
				}

				/// <summary>
				/// True when an element of this macro is a 'whole-key' scriplet, which takes the whole key.
				/// </summary>
				public bool WholeKeyMacro
				{
						get { return WholeKeyScriplet() != null; }
				}

				/// <summary>
				/// Name of the 'whole-key' scriplet of this macro, null when there is none.
				/// </summary>
				public string WholeKeyMacroName
				{
						get
						{
								Scriplet s = WholeKeyScriplet();
								return s == null ? null : s.macroname;
						}
				}

				private Scriplet WholeKeyScriplet()
				{
						if (_macroElements == null) return null;
						foreach (MacroElement me in _macroElements)
						{
								if (me != null && me.Scriplet != null && me.Scriplet.wholekey)
										return me.Scriplet;
						}
						return null;
				}
		}
}
