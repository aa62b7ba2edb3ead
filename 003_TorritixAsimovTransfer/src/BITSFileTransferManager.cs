/*
 * Manages HTTP and HTTPS downloads as Windows BITS download jobs, each wrapped in a
 * BITSFileTransferOperation and kept in a shared list. Initialize must run first: it cancels
 * leftover jobs that this app id created, then starts a one-second timer that polls every tracked
 * operation. BITS notification events and the timer both find the operation by job id and call its
 * UpdateTransferStatus, so status can change from either thread. A job name joins a common prefix
 * with a salted MD5 of the app id plus the URL, which ties each job to one app and one URL.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SharpBits.Base;
    using System.Diagnostics.CodeAnalysis;
    using System.Timers;

    [ExcludeFromCodeCoverage]
    internal class BITSFileTransferManager : IFileTransferManager
    {
        /// <summary>
        /// Poll period in milliseconds, so status and byte progress refresh about once a second.
        /// </summary>
        private const int JOB_UPDATE_INTERVAL = 1000;
        private const char JOB_NAME_SEPARATOR = '.';
        private System.Timers.Timer _updateJobTimer;

        private string _appID;  // application id for BITS should be unique by application
        /// <summary>
        /// New operations are inserted at index 0, so the newest comes first; the manager guards
        /// its access by locking this list object itself.
        /// </summary>
        private List<IFileTransferOperation> _fileTransferOperations;
        BitsManager _BITS;
        public BITSFileTransferManager(string appID)
        {
            _appID = appID;
            _fileTransferOperations = new List<IFileTransferOperation>();

            // Each handler wired below maps the event's job back to a tracked operation and
            // ignores jobs that are not in the list.
            _BITS = new BitsManager();
            _BITS.OnInterfaceError += BITS_OnInterfaceError;
            _BITS.OnJobAdded += BITS_OnJobAdded;
            _BITS.OnJobModified += BITS_OnJobModified;
            _BITS.OnJobRemoved += BITS_OnJobRemoved;
            _BITS.OnJobTransferred += BITS_OnJobTransferred;
            _BITS.OnJobError += BITS_OnJobError;
        }

        public bool Initialize()
        {
            // Runs before the timer exists, so stale jobs are canceled before any polling starts.
            ReloadAndCancelExistingBITSJobs();

            _updateJobTimer = new Timer();
            _updateJobTimer.Elapsed += UpdateJobTimerCallback;
            _updateJobTimer.Interval = JOB_UPDATE_INTERVAL;
            _updateJobTimer.Enabled = true;
            return true;
        }

        /// <summary>
        /// The task result is null when BITS returns no job. The progress sink is attached before
        /// the operation joins the list, so the first timer poll can already report through it, and
        /// the job is not resumed here.
        /// </summary>
        public Task<IFileTransferOperation> CreateOperationAsync(Uri remoteUri, string localPathName, IProgress<IFileTransferOperation> progress)
        {
            return Task<IFileTransferOperation>.Factory.StartNew(() =>
            {
                try
                {
                    var transferOp = CreateBITSTransferOperation(remoteUri, localPathName);
                    if (null != transferOp)
                    {
                        transferOp.Progress = progress;
                        // Locked because the timer callback and the BITS event handlers read this
                        // list on other threads.
                        lock (_fileTransferOperations)
                            _fileTransferOperations.Insert(0, transferOp);
                    }
                    return transferOp;
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }

        public Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync()
        {
            return Task.FromResult<IReadOnlyList<ITransferOperation>>(_fileTransferOperations.AsReadOnly());
        }

        #region BITS notification callbacks

        private void BITS_OnInterfaceError(object sender, BitsInterfaceNotificationEventArgs e)
        {
            SelectTransferOperationByJob(e.Job)?.UpdateTransferStatus();
        }

        private void BITS_OnJobAdded(object sender, NotificationEventArgs e)
        {
            SelectTransferOperationByJob(e.Job)?.UpdateTransferStatus();
        }

        private void BITS_OnJobModified(object sender, NotificationEventArgs e)
        {
            SelectTransferOperationByJob(e.Job)?.UpdateTransferStatus();
        }

        private void BITS_OnJobRemoved(object sender, NotificationEventArgs e)
        {
            SelectTransferOperationByJob(e.Job)?.UpdateTransferStatus();
        }

        private void BITS_OnJobTransferred(object sender, NotificationEventArgs e)
        {
            SelectTransferOperationByJob(e.Job)?.UpdateTransferStatus();
        }

        private void BITS_OnJobError(object sender, ErrorNotificationEventArgs e)
        {
            // The BITS error description and code are stored as a TransferException before the
            // status refresh, so whoever sees the Failed status can also read the cause.
            var operation = SelectTransferOperationByJob(e.Job);
            if (null != operation)
            {
                operation.Exception = new TransferException(e.Error.Description, e.Error.ErrorCode);
                operation.UpdateTransferStatus();
            }
        }

        #endregion

        /// <summary>
        /// Linear search by job id under the list lock; returns null for unknown jobs and for
        /// entries that are not BITS operations.
        /// </summary>
        private BITSFileTransferOperation SelectTransferOperationByJob(BitsJob job)
        {
            IFileTransferOperation operation;
            lock (_fileTransferOperations)
                operation = _fileTransferOperations.FirstOrDefault(o => o.Guid == job.JobId);
            if (null != operation)
            {
                return operation as BITSFileTransferOperation;
            }
            return null;
        }

        /// <summary>
        /// Creates a download job named for this app and URL, adds the single remote-to-local file
        /// pair, then wraps the job. If adding the file or wrapping throws, the job is canceled so
        /// no half-built job stays queued, and the exception propagates.
        /// </summary>
        private BITSFileTransferOperation CreateBITSTransferOperation(Uri remoteUri, string localPathName)
        {
            var jobName = MakeBITSJobName(remoteUri.ToString());

            var bitsJob = _BITS.CreateJob(jobName, JobType.Download);
            if (null != bitsJob)
            {
                BITSFileTransferOperation op;
                try
                {
                    bitsJob.AddFile(remoteUri.ToString(), localPathName);
                    op = new BITSFileTransferOperation(bitsJob);
                }
                catch (Exception)
                {
                    bitsJob.Cancel();
                    throw;
                }
                return op;
            }
            return null;
        }

        /// <summary>
        /// Only jobs whose name starts with the prefix and separator are touched. A job is canceled
        /// when its name equals the name rebuilt from its own URL with this app id, so jobs of
        /// other apps that share the prefix are left alone. A job that cannot be wrapped (not
        /// exactly one file) or whose URL fails to parse is canceled directly. Wrapping also raises
        /// the job's priority to foreground.
        /// </summary>
        private void ReloadAndCancelExistingBITSJobs()
        {
            var jobs = _BITS.EnumJobs();
            foreach (var item in jobs)
            {
                if (!item.Value.DisplayName.StartsWith(Literals.ASIMOV_LITERAL + JOB_NAME_SEPARATOR))
                    continue;   // another program's job
                try
                {
                    using (var bitsOp = new BITSFileTransferOperation(item.Value))
                    {
                        var jobName = MakeBITSJobName(bitsOp.RemoteUri.ToString());

                        if (item.Value.DisplayName.Equals(jobName))
                        {
                            bitsOp.Cancel();
                        }
                    }
                }
                catch (Exception)
                {
                    item.Value.Cancel();
                }
            }
        }

        private string MakeBITSJobName(string url)
        {
            return Literals.ASIMOV_LITERAL + JOB_NAME_SEPARATOR + EncryptionUtils.MD5WithSalt(_appID + url);
        }

        private void UpdateJobTimerCallback(object sender, ElapsedEventArgs e)
        {
            // Snapshots the list under the lock and updates outside it, so slow BITS calls do not
            // hold the list lock that the event handlers also need.
            IFileTransferOperation[] operations;
            lock (_fileTransferOperations)
                operations = _fileTransferOperations.ToArray();
            foreach (var item in operations)
            {
                var bitsOp = item as BITSFileTransferOperation;
                if (null != bitsOp)
                {
                    bitsOp.UpdateTransferStatus();
                }
            }
        }

        /// <summary>
        /// Cancels every tracked operation, then disposes the timer (null if Initialize never ran)
        /// and the BITS manager.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in _fileTransferOperations)
            {
                item.Cancel();
            }
            _updateJobTimer?.Dispose();
            _BITS.Dispose();
        }
    }
}
