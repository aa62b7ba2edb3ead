/*
 * Defines the contract for a single launch of an external program and the status values each
 * launch moves through, starting at Waiting.
 */
namespace Torritix.Asimov.Execution
{
    using System;
    using System.Threading.Tasks;
    
    /// <summary>
    /// Waiting precedes the launch and Executing covers the run; Completed, Canceled and Failed end
    /// it.
    /// </summary>
    public enum ExecutionStatus
    {
        Waiting,
        Executing,
        Completed,
        Canceled,
        Failed        
    }

    public interface IExecutionOperation
    {
        string ExecutableBinaryPath { get; }
        string Arguments { get; }
        string WorkingDirectory { get; }
        bool HideWindow { get; }
        bool RunAsAdmin { get; }
        ExecutionStatus Status { get; }
        string StandardExecutionOutput { get; }
        string ErrorExecutionOutput { get; }
        int ExitCode { get; }
        Exception Exception { get; }
        /// <summary>
        /// Returns null instead of a task when the operation was not Waiting or failed to launch.
        /// </summary>
        Task<ExecutionStatus> StartAsync();
        ExecutionStatus Start();
        void CancelAsync();
    }
}
