using System;
using BusinessRules.Antivirus.AntivirusScannerService;
using BusinessRules.Scanning;
using Enterprise.Common.Patterns.ObjectsPooling;
using Updater.BusinessRules.Interfaces;

namespace ExchangeHost
{
    /// <summary>
    /// The updater's two calls to the scanner, through AntivirusScannerAdapter over a pool of
    /// scanner managers of the host's engine: reload the signature list, and read its record count;
    /// and the out-of-process scanner service, whose container makes that scanner at start.
    /// </summary>
    public static class ScannerCommands
    {
        public static int Reload(string[] args)
        {
            return Run(args, "reload", () => NewScanner(scanner => scanner.Reload()));
        }

        public static int Records(string[] args)
        {
            return Run(args, "records", () => NewScanner(scanner => { }));
        }

        /// <summary>
        /// outproc: serves until the process is ended, e.g. by Ctrl+C.
        /// </summary>
        public static int Outproc(string[] args)
        {
            return Run(args, "outproc", () => OutprocService.Run((container, eagerObjects) =>
                {
                    container.RegisterProvider(typeof(IScanner), c => NewScanner(scanner => { }));
                    eagerObjects.Add(typeof(IScanner));
                }));
        }

        private static int Run(string[] args, string command, Action start)
        {
            if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: ExchangeHost " + command);
                return 1;
            }
            start();
            return 0;
        }

        private static IScanner NewScanner(Action<IScanner> call)
        {
            var engine = new HostServices().Engine;
            IScanner scanner = new AntivirusScannerAdapter(new ObjectsPool<IAntivirusScannerManager>(new[] { new AntivirusScannerManager(engine, engine) }));
            call(scanner);
            Console.WriteLine("Signature list: " + engine.SignaturesPath);
            Console.WriteLine("Records: " + scanner.GetNumberOfRecords());
            return scanner;
        }
    }
}
