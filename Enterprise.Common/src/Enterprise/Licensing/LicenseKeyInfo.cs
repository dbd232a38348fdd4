/*
 * Details of a licence key; only its number is held.
 */
namespace Enterprise.Licensing
{
    public class LicenseKeyInfo
    {
        public string Number { get; set; }
    }
}
