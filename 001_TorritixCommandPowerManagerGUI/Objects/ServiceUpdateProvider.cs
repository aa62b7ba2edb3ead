/*
 * Keeps the power-manager service current: compares the installed service version with the
 * oldest one this client works with, downloads the service installer and starts it.
 */
using System;
using System.IO;
using System.Threading;
using Torritix.Asimov.Execution;
using Torritix.Asimov.Transfer;

namespace Torritix.CommandPowerManager.Objects
{
    public sealed class ServiceUpdateProvider
    {
        private const string APP_ID = "Torritix.CommandPowerManager";
        private static readonly Version MinimumServiceVersion = new Version(1, 0);
        private static readonly string InstallerPath = Path.Combine(Path.GetTempPath(), "TorritixPowerManagerServiceSetup.exe");

        private ServiceUpdateProvider()
        {
        }

        public static ServiceUpdateProvider Instance { get; } = new ServiceUpdateProvider();

        /// <summary>True when a service is installed and not older than this client needs.</summary>
        public bool CheckServiceVersion()
        {
            string version = Device.Get("Service.Version");
            return !string.IsNullOrEmpty(version) && new Version(version) >= MinimumServiceVersion;
        }

        /// <summary>
        /// Downloads the installer, reporting percent done. Returns when it is complete; throws
        /// OperationCanceledException when the token is cancelled and the transfer's error when it fails.
        /// </summary>
        public void Download(Uri url, CancellationToken token, Action<int> progress)
        {
            var done = new ManualResetEventSlim();
            var reporter = new ProgressReporter(op =>
            {
                if (op.TransferStatus == TransferOperationStatus.Completed)
                    progress(100);
                else if (op.TotalBytesToTransfer > 0)
                    progress((int)(op.BytesTransferred * 100 / op.TotalBytesToTransfer));
                if (op.TransferStatus >= TransferOperationStatus.Completed)
                    done.Set();
            });
            var operation = FileTransferManagerFactory.GetTransferManager(APP_ID).CreateOperationAsync(url, InstallerPath, reporter).GetAwaiter().GetResult();
            operation.Start();
            WaitHandle.WaitAny(new[] { done.WaitHandle, token.WaitHandle });
            if (token.IsCancellationRequested)
            {
                operation.Cancel();
                token.ThrowIfCancellationRequested();
            }
            if (operation.TransferStatus != TransferOperationStatus.Completed)
                throw operation.Exception ?? new IOException("The service installer was not downloaded: " + operation.TransferStatus);
        }

        /// <summary>Starts the downloaded installer with administrator rights.</summary>
        public void StartInstallUpdate()
        {
            var execution = ExecutionFactory.CreateExecution(InstallerPath, null, false, true);
            if (execution == null || execution.StartAsync() == null)
                throw new InvalidOperationException("The service installer could not be started.", execution == null ? null : execution.Exception);
        }

        private sealed class ProgressReporter : IProgress<IFileTransferOperation>
        {
            private readonly Action<IFileTransferOperation> _report;

            public ProgressReporter(Action<IFileTransferOperation> report)
            {
                _report = report;
            }

            public void Report(IFileTransferOperation value)
            {
                _report(value);
            }
        }
    }
}
