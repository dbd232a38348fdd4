using System;
using BusinessRules.Antivirus.AntivirusScannerService;
using Enterprise.Common.Patterns.ObjectsPooling;
using Updater.BusinessRules.Interfaces;

namespace ExchangeHost
{
    /// <summary>
    /// The updater's two calls to the scanner, through AntivirusScannerAdapter over a pool of
    /// scanner managers of the host's engine: reload the signature list, and read its record count.
    /// </summary>
    public static class ScannerCommands
    {
        public static int Reload(string[] args)
        {
            return Run(args, "reload", scanner => scanner.Reload());
        }

        public static int Records(string[] args)
        {
            return Run(args, "records", scanner => { });
        }

        private static int Run(string[] args, string command, Action<IScanner> call)
        {
            if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: ExchangeHost " + command);
                return 1;
            }
            var engine = new HostServices().Engine;
            IScanner scanner = new AntivirusScannerAdapter(new ObjectsPool<IAntivirusScannerManager>(new[] { new AntivirusScannerManager(engine, engine) }));
            call(scanner);
            Console.WriteLine("Signature list: " + engine.SignaturesPath);
            Console.WriteLine("Records: " + scanner.GetNumberOfRecords());
            return 0;
        }
    }
}
