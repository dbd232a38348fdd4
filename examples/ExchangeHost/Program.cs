using System;
using System.Collections.Generic;
using System.Linq;

namespace ExchangeHost
{
    /// <summary>
    /// Does Exchange's part for the rules: each command triggers what Exchange, the scheduler or the
    /// updater would, and prints what came back.
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<string, Func<string[], int>> Commands = new Dictionary<string, Func<string[], int>>
        {
            { "reload", ScannerCommands.Reload }, { "records", ScannerCommands.Records }, { "outproc", ScannerCommands.Outproc },
            { "transport", TransportCommand.Run },
            { "mailbox", MailboxCommand.Run },
            { "background-scan", BackgroundCommands.BackgroundScan },
            { "protect-stores", BackgroundCommands.ProtectStores },
        };

        public static int Main(string[] args)
        {
            Func<string[], int> command;
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out command))
            {
                Console.Error.WriteLine("usage: ExchangeHost <" + string.Join("|", Commands.Keys) + "> [arguments]");
                return 1;
            }
            return command(args.Skip(1).ToArray());
        }
    }
}
