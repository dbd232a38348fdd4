using Enterprise.Common;

namespace Enterprise.Notifications
{
    public static class MessageBodyFormatter
    {
        /// <summary>
        /// Ends every line with a tab: MS Outlook removes what it takes for extra line breaks from
        /// a message body, but keeps a line break that follows a tab.
        /// </summary>
        public static string EnsureMsOutlookWillNotRemoveAnyLineBreaks(string body)
        {
            Guard.CheckNotNull(body, "body");
            return body.Replace("\r\n", "\n").Replace("\n", "\t\r\n");
        }
    }
}
