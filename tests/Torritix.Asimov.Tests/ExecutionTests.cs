namespace Torritix.Asimov.Tests
{
    using Torritix.Asimov.Execution;
    using Xunit;

    public class ExecutionTests
    {
        [Fact]
        public void StartRunsProgramAndCapturesOutput()
        {
            var op = ExecutionFactory.CreateExecution("/bin/sh", "-c \"echo hi; echo err 1>&2; exit 3\"", hideWindow: true);
            Assert.Equal(ExecutionStatus.Completed, op.Start());
            Assert.Contains("hi", op.StandardExecutionOutput);
            Assert.Contains("err", op.ErrorExecutionOutput);
            Assert.Equal(3, op.ExitCode);
        }
    }
}
