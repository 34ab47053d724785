using System;
using System.Runtime.Serialization;

namespace MWLib
{
		/// <summary>
		/// The application a macro applies to, by process name. The default app (new App()) stands for
		/// all applications: it is the 'Else' branch of the script's App Check, so its process name is empty.
		/// </summary>
		[Serializable]
		[DataContract]
		public class App
		{
				private string _processName = "";
				private string _displayName = "All Applications";

				public App()
				{
				}

				[DataMember]
				public string ProcessName
				{
						get { return _processName; }
						set { _processName = value; }
				}

				[DataMember]
				public string DisplayName
				{
						get { return _displayName; }
						set { _displayName = value; }
				}

				public override bool Equals(object obj)
				{
						App other = obj as App;
						if (other == null) return false;
						return String.Equals(ProcessName, other.ProcessName);
				}

				public override int GetHashCode()
				{
						return ProcessName == null ? 0 : ProcessName.GetHashCode();
				}

				public override string ToString()
				{
						return DisplayName;
				}
		}

		/// <summary>
		/// A macro layer. VarName is the script variable tested by the Layer Check ("If VarName = 1").
		/// The default layer (new Layer()) is "Layer_1", the 'Else' branch of the Layer Check, so its VarName is empty.
		/// </summary>
		[Serializable]
		[DataContract]
		public class Layer : IComparable, IComparable<Layer>
		{
				private string _displayName = "Layer_1";
				private string _varName = "";

				public Layer()
				{
				}

				[DataMember]
				public string DisplayName
				{
						get { return _displayName; }
						set { _displayName = value; }
				}

				[DataMember]
				public string VarName
				{
						get { return _varName; }
						set { _varName = value; }
				}

				public int CompareTo(Layer other)
				{
						if (other == null) return 1;
						int c = String.CompareOrdinal(DisplayName, other.DisplayName);
						if (c != 0) return c;
						return String.CompareOrdinal(VarName, other.VarName);
				}

				public int CompareTo(object obj)
				{
						if (obj != null && !(obj is Layer))
								throw new ArgumentException("Object is not a Layer.", "obj");
						return CompareTo((Layer)obj);
				}

				public override bool Equals(object obj)
				{
						Layer other = obj as Layer;
						if (other == null) return false;
						return String.Equals(DisplayName, other.DisplayName) && String.Equals(VarName, other.VarName);
				}

				public override int GetHashCode()
				{
						return (DisplayName == null ? 0 : DisplayName.GetHashCode()) ^ (VarName == null ? 0 : VarName.GetHashCode());
				}

				public override string ToString()
				{
						return DisplayName;
				}
		}

		/// <summary>
		/// The active macro scope of the editor: layer and application.
		/// </summary>
		[Serializable]
		[DataContract]
		public class Scope
		{
				/// <summary>
				/// Layer of the software macros that carry no Layer Check.
				/// </summary>
				public static readonly Layer LayerDefault_SW = new Layer();

				/// <summary>
				/// Application of the software macros that carry no App Check.
				/// </summary>
				public static readonly App AppDefault_SW = new App();

				[DataMember]
				public Layer layer;

				[DataMember]
				public App app;

				public Scope(Layer layer, App app)
				{
						this.layer = layer;
						this.app = app;
				}
		}
}
