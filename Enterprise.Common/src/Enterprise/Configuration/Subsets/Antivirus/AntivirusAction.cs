namespace Enterprise.Configuration.Subsets.Antivirus
{
    /// <summary>
    /// What to do with an infected object. Clean disinfects it, and a message whose object cannot
    /// be disinfected is deleted as a whole, hence its other name CleanOrDelete; Delete removes the
    /// object from the message, hence CleanOrStrip.
    /// </summary>
    public enum AntivirusAction
    {
        Nothing,
        Clean,
        Delete,
        CleanOrDelete = Clean,
        CleanOrStrip = Delete
    }
}
