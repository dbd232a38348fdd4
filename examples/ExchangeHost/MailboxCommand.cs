/*
 * Simulates an attachment in a mailbox folder for each file: it builds the part's properties,
 * preprocesses them, and only when processing is needed stores the bytes and processes them. It
 * then reads the stored object back to tell whether the content was replaced. One HostServices and
 * one processor serve every file, so the statistics printed at the end add up all of them. A
 * missing file ends the run at once with code 1, after the files before it have been handled and
 * without the statistics.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BusinessRules.Antivirus;
using BusinessRules.Antivirus.OnScanActions;
using Enterprise.Common.XmlSerialization;
using InterceptorContext;
using Mailbox.Scanner;

namespace ExchangeHost
{
    /// <summary>
    /// <c>mailbox &lt;file&gt;...</c>: hands each file to the mailbox start as Exchange's VSAPI would
    /// hand an attachment of a message in a mailbox folder (properties to preprocess, then the
    /// stored content to process when needed) and prints what came back and, when the part was
    /// replaced, its new content, file name and MIME type.
    /// </summary>
    public static class MailboxCommand
    {
        /// <summary>
        /// Used as recipient, mailbox name and receiving address alike, so every part appears to
        /// sit in one user's Inbox.
        /// </summary>
        private const string Mailbox = "user@localhost";
        /// <summary>
        /// The same provider extracts the properties and later applies the modified ones, keeping
        /// both directions in one serialization.
        /// </summary>
        private static readonly IXmlSerializerProvider Xml = new RunTimeGenerationXmlSerializerProvider();

        public static int Run(string[] files)
        {
            if (files.Length == 0)
            {
                Console.Error.WriteLine("usage: ExchangeHost mailbox <file>...");
                return 1;
            }
            var services = new HostServices();
            var start = new MailboxAntivirusProcessor(services);
            foreach (var file in files)
            {
                if (!File.Exists(file))
                {
                    Console.Error.WriteLine("{0}: no such file", file);
                    return 1;
                }
                var bytes = File.ReadAllBytes(file);
                var name = Path.GetFileName(file);
                // Size is the file's byte count; every file is presented as an attachment with a
                // generic MIME type, whatever its content.
                var message = new VsapiMessage
                {
                    Subject = name, From = "sender@localhost", To = Mailbox, AllRecipientEmailAddresses = Mailbox, Size = bytes.Length,
                    DatabaseName = "Mailbox Database", MailboxName = Mailbox, FolderName = "Inbox", ReceivedByEmailAddress = Mailbox,
                    PartType = MessagePartType.MessageAttachment, FileName = name, DisplayName = name, MimeType = "application/octet-stream"
                };
                Console.WriteLine("{0}: attachment '{1}' of the message '{2}' in {3}, {4} bytes", file, name, message.Subject, VsapiMessageBackuper.MakeMessagePath(message), message.Size);
                // The properties are taken relative to the empty set, and this same set is passed
                // again to Process.
                var properties = MessagePropertySet.EmptySet.ExtractChangedProperties(message, Xml);
                var preprocessed = start.Preprocess(properties);
                Console.WriteLine("  preprocess: process needed: {0}, action: {1}", preprocessed.IsProcessNeeded ? "yes" : "no", preprocessed.ResultCore.Action);
                // When preprocessing decides alone, the content is never stored and nothing more
                // is printed for this file.
                if (!preprocessed.IsProcessNeeded)
                {
                    continue;
                }
                Guid id;
                // The object is written and disposed before Process, so the processor opens it by
                // its Id; id is kept because it outlives the using block.
                using (var content = services.ObjectStore.CreateObject())
                {
                    content.Write(bytes, 0, bytes.Length);
                    id = content.Id;
                }
                var processed = start.Process(new MessageContext { Properties = properties, ContentId = id });
                Console.WriteLine("  process: action: {0}, failed: {1}, update content: {2}", processed.ResultCore.Action, processed.Failed, processed.UpdateContent);
                // Applies only the modified properties onto the original message, so unchanged
                // fields keep the values set above; the cast relies on ApplyTo returning the
                // object it was given.
                var part = (VsapiMessage)processed.ResultCore.ModifiedProperties.ApplyTo(message, Xml);
                var replaced = ReadAll(services, id);
                // The stored object keeps its Id when rewritten, so comparing it with the file's
                // bytes is what reveals a replacement; the new content is decoded with the part's
                // own codepage.
                if (!replaced.SequenceEqual(bytes))
                {
                    Console.WriteLine("  replaced: file name '{0}', MIME type {1}, content: {2}", part.FileName, part.MimeType,
                        Encoding.GetEncoding(part.GetCodepage()).GetString(replaced));
                }
            }
            foreach (var row in services.Statistics.GetRows<AntivirusStatisticsSchema>())
            {
                Console.WriteLine("statistics: {0}, verdict {1}, action {2}: {3} part(s), {4} bytes", row.Source, row.Verdict, row.Action, row.Count, row.Size);
            }
            return 0;
        }

        /// <summary>
        /// Reads the whole object from the start into a buffer of its reported size. The loop stops
        /// when the buffer is full or Read returns 0: for a size of 10, reads of 6 and then 4 bytes
        /// end at offset 10, while a stream ending after 6 bytes leaves the last 4 bytes as zeros.
        /// </summary>
        private static byte[] ReadAll(HostServices services, Guid id)
        {
            using (var content = services.ObjectStore.OpenObject(id))
            {
                var bytes = new byte[content.Size];
                content.Seek(0, SeekOrigin.Begin);
                for (int read, offset = 0; offset < bytes.Length && (read = content.Read(bytes, offset, bytes.Length - offset)) > 0; offset += read) { }
                return bytes;
            }
        }
    }
}
