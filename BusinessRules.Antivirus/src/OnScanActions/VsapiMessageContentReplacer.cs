/*
 * After a VSAPI message part is scanned, replaces its emptied content with a notice text built
 * from templates. Subclasses supply the entity value provider factory and separate content
 * factories for body parts and attachment parts. OnMessageScanned wraps the value provider so that
 * the VIRUS_NAME entity resolves to the viruses found. It then lets the chosen factory build the
 * text and adjust the part's properties, and finally writes the text into the content stream using
 * the message's code page.
 */
using System.IO;
using System.Text;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Antivirus.Notification;
using Enterprise.Common;
using Enterprise.Common.Interop;
using Enterprise.Common.IO;
using Mailbox.Scanner;
using Enterprise.Notifications.Providers;
using Enterprise.Notifications;
using BusinessRules.Scanning;
using System;
using System.Collections.Generic;

namespace BusinessRules.Antivirus.OnScanActions
{
    public abstract class VsapiMessageContentReplacer
    {
        private const string VirusName = "VIRUS_NAME";

        protected abstract IAntivirusMessageEntityValueProviderFactory<VsapiMessage> GetValueProviderFactory();

        protected abstract IVsapiMessageContentFactory GetBodyContentFactory();

        protected abstract IVsapiMessageContentFactory GetAttachmentContentFactory();

        public void OnMessageScanned(IAntivirusMessageScanContext<VsapiMessage, AntivirusScannerResult> messageScanContext)
        {
            Guard.CheckNotNull(messageScanContext, "messageScanContext");

            // Acts only when the engine reports NoVirus and the content stream is already empty;
            // any other verdict, or any content of nonzero size, leaves the part untouched.
            if (messageScanContext.ScanResult.EngineResult != Enterprise.Scanning.Antivirus.AntivirusScanResult.NoVirus || messageScanContext.Content.Size != 0)
                return;

            var message = messageScanContext.Message;

            // The VIRUS_NAME value is a lambda, so GetFoundViruses runs only when that entity is
            // evaluated.
            var entityValueProvider = new CustomEntitiesProvider(GetValueProviderFactory().CreateValueProvider(message), new Dictionary<string, Func<string>>
                                        {
                                             {VirusName, () => messageScanContext.ScanResult.GetFoundViruses()}
                                        });

            // The body gets the body notice; every other part type gets the attachment notice.
            IVsapiMessageContentFactory contentFactory = message.PartType == MessagePartType.MessageBody
                                                          ? GetBodyContentFactory()
                                                          : GetAttachmentContentFactory();

            string newContent = contentFactory.CreateNewContent(message, entityValueProvider);

            contentFactory.UpdateMessageProperties(message, entityValueProvider);

            ReplaceContent(messageScanContext.Content, message.GetCodepage(), newContent);
        }

        private static void ReplaceContent(IStream content, int codePage, string newContent)
        {
            Guard.CheckNotNull(content, "content");
            Guard.CheckNotNull(newContent, "newContent");

            // The message's code page picks the encoding, so the notice bytes match the encoding
            // of the part they replace.
            Encoding encoding = Encoding.GetEncoding(codePage);
            byte[] newContentBytes = encoding.GetBytes(newContent);

            using (var memStream = new MemoryStream(newContentBytes))
            {
                // Truncating to zero and then rewinding makes the new bytes start at offset 0,
                // with nothing of the old content left after them.
                content.SetSize(0);
                content.Seek(0, SeekOrigin.Begin);

                StreamToStream.CarryAll(memStream, content);
            }
        }
    }
}
