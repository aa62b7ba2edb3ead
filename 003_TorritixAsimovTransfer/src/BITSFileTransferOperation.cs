/*
 * Wraps one single-file BITS job and translates its states into TransferOperationStatus. The
 * status begins at the enum's default value and changes only through SetAndRaiseStatusChange,
 * which also reports to the progress sink. Start applies credential and proxy settings and resumes
 * the job. UpdateTransferStatus, driven by the manager's timer and BITS events, maps the job
 * state, completes finished jobs, cancels failed ones and reports byte progress. Start, Cancel and
 * UpdateTransferStatus all run under one lock.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Net;
    using System.Diagnostics.CodeAnalysis;
    using SharpBits.Base;

    [ExcludeFromCodeCoverage]
    internal class BITSFileTransferOperation : IFileTransferOperation, IDisposable
    {
        /// <summary>
        /// The constructor rejects a job with any other file count.
        /// </summary>
        private const int NUMBER_OF_FILES_PER_JOB = 1;

        private Uri _remoteUri;

        private string _localPathName = String.Empty;

        /// <summary>
        /// Set after the first successful Resume, so later Start calls return early.
        /// </summary>
        private bool _jobStarted;

        private TransferOperationStatus _transferStatus;

        private Guid _guid;

        private BitsJob _bitsJob;

        /// <summary>
        /// Serializes Start, Cancel and UpdateTransferStatus, which can arrive from the caller, the
        /// timer and BITS event threads at the same time.
        /// </summary>
        private object _bitsJobLock = new object();

        /// <summary>
        /// Only Waiting and Transferring count as active; once any other status is set, Start,
        /// Cancel and UpdateTransferStatus stop acting.
        /// </summary>
        private bool IsActive
        {
            get
            {
                return (TransferOperationStatus.Waiting == _transferStatus || TransferOperationStatus.Transferring == _transferStatus);
            }
        }

        public Uri RemoteUri
        {
            get
            {
                return _remoteUri;
            }
        }

        public string LocalPathName
        {
            get
            {
                return _localPathName;
            }
        }

        /// <summary>
        /// Read from the job on each call rather than cached.
        /// </summary>
        public long TotalBytesToTransfer
        {
            get
            {
                return (long)_bitsJob.Progress.BytesTotal;
            }
        }

        public long BytesTransferred
        {
            get
            {
                return (long)_bitsJob.Progress.BytesTransferred;
            }
        }

        public NetworkCredential ServerCredential
        {
            get
            {
                return _serverCredential;
            }
            set
            {
                _serverCredential = value;
            }
        }

        public WebProxy Proxy
        {
            get
            {
                return _proxy;
            }
            set
            {
                _proxy = value;
            }
        }

        public Guid Guid
        {
            get
            {
                return _guid;
            }
        }

        public TransferOperationStatus TransferStatus
        {
            get
            {
                return _transferStatus;
            }
        }

        public string CustomHttpHeaders
        {
            get
            {
                return _bitsJob.CustomHeaders;
            }
            set
            {
                _bitsJob.CustomHeaders = value;
            }
        }

        public uint MinimumRetryDelay
        {
            get
            {
                return _bitsJob.MinimumRetryDelay;
            }
            set
            {
                _bitsJob.MinimumRetryDelay = value;
            }
        }

        /// <summary>
        /// Set by Start or Cancel when a call fails, and by the manager from BITS error
        /// notifications.
        /// </summary>
        public Exception Exception { get; internal set; }

        /// <summary>
        /// Write-only. The sink receives this operation itself on each status change and on byte
        /// progress while transferring.
        /// </summary>
        public IProgress<IFileTransferOperation> Progress
        {
            set
            {
                _progress = value;
            }
        }

        public uint NoProgressTimeout
        {
            get
            {
                return _bitsJob.NoProgressTimeout;
            }
            set
            {
                _bitsJob.NoProgressTimeout = value;
            }
        }

        /// <summary>
        /// Create transfer operation from existing BITS job
        /// </summary>
        /// <param name="bitsJob">existing BITS job</param>
        public BITSFileTransferOperation(BitsJob bitsJob)
        {
            // Raises priority as a side effect, including for jobs that are only wrapped briefly
            // during the manager's startup scan.
            bitsJob.Priority = JobPriority.ForeGround;
            var files = bitsJob.EnumFiles();
            // The URI, local path and id come from the job's only file and from the job itself.
            if (files.Count == NUMBER_OF_FILES_PER_JOB)
            {
                var file = files[0];
                _remoteUri = new Uri(file.RemoteName);
                _localPathName = file.LocalName;
                _guid = bitsJob.JobId;
                _bitsJob = bitsJob;
            }
            else
            {
                // The exception is stored and then thrown, so construction fails and no wrapper is
                // returned.
                this.Exception = new Exception("The BITS job has incorrect number of files.");
                throw Exception;
            }
        }

        /// <summary>
        /// Returns early if already started or not active. Credential and proxy settings are
        /// applied before the status recheck, so a Transferring operation gets them but is not
        /// resumed, and only a Waiting one is resumed. Any failure is stored in Exception and moves
        /// the status to Failed.
        /// </summary>
        public void Start()
        {
            lock (_bitsJobLock)
            {
                try
                {
                    if (_jobStarted || !IsActive)
                        return;

                    SetupProxyOrCredential();

                    if (TransferOperationStatus.Waiting != _transferStatus)
                    {
                        return;
                    }

                    _bitsJob.Resume();

                    _jobStarted = true;
                }
                catch (Exception e)
                {
                    this.Exception = e;
                    SetAndRaiseStatusChange(TransferOperationStatus.Failed);
                }
            }
        }

        /// <summary>
        /// Acts only while active. If BITS throws, the error is kept in Exception and the status
        /// stays as it was.
        /// </summary>
        public void Cancel()
        {
            lock (_bitsJobLock)
            {
                if (IsActive)
                {
                    try
                    {
                        _bitsJob.Cancel();
                        SetAndRaiseStatusChange(TransferOperationStatus.Canceled);
                    }
                    catch (Exception error)
                    {
                        this.Exception = error;
                    }
                }
            }
        }

        private NetworkCredential _serverCredential;
        private WebProxy _proxy;

        private JobState? _lastJobState;
        private IProgress<IFileTransferOperation> _progress;
        /// <summary>
        /// Byte count at the last progress report, so an unchanged count is not reported twice.
        /// </summary>
        private long _lastReportedProgress;

        internal void UpdateTransferStatus()
        {
            // Any exception from the job calls is swallowed, so a timer or event callback never
            // throws out of this method.
            try
            {
                lock (_bitsJobLock)
                {
                    if (!IsActive)
                    {
                        return;
                    }

                    if (!_lastJobState.HasValue || _lastJobState.Value != _bitsJob.State)
                    {
                        _lastJobState = _bitsJob.State;
                    }
                    TransferOperationStatus status;
                    // Queued, connecting, transient error, suspended and acknowledged all map to
                    // Waiting, so a paused or retrying job still counts as active.
                    switch (_bitsJob.State)
                    {
                        case JobState.Queued:
                        case JobState.Connecting:
                        case JobState.TransientError:
                        case JobState.Suspended:
                        case JobState.Acknowledged:
                            status = TransferOperationStatus.Waiting;
                            break;

                        case JobState.Transferring:
                            status = TransferOperationStatus.Transferring;
                            break;

                        case JobState.Cancelled:
                            status = TransferOperationStatus.Canceled;
                            break;

                        // The job is canceled in BITS as well; the error text reaches Exception
                        // through the manager's error handler, not here.
                        case JobState.Error:
                            status = TransferOperationStatus.Failed;
                            _bitsJob.Cancel();
                            break;
                        // BITS makes downloaded files available only after Complete, so the local
                        // file is finalized before Completed is reported.
                        case JobState.Transferred:
                        {
                            _bitsJob.Complete();
                            status = TransferOperationStatus.Completed;
                            break;
                        }

                        // Any other state keeps the current status.
                        default:
                            status = _transferStatus;
                            break;
                    }

                    // A status change reports once. With no change, a report goes out only while
                    // Transferring and the byte count has moved: a report at 500 bytes, a poll at
                    // 500 and then a poll at 800 give one more report, at 800.
                    if (_transferStatus != status)
                    {
                        SetAndRaiseStatusChange(status);
                    }
                    else
                    {
                        if (TransferOperationStatus.Transferring == _transferStatus && this.BytesTransferred != _lastReportedProgress)
                        {
                            _lastReportedProgress = this.BytesTransferred;

                            _progress?.Report(this);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disposes the job object only; no Cancel is issued here.
        /// </summary>
        public void Dispose()
        {
            if (null != _bitsJob)
            {
                _bitsJob.Dispose();
            }
        }

        /// <summary>
        /// Server credentials, when set, are added as Basic auth for the server. A proxy overrides
        /// the proxy settings with its host and port and an empty bypass list. With no proxy
        /// credentials, a credential with null user and password is added for the proxy, using NTLM
        /// in an interactive session and Negotiate otherwise. When proxy credentials exist, one
        /// credential per scheme is added. Without a proxy the job is set to use none.
        /// </summary>
        private void SetupProxyOrCredential()
        {
            if(null != _serverCredential)
            {
                var creds = new BitsCredentials();

                creds.UserName = _serverCredential.UserName;
                creds.Password = _serverCredential.Password;
                creds.AuthenticationScheme = AuthenticationScheme.Basic;
                creds.AuthenticationTarget = AuthenticationTarget.Server;
                 
                _bitsJob.AddCredentials(creds);
            }

            if(null != _proxy)
            {
                string bypass = "";

                var address = _proxy.Address.Authority;

                _bitsJob.ProxySettings = new ProxySettings(ProxyUsage.Override, address, bypass);

                BitsCredentials cred = null;

                if(null == _proxy.Credentials)
                {
                    cred = new BitsCredentials();

                    cred.UserName = null;
                    cred.Password = null;
                    if (Environment.UserInteractive)
                    {
                        cred.AuthenticationScheme = AuthenticationScheme.Ntlm;
                    }
                    else
                    {
                        cred.AuthenticationScheme = AuthenticationScheme.Negotiate;
                    }

                    cred.AuthenticationTarget = AuthenticationTarget.Proxy;

                    _bitsJob.AddCredentials(cred);
                    return;
                }

                AuthenticationScheme[] authSchemes = { AuthenticationScheme.Digest,
                            AuthenticationScheme.Ntlm, AuthenticationScheme.Negotiate, AuthenticationScheme.Basic };
                foreach (var scheme in authSchemes)
                {
                    var proxyCredential = _proxy.Credentials.GetCredential(RemoteUri, scheme.ToString());
                    // Domain and user are joined with a backslash, for example "D" and "U" give
                    // "D\U"; an empty domain leaves just "U".
                    string userName = String.IsNullOrEmpty(proxyCredential.Domain) ? proxyCredential.UserName :
                        proxyCredential.Domain + "\\" + proxyCredential.UserName;
                    cred = new BitsCredentials();

                    cred.UserName = userName;
                    cred.Password = proxyCredential.Password;
                    cred.AuthenticationScheme = scheme;
                    cred.AuthenticationTarget = AuthenticationTarget.Proxy;

                    _bitsJob.AddCredentials(cred);
                }

            }
            else
            {
                _bitsJob.ProxySettings = new ProxySettings(ProxyUsage.NoProxy, null, null);
            }
        }

        /// <summary>
        /// Every status change goes through here, so each transition is reported to the sink, if
        /// one is set.
        /// </summary>
        private void SetAndRaiseStatusChange(TransferOperationStatus newStatus)
        {
            _transferStatus = newStatus;
            _progress?.Report(this);
        }
    }
}
