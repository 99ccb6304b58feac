namespace Wellano.Licensing
{
    /// <summary>
    /// Names of the licensed components; the licence check itself is the program's.
    /// </summary>
    public enum LicenseComponent { }

    /// <summary>
    /// Names of the licensed destinations.
    /// </summary>
    public enum LicenseDestination { }
}
