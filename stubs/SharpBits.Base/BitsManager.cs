/*
 * Stand-in for the Windows BITS service API (SharpBits.Base), which exists only on Windows.
 * Holds only the members Torritix.Asimov.Transfer calls. A job really downloads its one file
 * over HTTP(S) with HttpWebRequest to a temporary file beside the local name, moving
 * Suspended -> Queued -> Connecting -> Transferring -> Transferred, and Complete() puts the
 * file at its local name (Acknowledged). An HTTP or network failure puts the job in Error and
 * raises OnJobError with the HTTP status code as ErrorCode. EnumJobs() lists the jobs this
 * process created and has not yet completed or cancelled. Dispose() ends the manager's notifications.
 */
namespace SharpBits.Base
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;

    public enum JobType { Download }

    public enum JobPriority { ForeGround }

    public enum JobState { Queued, Connecting, Transferring, Suspended, Error, TransientError, Transferred, Acknowledged, Cancelled }

    public enum ProxyUsage { NoProxy, Override }

    public enum AuthenticationScheme { Basic, Digest, Ntlm, Negotiate }

    public enum AuthenticationTarget { Server, Proxy }

    public class BitsCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public AuthenticationScheme AuthenticationScheme { get; set; }
        public AuthenticationTarget AuthenticationTarget { get; set; }
    }

    public class ProxySettings
    {
        public ProxySettings(ProxyUsage proxyUsage, string proxyList, string proxyBypass)
        {
            ProxyUsage = proxyUsage;
            ProxyList = proxyList;
            ProxyBypass = proxyBypass;
        }

        public ProxyUsage ProxyUsage { get; private set; }
        public string ProxyList { get; private set; }
        public string ProxyBypass { get; private set; }
    }

    public class BitsFile
    {
        public string RemoteName { get; internal set; }
        public string LocalName { get; internal set; }
    }

    public class JobProgress
    {
        public ulong BytesTotal { get; internal set; }
        public ulong BytesTransferred { get; internal set; }
    }

    public class BitsError
    {
        public string Description { get; internal set; }
        public int ErrorCode { get; internal set; }
    }

    public class NotificationEventArgs : EventArgs
    {
        public BitsJob Job { get; internal set; }
    }

    public class ErrorNotificationEventArgs : NotificationEventArgs
    {
        public BitsError Error { get; internal set; }
    }

    public class BitsInterfaceNotificationEventArgs : NotificationEventArgs
    {
    }

    public class BitsManager : IDisposable
    {
        private static readonly Dictionary<Guid, BitsJob> _jobs = new Dictionary<Guid, BitsJob>();

#pragma warning disable 67, 414 // raised by the real service for causes this stand-in does not have
        public event EventHandler<BitsInterfaceNotificationEventArgs> OnInterfaceError;
        public event EventHandler<NotificationEventArgs> OnJobRemoved;
#pragma warning restore 67, 414
        public event EventHandler<NotificationEventArgs> OnJobAdded;
        public event EventHandler<NotificationEventArgs> OnJobModified;
        public event EventHandler<NotificationEventArgs> OnJobTransferred;
        public event EventHandler<ErrorNotificationEventArgs> OnJobError;

        public BitsJob CreateJob(string displayName, JobType jobType)
        {
            var job = new BitsJob(this, displayName);
            lock (_jobs)
            {
                _jobs.Add(job.JobId, job);
            }
            OnJobAdded?.Invoke(this, new NotificationEventArgs { Job = job });
            return job;
        }

        public Dictionary<Guid, BitsJob> EnumJobs()
        {
            lock (_jobs)
            {
                return new Dictionary<Guid, BitsJob>(_jobs);
            }
        }

        public void Dispose()
        {
            // The real API releases its interface here, and with it the notifications.
            OnInterfaceError = null;
            OnJobRemoved = null;
            OnJobAdded = null;
            OnJobModified = null;
            OnJobTransferred = null;
            OnJobError = null;
        }

        internal static void Forget(BitsJob job)
        {
            lock (_jobs)
            {
                _jobs.Remove(job.JobId);
            }
        }

        internal void Notify(BitsJob job, BitsError error)
        {
            if (error != null)
                OnJobError?.Invoke(this, new ErrorNotificationEventArgs { Job = job, Error = error });
            else
                (job.State == JobState.Transferred ? OnJobTransferred : OnJobModified)?.Invoke(this, new NotificationEventArgs { Job = job });
        }
    }

    public class BitsJob : IDisposable
    {
        private readonly BitsManager _manager;
        private readonly List<BitsCredentials> _credentials = new List<BitsCredentials>();
        private readonly object _stateLock = new object();
        private BitsFile _file;
        private string _tempName;
        private HttpWebRequest _request;

        internal BitsJob(BitsManager manager, string displayName)
        {
            _manager = manager;
            DisplayName = displayName;
            JobId = Guid.NewGuid();
            State = JobState.Suspended;
            Progress = new JobProgress();
        }

        public Guid JobId { get; private set; }
        public string DisplayName { get; private set; }
        public JobState State { get; private set; }
        public JobProgress Progress { get; private set; }
        /// <summary>
        /// Priority, MinimumRetryDelay and NoProgressTimeout are only stored in this stub, which
        /// never retries, so any failure goes straight to Error, unlike BITS, which uses these
        /// values to schedule the job and retry transient errors.
        /// </summary>
        public JobPriority Priority { get; set; }
        public string CustomHeaders { get; set; }
        public uint MinimumRetryDelay { get; set; }
        public uint NoProgressTimeout { get; set; }
        public ProxySettings ProxySettings { get; set; }

        /// <summary>
        /// A second call replaces the first file and its temporary name, unlike BITS, where a
        /// download job keeps every file added to it.
        /// </summary>
        public void AddFile(string remoteName, string localName)
        {
            _file = new BitsFile { RemoteName = remoteName, LocalName = localName };
            _tempName = Path.Combine(Path.GetDirectoryName(localName), "BIT" + JobId.ToString("N") + ".tmp");
        }

        public List<BitsFile> EnumFiles()
        {
            return _file == null ? new List<BitsFile>() : new List<BitsFile> { _file };
        }

        public void AddCredentials(BitsCredentials credentials)
        {
            _credentials.Add(credentials);
        }

        /// <summary>
        /// Only a Suspended job starts a download here, so a job in Error stays there, unlike BITS,
        /// where Resume queues a job in error to try again.
        /// </summary>
        public void Resume()
        {
            if (State == JobState.Suspended && SetState(JobState.Queued))
                Task.Run(Download);
        }

        public void Cancel()
        {
            bool transferred;
            lock (_stateLock)
            {
                transferred = State == JobState.Transferred;
                State = JobState.Cancelled;
            }
            _request?.Abort();
            if (transferred)
                File.Delete(_tempName);
            BitsManager.Forget(this);
        }

        public void Complete()
        {
            if (File.Exists(_file.LocalName))
                File.Delete(_file.LocalName);
            File.Move(_tempName, _file.LocalName);
            SetState(JobState.Acknowledged);
            BitsManager.Forget(this);
        }

        public void Dispose()
        {
            // The real API releases its handle here; the job itself stays with the service.
        }

        private bool SetState(JobState state)
        {
            lock (_stateLock)
            {
                if (State == JobState.Cancelled)
                    return false;
                State = state;
                return true;
            }
        }

        private void Download()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(_file.RemoteName);
                foreach (var header in (CustomHeaders ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    request.Headers.Add(header);
                if (ProxySettings != null)
                    request.Proxy = ProxySettings.ProxyUsage == ProxyUsage.Override
                        ? new WebProxy(ProxySettings.ProxyList, false, String.IsNullOrEmpty(ProxySettings.ProxyBypass) ? null : ProxySettings.ProxyBypass.Split(';'))
                        : null;
                foreach (var c in _credentials)
                {
                    var credential = c.UserName == null ? CredentialCache.DefaultNetworkCredentials : new NetworkCredential(c.UserName, c.Password);
                    if (c.AuthenticationTarget == AuthenticationTarget.Server)
                        request.Credentials = credential;
                    else if (request.Proxy != null)
                        request.Proxy.Credentials = credential;
                }
                _request = request;
                if (!SetState(JobState.Connecting))
                    return;

                using (var response = request.GetResponse())
                using (var remote = response.GetResponseStream())
                using (var local = File.Create(_tempName))
                {
                    Progress.BytesTotal = (ulong)response.ContentLength;
                    SetState(JobState.Transferring);
                    var buffer = new byte[65536];
                    int read;
                    while ((read = remote.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        local.Write(buffer, 0, read);
                        Progress.BytesTransferred += (ulong)read;
                        // Progress is reported after each read of up to 65536 bytes, while the
                        // steps to Queued, Connecting and Transferring raise no event, unlike
                        // BITS, whose job-modified notification also follows state changes.
                        _manager.Notify(this, null);
                    }
                }
                if (SetState(JobState.Transferred))
                    _manager.Notify(this, null);
            }
            catch (Exception e)
            {
                var response = (e as WebException)?.Response as HttpWebResponse;
                var error = new BitsError { Description = e.Message, ErrorCode = response != null ? (int)response.StatusCode : e.HResult };
                if (SetState(JobState.Error))
                    _manager.Notify(this, error);
            }
            finally
            {
                if (State != JobState.Transferred)
                    File.Delete(_tempName);
            }
        }
    }
}
