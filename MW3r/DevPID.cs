namespace MW3r
{
	/// <summary>
	/// Product IDs of the devices whose firmware below version 37 accepts only the first four modes.
	/// </summary>
	public enum DevPID
	{
		P1 = 1027,
		P2 = 1028,
		P3 = 1029
	}
}
