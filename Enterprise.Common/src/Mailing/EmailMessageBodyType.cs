/*
 * Chooses whether a message body is sent as plain text or HTML.
 */
namespace Enterprise.Common.Mailing
{
    public enum EmailMessageBodyType
    {
        Text,
        Html
    }
}
