/*
 * Builds an execution operation while swallowing construction errors: a null or empty executable
 * path makes the constructor throw, which is traced here and becomes a null return that callers
 * must check.
 */
namespace Torritix.Asimov.Execution 
{
    using System;
    using System.Diagnostics;

    public class ExecutionFactory
    {
        public static IExecutionOperation CreateExecution(string executableBinaryPath, string arguments, bool hideWindow = false, bool runAsAdmin = false, string workingDirectory = null)
        {
            try
            {
                return new ExecutionOperation(executableBinaryPath, arguments, hideWindow, runAsAdmin, workingDirectory);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message);
                return null;
            }
        }
    }
}
