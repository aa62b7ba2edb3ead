/*
 * Downloads one file from an ftp URI through the WebRequest-based base class by supplying the
 * response stream it reads. Without a proxy it first asks the server for the file size with a
 * separate size request; with a proxy the size comes from the download response's length. The
 * download resumes at BytesTransferred through the content offset, and requests use keep-alive
 * inside a connection group built from the shared prefix and the app id.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class FTPFileTransferOperation : WebRequestFileTransferOperation
    {
        private const int DEFAULT_READWRITE_TIMEOUT = 30000;

        /// <summary>
        /// The prefix and app id joined by a dot, so each app's FTP requests share their own group
        /// of pooled connections.
        /// </summary>
        private static readonly string CONNECTION_GROUP_FORMAT = "{0}.{1}";

        FtpWebRequest reqFileSize = null;

        private string _connectionGroup;

        public FTPFileTransferOperation(Uri remoteUri, string localPathName, string appID) :
            base(remoteUri, localPathName, appID)
        {
            if (remoteUri.Scheme != Uri.UriSchemeFtp)
            {
                throw new ArgumentException("Invalid uri parameter! FTP-FTO-01");
            }
            _connectionGroup = string.Format(CONNECTION_GROUP_FORMAT, Literals.ASIMOV_LITERAL, appID);
        }

        /// <summary>
        /// Also aborts a pending size request, which is held in a field for this purpose.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (null != reqFileSize)
            {
                reqFileSize.Abort();
            }
        }

        /// <summary>
        /// Returns null when the base request is not an FtpWebRequest.
        /// </summary>
        protected override WebRequest CreateRequest()
        {
            WebRequest request = base.CreateRequest();
            var ftpRequest = request as FtpWebRequest;
            if (null != ftpRequest)
            {
                ftpRequest.ConnectionGroupName = _connectionGroup;
                ftpRequest.KeepAlive = true;
                return request;
            }
            return null;
        }

        protected async override Task<System.IO.Stream> OpenResponseStreamAsync()
        {
            if (Proxy == null)
            {
                // A negative size (no FTP request could be built) marks the operation Failed and
                // returns no stream.
                TotalBytesToTransfer = await getFileSizeAsync().ConfigureAwait(false);
                if (TotalBytesToTransfer < 0)
                {
                    TransferStatus = TransferOperationStatus.Failed;
                    return null;
                }
            }

            var request = _request as FtpWebRequest;
            if (null != request)
            {
                _request.Method = WebRequestMethods.Ftp.DownloadFile;
                request.ReadWriteTimeout = DEFAULT_READWRITE_TIMEOUT; // 30 seconds
                // Resumes at the bytes already received; with 4096 bytes done, the server starts
                // sending at offset 4096.
                request.ContentOffset = BytesTransferred;
            }
            else
            {
                TransferStatus = TransferOperationStatus.Failed;
                return null;
            }

            var response = await request.GetResponseAsync().ConfigureAwait(false) as FtpWebResponse;
            if (null == response)
            {
                TransferStatus = TransferOperationStatus.Failed;
                return null;
            }

            if (Proxy != null)
                TotalBytesToTransfer = response.ContentLength;

            return response.GetResponseStream();
        }

        /// <summary>
        /// Uses its own request object, kept in a field so Cancel can abort it; returns -1 when no
        /// FTP request could be created.
        /// </summary>
        private async Task<long> getFileSizeAsync()
        {
            reqFileSize = CreateRequest() as FtpWebRequest;
            if (null == reqFileSize)
            {
                return -1;
            }
            reqFileSize.Method = WebRequestMethods.Ftp.GetFileSize;
            var response = await reqFileSize.GetResponseAsync().ConfigureAwait(false);
            var size = response.ContentLength;
            response.Close();
            return size;

        }
    }

}
