/*
 * Runs one external executable once, tracking it through Waiting, Executing and then Completed,
 * Canceled or Failed. The constructor stores and checks the settings. Start or StartAsync then
 * calls StartProcess, which configures a new Process from those settings and launches it.
 * ReadProcessResult then waits for exit, records the exit code and releases the process. Output is
 * captured only when the window is hidden without elevation, through events that append to two
 * buffers. CancelAsync kills a running process, and because it sets Canceled first, the reader
 * does not overwrite that with Completed.
 */
namespace Torritix.Asimov.Execution
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Text;
    using System.Threading.Tasks;

    sealed class ExecutionOperation : IExecutionOperation
    {
        #region Properties

        public string ExecutableBinaryPath { get; private set; }

        public string Arguments { get; private set; }

        public string WorkingDirectory { get; private set; }

        private ExecutionStatus _status;
        /// <summary>
        /// Writes are serialized by _statusLock; reads take no lock.
        /// </summary>
        public ExecutionStatus Status
        {
            get
            {
                return _status;
            }
            private set
            {
                lock (_statusLock)
                {
                    _status = value;
                }
            }
        }

        public bool HideWindow { get; private set; }

        public bool RunAsAdmin { get; private set; }

        /// <summary>
        /// Holds the lines appended by the data events; stays empty whenever output is not
        /// redirected.
        /// </summary>
        public string StandardExecutionOutput
        {
            get
            {
                return _standardOutput.ToString();
            }
        }

        public string ErrorExecutionOutput
        {
            get
            {
                return _standardErrorOutput.ToString();
            }
        }

        /// <summary>
        /// Stays -1 until ReadProcessResult reads it after the process ends, and remains -1 if
        /// waiting fails or the launch never succeeds.
        /// </summary>
        public int ExitCode
        {
            get
            {
                return _exitCode;
            }
        }

        /// <summary>
        /// Last exception caught while starting, waiting, cleaning up or killing; a later one
        /// replaces an earlier one.
        /// </summary>
        public Exception Exception { get; private set; }

        #endregion

        #region Data members

        /// <summary>
        /// Shell verb that requests elevation; it is set only on runs that ApplyStartInfo sends
        /// through the shell with UseShellExecute on.
        /// </summary>
        private const string RUN_AS_ADMIN = "runas";

        Process _process = null;
        /// <summary>
        /// _opLock keeps StartAsync's launch and CancelAsync from interleaving; _statusLock only
        /// guards status writes.
        /// </summary>
        object _opLock = new object();
        object _statusLock = new object();
        StringBuilder _standardOutput = new StringBuilder();
        StringBuilder _standardErrorOutput = new StringBuilder();
        int _exitCode = -1;
        /// <summary>
        /// Native error code that StartProcess and ReadProcessResult map to Canceled instead of
        /// Failed.
        /// </summary>
        private const int ERROR_CANCELLED = 1223;
        #endregion

        #region Constructor

        public ExecutionOperation(string executableFilePath, string arguments, bool hideWindow = false, bool runAsAdmin = false, string workingDirectory = null)
        {
            Initialize(executableFilePath, arguments, hideWindow, runAsAdmin, workingDirectory);
        }

        private void Initialize(string executableFilePath, string arguments, bool hideWindow, bool runAsAdmin, string workingDirectory)
        {
            this.ExecutableBinaryPath = executableFilePath;
            // Null arguments and working directory become empty strings, so ApplyStartInfo never
            // assigns null to the start info.
            this.Arguments = arguments ?? string.Empty;
            this.HideWindow = hideWindow;
            this.RunAsAdmin = runAsAdmin;
            this.WorkingDirectory = workingDirectory ?? string.Empty;
            // Validation runs before Status is set, so a bad path throws out of the constructor
            // and no operation is returned.
            ValidateArguments();
            Status = ExecutionStatus.Waiting;
        }
        #endregion

        #region Methods - IOperation

        public Task<ExecutionStatus> StartAsync()
        {
            lock (_opLock)
            {
                // Only a Waiting operation launches, so each instance runs at most once; a second
                // call finds Executing or a final status.
                if (Status == ExecutionStatus.Waiting)
                {
                    if (StartProcess() != ExecutionStatus.Failed)
                    {
                        // The blocking wait for exit runs on a pool task, and the caller receives
                        // the final status through that task.
                        return Task<ExecutionStatus>.Factory.StartNew(ReadProcessResult);
                    }
                }
            }
            // Null reaches the caller both when the operation was not Waiting and when launching
            // failed, including a launch that left Status as Canceled.
            Debug.Print("Return null if the operation is in execution.");
            return null;
        }

        public ExecutionStatus Start()
        {
            // Unlike StartAsync, this path takes no lock and blocks until the process exits.
            if (Status == ExecutionStatus.Waiting)
            {
                if (StartProcess() != ExecutionStatus.Failed)
                {
                    return ReadProcessResult();
                }
                else 
                {
                    // Returns Status, which StartProcess left as Failed or Canceled, rather than
                    // its plain Failed return value.
                    return Status;
                }
            }
            else
            {
                throw new InvalidOperationException("Cannot start the operation not in " + ExecutionStatus.Waiting.ToString() + " status");
            }
            
        }
        #endregion

        #region Methods
        private void ValidateArguments()
        {
            if (String.IsNullOrEmpty(ExecutableBinaryPath))
            {
                Trace.WriteLine("Null or empty file path, EXEC-OP-01");
                throw new ArgumentNullException("Null or empty file path, EXEC-OP-01");
            }
        }

        private void ApplyStartInfo()
        {
            if (_process == null)
            {
                return;
            }
            
            _process.StartInfo.FileName = ExecutableBinaryPath;
            _process.StartInfo.Arguments = Arguments;
            _process.StartInfo.WorkingDirectory = WorkingDirectory;

            // Redirection needs UseShellExecute off, while the runas verb needs it on, so output
            // is captured only for hidden runs without elevation; every other run goes through the
            // shell and leaves both buffers empty.
            if (HideWindow && !RunAsAdmin)
            {
                _process.StartInfo.CreateNoWindow = true;
                _process.StartInfo.UseShellExecute = false;
                _process.StartInfo.RedirectStandardOutput = true;
                _process.StartInfo.RedirectStandardError = true;
                _process.OutputDataReceived += _process_OutputDataReceived;
                _process.ErrorDataReceived += _process_ErrorDataReceived;
            }
            else
            {
                _process.StartInfo.UseShellExecute = true;
                _process.StartInfo.WindowStyle = HideWindow ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
            }

            if (RunAsAdmin)
            {
                _process.StartInfo.Verb = RUN_AS_ADMIN;
            }
        }

        private void _process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // The final event for a stream carries null Data, which appends just a line break.
            _standardErrorOutput.AppendLine(e.Data);
        }

        private void _process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            _standardOutput.AppendLine(e.Data);
        }

        private ExecutionStatus StartProcess()
        {
            try
            {
                _process = new Process();
                ApplyStartInfo();
                // Executing is set before the launch, so ReadProcessResult and
                // ForceTerminateProcess find the running state they check for.
                Status = ExecutionStatus.Executing;
                // Start returns false when no new process resource was started, for example when
                // an existing process is reused; that counts as Failed and results are never read.
                if (!_process.Start())
                {
                    Trace.WriteLine("No process is started");
                    Status = ExecutionStatus.Failed;
                }

                return Status;
            }
            catch (Exception e)
            {
                // A Win32Exception with code 1223 becomes Canceled and anything else Failed, but
                // the method still returns Failed so both callers skip reading results.
                Status = (e as Win32Exception)?.NativeErrorCode == ERROR_CANCELLED ? ExecutionStatus.Canceled : ExecutionStatus.Failed;
                Debug.Print("EXEC-OP-04: " + e.Message);
                Exception = e;
                return ExecutionStatus.Failed;
            }
        }

        private ExecutionStatus ReadProcessResult()
        {
            try
            {
                // Async line reads can only begin on redirected streams, so this follows the
                // choice made in ApplyStartInfo.
                if (_process.StartInfo.RedirectStandardOutput)
                {
                    _process.BeginOutputReadLine();
                    _process.BeginErrorReadLine();
                }
                _process.WaitForExit();
                _exitCode = _process.ExitCode;
                // A Canceled status already set by CancelAsync is kept rather than replaced by
                // Completed.
                if (Status == ExecutionStatus.Executing)
                {
                    Status = ExecutionStatus.Completed;
                }
            }
            catch (Exception e)
            {
                Debug.Print("EXEC-OP-02: " + e.Message);
                Exception = e;
                Win32Exception we = e as Win32Exception;
                if (we != null && we.NativeErrorCode == ERROR_CANCELLED)
                {
                    Status = ExecutionStatus.Canceled;
                }
                else
                {
                    Status = ExecutionStatus.Failed;
                }
                Debug.Print("status = " + Status.ToString());
            }

            // Cleanup runs whether or not waiting succeeded; its errors replace Exception but
            // leave Status unchanged.
            try
            {
                if (_process.StartInfo.RedirectStandardOutput)
                {
                    _process.CancelOutputRead();
                    _process.CancelErrorRead();
                }
                _process.Close();
            }
            catch (Exception e)
            {
                Debug.Print("EXEC-OP-03: " + e.Message);
                Exception = e;
            }

            return Status;
        }

        public void CancelAsync()
        {
            lock (_opLock)
            {
                ForceTerminateProcess();
            }
        }

        private void ForceTerminateProcess()
        {
            // Only an Executing operation is killed; cancelling a Waiting or finished one does
            // nothing.
            if (Status == ExecutionStatus.Executing)
            {
                // Canceled is set before Kill so ReadProcessResult, woken by the exit, keeps it
                // instead of writing Completed.
                Status = ExecutionStatus.Canceled;
                try
                {
                    _process.Kill();
                }
                catch (Exception e)
                {
                    Debug.Print("EXEC-OP-04: " + e.Message);
                    // An InvalidOperationException, as when the process has already exited, keeps
                    // Canceled; any other kill error marks the operation Failed.
                    if (e is InvalidOperationException)
                    {
                        Status = ExecutionStatus.Canceled;
                    }
                    else
                    {
                        Status = ExecutionStatus.Failed;
                    }
                    Exception = e;
                    Debug.Print("status = " + Status.ToString());
                }
            }
        }

        #endregion
    }
}
