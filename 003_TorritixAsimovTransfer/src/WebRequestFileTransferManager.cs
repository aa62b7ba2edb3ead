/*
 * Creates and tracks FTP and file-URI downloads built on WebRequest, adding each one to a list
 * under its own lock. Each operation's ProgressChanged event is forwarded to the caller's progress
 * sink, which receives the operation object itself.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class WebRequestFileTransferManager : IFileTransferManager
    {
        private List<IFileTransferOperation> _webReqOperations;
        string _appID;

        private object _operationsLock = new object();
        public WebRequestFileTransferManager(string appID)
        {
            _webReqOperations = new List<IFileTransferOperation>();
            _appID = appID;
        }

        private void addOperation(IFileTransferOperation op)
        {
            lock (_operationsLock)
            {
                _webReqOperations.Add(op);
            }
        }

        /// <summary>
        /// Builds the operation on a worker thread. An unsupported scheme and any constructor
        /// argument error fault the returned task instead of throwing here.
        /// </summary>
        public Task<IFileTransferOperation> CreateOperationAsync(Uri remoteUri, string localPathName, IProgress<IFileTransferOperation> progress)
        {
            return Task<IFileTransferOperation>.Factory.StartNew(() =>
            {
                var protocol = ProtocolMapper.GetProtocolType(remoteUri);
                try
                {
                    WebRequestFileTransferOperation webOp;
                    if (protocol == ProtocolMapper.ProtocolType.FTP)
                    {
                        webOp = new FTPFileTransferOperation(remoteUri, localPathName, _appID);
                    }
                    else if (protocol == ProtocolMapper.ProtocolType.SMB)
                    {
                        webOp = new SMBFileTransferOperation(remoteUri, localPathName, _appID);
                    }
                    else
                    {
                        throw new NotImplementedException("Invalid protocol: " + remoteUri.Scheme + ", WEB-FTM-01");
                    }
                    // Reports the operation object rather than the event's status argument, so the
                    // sink always receives the whole current operation.
                    webOp.ProgressChanged += (sender, status) =>
                    {
                        progress?.Report(webOp);
                    };

                    addOperation(webOp);

                    return webOp;
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }

        public Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync()
        {
            return Task.FromResult<IReadOnlyList<ITransferOperation>>(_webReqOperations.AsReadOnly());
        }

        /// <summary>
        /// Cancels every tracked operation; entries stay in the list.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in _webReqOperations)
            {
                item.Cancel();
            }
        }
    }
}
