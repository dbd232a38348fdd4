/*
 * A named attachment whose content is returned as a byte array.
 */
namespace Enterprise.Common.Mailing
{
    public interface IEmailAttachment
    {
        string Name { get; }

        byte[] GetContent();
    }
}
