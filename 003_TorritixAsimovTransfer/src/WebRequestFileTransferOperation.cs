/*
 * Abstract base for downloading a remote URI to a local path through WebRequest, with subclasses
 * supplying the response stream via OpenResponseStreamAsync. Start creates the request and runs
 * DownloadAsync on a background task. Bytes go first to a temp file beside the destination, and
 * that file is moved into place only when the byte count matches TotalBytesToTransfer. Transient
 * failures are retried up to six attempts, with a MinimumRetryDelay wait between them, and Cancel
 * aborts the current request and wakes that wait. Every status change goes through the
 * TransferStatus setter, which raises ProgressChanged asynchronously.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    abstract class WebRequestFileTransferOperation : IFileTransferOperation
    {
        private const string LOG_MESSAGE_FORMAT = "{0} {1}";
        /// <summary>
        /// Each Read in DownloadAsync pulls at most this many bytes, and each nonempty chunk raises
        /// one Transferring notification.
        /// </summary>
        private const int STREAM_READ_BUFFER_SIZE = 131072;
        /// <summary>
        /// Treated as seconds, because DownloadAsync passes MinimumRetryDelay to
        /// TimeSpan.FromSeconds.
        /// </summary>
        private const uint DEFAULT_MIN_RETRY_DELAY = 180;
        /// <summary>
        /// Counts the first attempt too, so there are at most six attempts and five back-off waits
        /// between them.
        /// </summary>
        private const int DEFAULT_RETRY_COUNTS = 6;
        
        uint _minimumRetryDelay = DEFAULT_MIN_RETRY_DELAY;

        object _statusLock = new object(); /// used to protect TransferStatus. 
        object _opLock = new object(); /// used to protect blocking operations (i.e., CreateRequest in Start)
        CancellationTokenSource _retryCancelToken = new CancellationTokenSource(); /// used to cancel retries.

        NetworkCredential _serverCredential;
        WebProxy _proxy;
        Exception _exception;
        TransferOperationStatus _transferStatus;
        /// <summary>
        /// WebException statuses treated as transient; a WebException with any other status is not
        /// retried, and RequestCanceled is handled as a cancel before this list is consulted.
        /// </summary>
        List<WebExceptionStatus> _webExceptionRetryFilter = new List<WebExceptionStatus>()
        {
            WebExceptionStatus.NameResolutionFailure,
            WebExceptionStatus.ConnectFailure,  
            WebExceptionStatus.ReceiveFailure,
            WebExceptionStatus.SendFailure,   
            WebExceptionStatus.ConnectionClosed,   
            WebExceptionStatus.ProxyNameResolutionFailure,
            WebExceptionStatus.MessageLengthLimitExceeded,
            WebExceptionStatus.Timeout
        };

        /// <summary>
        /// Socket errors that stop retrying even when wrapped in an IOException; any other socket
        /// error inside an IOException is retried.
        /// </summary>
        List<SocketError> _socketErrorNoRetryFilter = new List<SocketError>()
        { 
            SocketError.ConnectionRefused,
            SocketError.NoRecovery
        };


        protected ProtocolMapper.ProtocolType _protocolType;
        /// <summary>
        /// The current request; Start and each retry replace it, and Cancel aborts whichever one is
        /// current.
        /// </summary>
        protected WebRequest _request;
        /// <summary>
        /// Kept across retries so append mode can resume it; DownloadAsync deletes it at the end
        /// unless it was already moved to LocalPathName.
        /// </summary>
        string _localTempPath;
        public WebRequestFileTransferOperation(Uri remoteUri, string localPathName, string appID)
        {
            this.RemoteUri = remoteUri;
            this.LocalPathName = localPathName;
            this.Guid = System.Guid.NewGuid();
            _protocolType = ProtocolMapper.GetProtocolType(remoteUri);

            //Append temp file name with appID to avoid file name conflict when multiple clients access to same folder
            FileInfo fi = new FileInfo(LocalPathName);
            // Base64 output can contain '/', which would act as a path separator, so it is
            // replaced with '_' to keep the temp file in the destination's directory.
            string bytesFileName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(fi.Name + appID)).Replace('/', '_');
            _localTempPath = Path.Combine(fi.DirectoryName, bytesFileName);

            // The field already defaults to Waiting, so this assignment changes nothing and raises
            // no event.
            this.TransferStatus = TransferOperationStatus.Waiting;
        }

        /// <summary>
        /// Raised only from the TransferStatus setter; handlers get the new status and can read the
        /// byte counters from the sender.
        /// </summary>
        public event System.EventHandler<TransferOperationStatus> ProgressChanged;

        public Uri RemoteUri { get; protected set; }
        public string LocalPathName { get; protected set; }
        public Guid Guid { get; protected set; }
        public long TotalBytesToTransfer { get; protected set; }
        public long BytesTransferred { get; protected set; }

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
        public TransferOperationStatus TransferStatus
        {
            get
            {
                return _transferStatus;
            }
            protected set
            {
                // Reading the previous value and writing the new one under one lock keeps the
                // change check consistent between the download task and Cancel.
                lock (_statusLock)
                {
                    var prev = _transferStatus;
                    _transferStatus = value;
                    // Transferring fires even when it is unchanged, so every written chunk reports
                    // progress; other statuses fire only on a change, so Waiting to Waiting is
                    // silent.
                    if (prev != _transferStatus || _transferStatus == TransferOperationStatus.Transferring)
                    {
                        var progressChanged = ProgressChanged;
                        if (progressChanged != null)
                        {
                            // BeginInvoke queues the handlers instead of running them here, so the
                            // setter does not wait on them while holding the lock; a handler may
                            // run after a later status has already been set.
                            progressChanged.BeginInvoke(this, _transferStatus, null, null);
                        }
                    }
                }
            }
        }
        public Exception Exception
        {
            get
            {
                return this._exception;
            }
        }
        /// <summary>
        /// Only works for background service/plugin
        /// </summary>
        public uint MinimumRetryDelay
        {
            get
            {
                return _minimumRetryDelay;
            }
            set
            {
                // With 0 the back-off wait returns at once, so retries follow each other without
                // delay.
                _minimumRetryDelay = value; // No validation here.
            }
        }

        /// <summary>
        /// Only works for the server api
        /// </summary>
        public uint NoProgressTimeout
        {
            get;
            set;
        }

        
        /// <summary>
        /// Check if a failed download/upload operation can be retried.
        /// </summary>
        protected bool IsRetry(Exception ex)
        {
            // An IOException wrapping a SocketException retries unless its code is in the no-retry
            // list; a WebException retries only if its status is in the retry list; everything
            // else returns false.
            bool retry = false;
            var ioException = ex as IOException;
            if (ioException != null)
            {
                var socketException = ioException.InnerException as SocketException;
                if (socketException != null)
                {
                    if (_socketErrorNoRetryFilter.Contains(socketException.SocketErrorCode))
                    {
                        return false;
                    }
                    else
                    {
                        retry = true;
                    }
                }
            }

            var webException = ex as WebException;
            if (webException != null && _webExceptionRetryFilter.Contains(webException.Status))
            {
                retry = true;
            }

            return retry;

        }

        
        protected void ReportTransferStatusFailed(string message, string tag, Exception ex)
        {
            
            // Both text arguments are required; a null or empty one throws before _exception or
            // the status is touched.
            if (String.IsNullOrEmpty(message) || String.IsNullOrEmpty(tag))
            {
                throw new ArgumentNullException();
            }

            if (ex != null)
            {
                var webException = ex as WebException;
                if (webException != null && webException.Response != null)
                {
                    // A server reply replaces the raw exception with a TransferException carrying
                    // the reply's status description and numeric code; for example, an HTTP 404
                    // reply stores code 404.
                    var ftpResponse = webException.Response as FtpWebResponse;
                    if (ftpResponse != null)
                    {
                        _exception = new TransferException(ftpResponse.StatusDescription, Convert.ToInt32(ftpResponse.StatusCode));
                        TransferStatus = TransferOperationStatus.Failed;
                        return;
                    }
                    var httpResponse = webException.Response as HttpWebResponse;
                    if (httpResponse != null)
                    {
                        _exception = new TransferException(httpResponse.StatusDescription, Convert.ToInt32(httpResponse.StatusCode));
                        TransferStatus = TransferOperationStatus.Failed;
                        return;
                    }
                }
            }
            // Any other exception is stored unchanged; when ex is null, as after a size mismatch,
            // Exception stays null while the status becomes Failed.
            _exception = ex;
            TransferStatus = TransferOperationStatus.Failed;
        }

        protected abstract Task<Stream> OpenResponseStreamAsync();

        /// <summary>
        /// Credential and proxy are applied only when set; on any failure the exception is recorded
        /// and null is returned, with the status left unchanged.
        /// </summary>
        protected virtual WebRequest CreateRequest()
        {
            try
            {
                WebRequest request = WebRequest.Create(this.RemoteUri);
                if (_serverCredential != null)
                {
                    request.Credentials = _serverCredential;
                }
                if (_proxy != null)
                {
                    request.Proxy = this.Proxy;
                }
                return request;
            }
            catch (Exception ex)
            {
                _exception = ex;
            }
            return null;
        }

        private async Task DownloadAsync()
        {
            int retryCount = 0;
            // Post-increment: the first pass tests 0 < 6 and leaves retryCount at 1, and the sixth
            // pass leaves it at 6, so the loop makes at most six attempts.
            while (retryCount++ < DEFAULT_RETRY_COUNTS)
            {
                try
                {
                    // Snapshot taken before opening because the subclass's open call may update
                    // TotalBytesToTransfer.
                    long prevTotalSize = TotalBytesToTransfer;
                    var remoteStream = await OpenResponseStreamAsync().ConfigureAwait(false);
                    if (remoteStream == null)
                    {
                        throw new Exception("Cannot open response stream.");
                    }
                    TransferStatus = TransferOperationStatus.Transferring;

                    FileMode mode;
                    // Resumes by appending only while the total is unchanged by the open; a
                    // changed total, or an SMBFileTransferOperation, rewrites the temp file and
                    // resets BytesTransferred to 0.
                    if (this is SMBFileTransferOperation || prevTotalSize != TotalBytesToTransfer)
                    {
                        mode = FileMode.Create;
                        BytesTransferred = 0;
                    }
                    else
                    {
                        mode = FileMode.Append;
                    }

                    int readLength = 0;
                    using (remoteStream)
                    using (var fs = File.Open(_localTempPath, mode))
                    {
                        Byte[] buffer = new byte[STREAM_READ_BUFFER_SIZE];
                        // Reads are synchronous on the background task; a read that throws leaves
                        // the partial temp file for the next attempt.
                        readLength = remoteStream.Read(buffer, 0, STREAM_READ_BUFFER_SIZE);
                        while (readLength > 0) /// Read through the end of the stream. 
                        {
                            BytesTransferred += readLength;
                            fs.Write(buffer, 0, readLength);
                            TransferStatus = TransferOperationStatus.Transferring;
                            readLength = remoteStream.Read(buffer, 0, STREAM_READ_BUFFER_SIZE);
                        }
                        remoteStream.Close();

                        // Don't set Completed here because we still need to move files later.
                        // Transfer operation could fail at file operation as well.
                    }

                    // If the stream terminates because of a networking issue instead of EOF, 
                    // the number of bytes read would be 0 instead of waiting 
                    if (readLength == 0 && BytesTransferred == TotalBytesToTransfer)
                    {
                        // Success needs an exact count match, and File.Move does not overwrite, so
                        // an existing destination is deleted first.
                        if (File.Exists(this.LocalPathName))
                        {
                            File.Delete(this.LocalPathName);
                        }
                        File.Move(_localTempPath, this.LocalPathName);
                        // Completed is set only after the move, so a failing delete or move lands
                        // in the catch instead of reporting success.
                        TransferStatus = TransferOperationStatus.Completed;
                        break;
                    }

                    // The networking is disconnected or the file is incomplete.
                    ReportTransferStatusFailed("Network disconnected, or transferred file size doesn't match the total file size.", "WEB-FTO-02", null);
                    // A size mismatch is not retried; the loop ends with Failed.
                    break;

                }
                catch (Exception ex)
                {
                    var webException = ex as WebException;
                    // Aborting the request from Cancel surfaces here as RequestCanceled, which
                    // ends the loop without retrying.
                    if (webException != null && webException.Status == WebExceptionStatus.RequestCanceled)
                    {
                        //Do not set status to fail because user requested it. 
                        this.TransferStatus = TransferOperationStatus.Canceled;
                        break;
                    }

                    if (IsRetry(ex))
                    {
                        //retry
                        if (retryCount >= DEFAULT_RETRY_COUNTS)
                        {
                            // On the sixth attempt retryCount is already 6, so a retryable error
                            // there ends the loop as Failed.
                            ReportTransferStatusFailed("Failed to download the file even after the retry.", "WEB-FTO-06", ex);
                            break;
                        }
                        // Waiting marks the back-off period between attempts.
                        this.TransferStatus = TransferOperationStatus.Waiting;
                        // Cancel signals this token, so a Cancel during back-off ends the loop at
                        // once instead of after MinimumRetryDelay seconds.
                        if (_retryCancelToken.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(MinimumRetryDelay)))
                        {
                            // If the token is canceled, it'll return true immediately. 
                            // If the delay elapses, it'll return false.

                            this.TransferStatus = TransferOperationStatus.Canceled;
                            break;
                        }
                        // A fresh request lets Cancel abort the attempt about to start; if
                        // creation fails and returns null, the loop still continues.
                        _request = CreateRequest();
                        continue;
                    }
                    else
                    {
                        ReportTransferStatusFailed("Failed to download file.", "WEB-FTO-03", ex);
                        break;
                    }
                }
            }
            
            //delete the temporary local file
            if (File.Exists(_localTempPath))
            {
                // Removes leftovers after failure, cancel or exhausted retries; after a success
                // the file has already been moved, so nothing is deleted.
                File.Delete(_localTempPath);
            }
        }


        /// <summary>
        /// With a live request, aborting it stops an in-flight read and canceling the token ends
        /// any back-off wait; both paths finish as Canceled inside DownloadAsync.
        /// </summary>
        public virtual void Cancel()
        {
            if (_request != null)
            {
                try
                {
                    _request.Abort();
                    _retryCancelToken.Cancel();
                }
                catch (Exception ex)
                {
                    // If Abort or the token cancel throws, the operation is marked Failed rather
                    // than Canceled.
                    ReportTransferStatusFailed("Failed to cancel the operation", "WEB-FTO-05", ex);
                }
            }
            else // In this case, DownloadAsync will never be called.
            {
                this.TransferStatus = TransferOperationStatus.Canceled;
            }
        }

        public virtual void Start()
        {

            // The lock and the null check make only the first effective call start a download;
            // later calls do nothing while _request is set.
            lock (_opLock)
            {
                if (_request == null)
                {

                    // Do not directly move the file. Download to a temporary file location

                    try
                    {
                        // Deleting a leftover temp file keeps an earlier run's bytes from being
                        // appended to.
                        if (File.Exists(_localTempPath))
                        {
                            File.Delete(_localTempPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        // No request is created on this path, so a later Cancel takes the null
                        // branch and marks the operation Canceled.
                        ReportTransferStatusFailed("Failed to start download operation", " WEB-FTO-04", ex);
                        return;
                    }

                    _request = CreateRequest();
                    // Fire-and-forget, so Start returns before any data moves; the outcome is seen
                    // only through TransferStatus, Exception and ProgressChanged.
                    Task.Run(DownloadAsync);
                }
            }
        }
    }
}
