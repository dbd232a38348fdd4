namespace Transport.Antivirus.Interfaces
{
    public interface IAntivirusTransportMessage
    {
        /// <summary>
        /// The version of the bases the message was last found clean with; 0 when none.
        /// </summary>
        uint AntivirusStamp { get; set; }
    }
}
