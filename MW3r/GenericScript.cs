namespace MW3r
{
	/// <summary>
	/// A loaded script that belongs to no device; it is told about device changes like the device scripts.
	/// </summary>
	public class GenericScript
	{
		public Interfaces.IScript ScriptInterface { get; set; }
	}
}
