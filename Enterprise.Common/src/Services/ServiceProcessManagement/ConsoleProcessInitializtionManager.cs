using System;

namespace Enterprise.Common.Services.ServiceProcessManagement
{
    /// <summary>
    /// Tells the process that started this one, which reads its console output, that it is initialized.
    /// </summary>
    public sealed class ConsoleProcessInitializtionManager
    {
        public const string InitializedMessage = "Process initialized";

        public void NotifyThatProcessIsInitialized()
        {
            Console.Out.WriteLine(InitializedMessage);
            Console.Out.Flush();
        }
    }
}
