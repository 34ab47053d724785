using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MWLib
{
		/// <summary>
		/// A macro function of the Function tab (files of the Macros/MyMacros folders, read with XmlSerializer):
		/// its sections hold the software (Code, methods) and hardware (HWCode, hwmethods) script code.
		/// </summary>
		[Serializable]
		[DataContract]
		public class Scriplet
		{
				private List<Section> _sections = new List<Section>();

				public Scriplet()
				{
				}

				[DataMember]
				public string macroname { get; set; }

				[DataMember]
				public string display { get; set; }

				/// <summary>
				/// A 'whole-key' macro takes the whole key: no other macro can be programmed beside it.
				/// </summary>
				[DataMember]
				public bool wholekey { get; set; }

				[DataMember]
				public List<Section> sections
				{
						get { return _sections; }
						set { _sections = value; }
				}
		}

		[Serializable]
		[DataContract]
		public class Section
		{
				private List<Method> _methods = new List<Method>();
				private List<Method> _hwmethods = new List<Method>();

				public Section()
				{
				}

				/// <summary>
				/// Empty, or the key state (MacroState name, compared ignoring case) the section is for.
				/// </summary>
				[DataMember]
				public string subsection { get; set; }

				[DataMember]
				public bool userinput { get; set; }

				/// <summary>
				/// VB code of the section for software macros; parameter names are replaced by their values.
				/// </summary>
				[DataMember]
				public string Code { get; set; }

				/// <summary>
				/// HW.xxx(...) code of the section for hardware macros.
				/// </summary>
				[DataMember]
				public string HWCode { get; set; }

				[DataMember]
				public List<Method> methods
				{
						get { return _methods; }
						set { _methods = value; }
				}

				[DataMember]
				public List<Method> hwmethods
				{
						get { return _hwmethods; }
						set { _hwmethods = value; }
				}
		}

		[Serializable]
		[DataContract]
		public class Method
		{
				private List<Parameter> _parameters = new List<Parameter>();

				public Method()
				{
				}

				[DataMember]
				public string name { get; set; }

				[DataMember]
				public List<Parameter> parameters
				{
						get { return _parameters; }
						set { _parameters = value; }
				}
		}

		[Serializable]
		[DataContract]
		public class Parameter
		{
				public Parameter()
				{
				}

				/// <summary>
				/// Name of the parameter as it appears in Code/HWCode.
				/// </summary>
				[DataMember]
				public string name { get; set; }

				[DataMember]
				public string title { get; set; }

				[DataMember]
				public string unit { get; set; }

				/// <summary>
				/// Default value.
				/// </summary>
				[DataMember]
				public string val { get; set; }

				/// <summary>
				/// Index of the parameter in its method (FuncParam.ParamIndex).
				/// </summary>
				[DataMember]
				public int order { get; set; }

				[DataMember]
				public int min { get; set; }

				[DataMember]
				public int max { get; set; }

				/// <summary>
				/// "string" for values written in quotes, otherwise a number type.
				/// </summary>
				[DataMember]
				public string DataType { get; set; }

				/// <summary>
				/// Input control on the Function tab: "Spin1".."Spin6", "Text", "Text2"; empty for no input.
				/// </summary>
				[DataMember]
				public string GUIControl { get; set; }
		}

		/// <summary>
		/// A function of a scriplet as programmed on a key: the method name and the values of its parameters.
		/// </summary>
		[Serializable]
		[DataContract]
		public class ScripletFunc
		{
				private List<FuncParam> _funcParams = new List<FuncParam>();

				public ScripletFunc()
				{
				}

				public ScripletFunc(string funcName, List<FuncParam> funcParams)
				{
						FuncName = funcName;
						_funcParams = funcParams;
				}

				[DataMember]
				public string FuncName { get; set; }

				[DataMember]
				public List<FuncParam> FuncParams
				{
						get { return _funcParams; }
						set { _funcParams = value; }
				}
		}

		[Serializable]
		[DataContract]
		public class FuncParam
		{
				public FuncParam()
				{
				}

				public FuncParam(string paramVal, int paramIndex)
				{
						ParamVal = paramVal;
						ParamIndex = paramIndex;
				}

				[DataMember]
				public string ParamVal { get; set; }

				[DataMember]
				public int ParamIndex { get; set; }
		}
}
