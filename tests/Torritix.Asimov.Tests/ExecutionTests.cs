/* Tests of Torritix.Asimov.Execution through ExecutionFactory: run, capture, cancel and the error paths. */
namespace Torritix.Asimov.Tests
{
    using System;
    using System.Threading.Tasks;
    using Torritix.Asimov.Execution;
    using Xunit;

    public class ExecutionTests
    {
        [Fact]
        public void StartRunsProgramAndCapturesOutput()
        {
            // The shell script writes one line to each stream and exits with 3, so the test checks
            // that the two streams are captured separately and that a non-zero exit code still
            // ends as Completed rather than Failed.
            var op = ExecutionFactory.CreateExecution("/bin/sh", "-c \"echo hi; echo err 1>&2; exit 3\"", hideWindow: true);
            Assert.Equal(ExecutionStatus.Completed, op.Start());
            Assert.Contains("hi", op.StandardExecutionOutput);
            Assert.Contains("err", op.ErrorExecutionOutput);
            Assert.Equal(3, op.ExitCode);
        }

        [Fact]
        public async Task CancelAsyncKillsRunningProgram()
        {
            var op = ExecutionFactory.CreateExecution("/bin/sleep", "30", hideWindow: true);
            // CancelAsync is called straight after StartAsync without awaiting it, so cancel has
            // to work on an execution that has only just been started.
            var task = op.StartAsync();
            op.CancelAsync();
            // WhenAny with a 10-second delay bounds the wait, so a cancel that does not stop the
            // 30-second sleep fails here instead of holding the test for the full sleep.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            Assert.Equal(ExecutionStatus.Canceled, await task);
            Assert.Equal(ExecutionStatus.Canceled, op.Status);
        }

        [Fact]
        public void ErrorPaths()
        {
            // An empty program path gives null rather than an operation or an exception.
            Assert.Null(ExecutionFactory.CreateExecution("", "x"));
            var op = ExecutionFactory.CreateExecution("/no/such/program", null, hideWindow: true);
            // A program that cannot be started gives Failed with Exception set rather than
            // throwing, and a second Start on the same operation throws, even after a failure.
            Assert.Equal(ExecutionStatus.Failed, op.Start());
            Assert.NotNull(op.Exception);
            Assert.Throws<InvalidOperationException>(() => op.Start());
        }
    }
}
