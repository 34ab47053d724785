namespace ControlLib
{
    /// <summary>
    /// Key cap kind of a device (the device XML attribute KeyCap: 2 = NevWear caps).
    /// </summary>
    public enum KeyCapType { Standard = 1, Nev = 2 }
}
