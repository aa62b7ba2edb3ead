/*
 * Example for the two Asimov libraries.
 *   TransferAndExecute.exe download <uri> <local path>   downloads with FileTransferManagerFactory, printing progress and the final status
 *   TransferAndExecute.exe run <program> [arguments]     runs a program with ExecutionFactory, printing its output and exit code
 */
namespace TransferAndExecute
{
    using System;
    using System.Threading;
    using Torritix.Asimov.Execution;
    using Torritix.Asimov.Transfer;

    class Program
    {
        /// <summary>
        /// Each report prints one line with the operation's status and its transferred and total
        /// byte counts.
        /// </summary>
        class ConsoleProgress : IProgress<IFileTransferOperation>
        {
            public void Report(IFileTransferOperation op)
            {
                Console.WriteLine("{0}: {1} of {2} bytes", op.TransferStatus, op.BytesTransferred, op.TotalBytesToTransfer);
            }
        }

        static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "download")
            {
                var manager = FileTransferManagerFactory.GetTransferManager("TransferAndExecute");
                // Blocks on Result to get the operation inside the synchronous Main, then starts
                // it explicitly.
                var op = manager.CreateOperationAsync(new Uri(args[1]), args[2], new ConsoleProgress()).Result;
                op.Start();
                // Polls every 100 ms while the status is Waiting or Transferring; any other status
                // ends the wait and is taken as final.
                while (op.TransferStatus == TransferOperationStatus.Waiting || op.TransferStatus == TransferOperationStatus.Transferring)
                    Thread.Sleep(100);
                Console.WriteLine("Final status: {0}{1}", op.TransferStatus, op.Exception == null ? "" : " (" + op.Exception.Message + ")");
                // Exit code 0 only for Completed, 1 for any other final status; wrong arguments
                // give 2.
                return op.TransferStatus == TransferOperationStatus.Completed ? 0 : 1;
            }
            if (args.Length >= 2 && args[0] == "run")
            {
                // Everything after the program name is rejoined with single spaces into one
                // argument string, so "run ping -n 1 host" passes "ping" and "-n 1 host".
                var exec = ExecutionFactory.CreateExecution(args[1], String.Join(" ", args, 2, args.Length - 2), hideWindow: true);
                var status = exec.Start();
                // Standard output comes before error output, and trailing whitespace is cut so
                // that a run with no output prints only the status line.
                var output = (exec.StandardExecutionOutput + exec.ErrorExecutionOutput).TrimEnd();
                if (output.Length > 0)
                    Console.WriteLine(output);
                Console.WriteLine("Status: {0}, exit code: {1}{2}", status, exec.ExitCode, exec.Exception == null ? "" : " (" + exec.Exception.Message + ")");
                return status == ExecutionStatus.Completed ? 0 : 1;
            }
            Console.WriteLine("usage: TransferAndExecute.exe download <uri> <local path> | run <program> [arguments]");
            return 2;
        }
    }
}
