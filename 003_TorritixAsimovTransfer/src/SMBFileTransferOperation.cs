/*
 * Downloads a file: URI by opening a FileWebRequest response stream for the WebRequest-based base
 * class, taking the total size from the response length. Any URI with another scheme is rejected
 * at construction.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Net;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class SMBFileTransferOperation : WebRequestFileTransferOperation
    {
        public SMBFileTransferOperation(Uri remoteUri, string localPathName, string appID) :
            base(remoteUri, localPathName, appID)
        {
            if (remoteUri.Scheme != Uri.UriSchemeFile)
            {
                throw new ArgumentException("Invalid uri parameter! SMB-FTO-01");
            }
        }

        protected async override Task<System.IO.Stream> OpenResponseStreamAsync()
        {
            // If the base request is not a FileWebRequest, or no response comes back, the status
            // becomes Failed and null is returned instead of a stream.
            var request = _request as FileWebRequest;
            if (null != request)
            {
                _request.Method = WebRequestMethods.File.DownloadFile;
            }
            else
            {
                TransferStatus = TransferOperationStatus.Failed;
                return null;
            }

            var response = await request.GetResponseAsync().ConfigureAwait(false);
            if (null == response)
            {
                TransferStatus = TransferOperationStatus.Failed;
                return null;
            }

            TotalBytesToTransfer = response.ContentLength;

            return response.GetResponseStream();
        }
    }

}
