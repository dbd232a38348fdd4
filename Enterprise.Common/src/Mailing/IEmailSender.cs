/*
 * Sends either an IEmailMessage or raw MIME bytes, each synchronously or through the Begin/End
 * IAsyncResult pattern, where each End call takes the IAsyncResult returned by its matching Begin
 * call.
 */
using System;

namespace Enterprise.Common.Mailing
{
    public interface IEmailSender
    {
        void SendMessage(IEmailMessage message);

        IAsyncResult BeginSendMessage(IEmailMessage message, AsyncCallback callback, object state);

        void EndSendMessage(IAsyncResult asyncResult);

        void SendMime(byte[] mimeContent);

        IAsyncResult BeginSendMime(byte[] mimeContent, AsyncCallback callback, object state);

        void EndSendMime(IAsyncResult asyncResult);
    }
}
