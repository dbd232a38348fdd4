/*
 * Simulates the transport agent for each .eml file: the headers become message properties, which
 * are preprocessed, and the property changes that come back are printed. Only when preprocessing
 * asks for it is the whole file copied into a new store object and processed, with its changes
 * printed as well. One processor and one statistics sink serve all files, and the rows printed at
 * the end cover every message. A missing file stops the run with code 1 before the statistics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BusinessRules.Antivirus;
using BusinessRules.Scanning.Transport;
using Enterprise.Common.XmlSerialization;
using InterceptorContext;

namespace ExchangeHost
{
    /// <summary>
    /// <c>transport &lt;file.eml&gt;...</c>: hands each file to the transport start as Exchange's
    /// transport agent would (properties to preprocess, then the stored content to process when
    /// needed) and prints what came back.
    /// </summary>
    public static class TransportCommand
    {
        private static readonly IXmlSerializerProvider Xml = new RunTimeGenerationXmlSerializerProvider();

        public static int Run(string[] files)
        {
            if (files.Length == 0)
            {
                Console.Error.WriteLine("usage: ExchangeHost transport <file.eml>...");
                return 1;
            }
            var services = new HostServices();
            var start = new TransportAntivirusProcessor(services);
            foreach (var file in files)
            {
                // Returning here skips the remaining files and the statistics summary.
                if (!File.Exists(file))
                {
                    Console.Error.WriteLine("{0}: no such file", file);
                    return 1;
                }
                var message = ReadMessage(file);
                Console.WriteLine("{0}: subject '{1}', from {2}, to {3}, {4} bytes", file, message.Subject, message.From, message.AllRecipientEmailAddresses, message.Size);
                var properties = MessagePropertySet.EmptySet.ExtractChangedProperties(message, Xml);
                var preprocessed = start.Preprocess(properties);
                Console.WriteLine("  preprocess: process needed: {0}, action: {1}", preprocessed.IsProcessNeeded ? "yes" : "no", preprocessed.ResultCore.Action);
                // Preprocessing may already modify properties, such as the subject or headers, so
                // its changes are printed even when no processing follows.
                PrintChanges(preprocessed.ResultCore);
                if (!preprocessed.IsProcessNeeded)
                {
                    continue;
                }
                // Process runs inside the using block, so the written object is still open while
                // the processor works on it through its Id.
                using (var content = services.ObjectStore.CreateObject())
                {
                    // The whole file, headers and body, goes into the store, while the properties
                    // came only from the headers.
                    var bytes = File.ReadAllBytes(file);
                    content.Write(bytes, 0, bytes.Length);
                    var processed = start.Process(new MessageContext { Properties = properties, ContentId = content.Id });
                    Console.WriteLine("  process: action: {0}, failed: {1}, update content: {2}", processed.ResultCore.Action, processed.Failed, processed.UpdateContent);
                    PrintChanges(processed.ResultCore);
                }
            }
            foreach (var row in services.Statistics.GetRows<AntivirusStatisticsSchema>())
            {
                Console.WriteLine("statistics: {0}, verdict {1}, action {2}: {3} message(s), {4} bytes", row.Source, row.Verdict, row.Action, row.Count, row.Size);
            }
            return 0;
        }

        /// <summary>
        /// Subject, From, To and Cc from the headers (up to the first empty line); the size of the file.
        /// </summary>
        private static AntivirusTransportMessage ReadMessage(string file)
        {
            // Case-insensitive keys let "subject:" and "Subject:" fill the same entry; a repeated
            // header overwrites the earlier one.
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Remembers the last header read so that a folded continuation line can be appended to
            // it.
            string name = null;
            // TakeWhile stops at the first empty line, the end of the header block, so the body is
            // never read.
            foreach (var line in File.ReadLines(file, Encoding.UTF8).TakeWhile(line => line.Length > 0))
            {
                // A line starting with a space or tab continues the previous header: "Subject:
                // Hello" followed by "\tworld" gives "Hello world".
                if ((line[0] == ' ' || line[0] == '\t') && name != null)
                {
                    headers[name] += " " + line.Trim();
                }
                else if (line.IndexOf(':') > 0)
                {
                    // Assigning name inside the indexer records this header as the target for any
                    // continuation lines that follow.
                    headers[name = line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            // A header that is absent gives null, which leaves the matching property unset.
            Func<string, string> header = key => headers.TryGetValue(key, out var value) ? value : null;
            return new AntivirusTransportMessage
            {
                Subject = header("Subject"),
                From = header("From"),
                To = header("To"),
                Cc = header("Cc"),
                AllRecipientEmailAddresses = string.Join("; ", new[] { header("To"), header("Cc") }.Where(value => !string.IsNullOrEmpty(value))),
                Size = new FileInfo(file).Length
            };
        }

        /// <summary>
        /// Applies only the modified properties to a blank message, then reads each changed
        /// property back by name through reflection; header arrays print as "Name: Value" pairs
        /// joined by "; ", and any other value prints as itself.
        /// </summary>
        private static void PrintChanges(ResultCore result)
        {
            var changed = (AntivirusTransportMessage)result.ModifiedProperties.ApplyTo(new AntivirusTransportMessage(), Xml);
            foreach (var name in result.ModifiedProperties.Properties.Keys)
            {
                // Relies on each modified key being the name of a public property of
                // AntivirusTransportMessage.
                var value = typeof(AntivirusTransportMessage).GetProperty(name).GetValue(changed, null);
                var headers = value as MessageHeader[];
                Console.WriteLine("  changed: {0} = {1}", name, headers == null ? value : string.Join("; ", headers.Select(h => h.Name + ": " + h.Value)));
            }
        }
    }
}
