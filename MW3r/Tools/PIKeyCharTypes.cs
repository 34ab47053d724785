namespace MW3r.Tools
{
	public enum PIKeyCharTypes
	{
		OEM,
		Windows
	}
}
