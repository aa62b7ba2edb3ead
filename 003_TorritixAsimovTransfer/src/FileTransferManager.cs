/*
 * Routes each new transfer by URI scheme: http and https go to the BITS manager, file and ftp to
 * the WebRequest manager. Before routing, the local path is made absolute, its directory is
 * created if missing, and creation is refused while any operation for the same local path is
 * Waiting or Transferring. The operation list merges both managers' lists, BITS entries first.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class FileTransferManager : IFileTransferManager
    {
        BITSFileTransferManager _bitsManager;
        WebRequestFileTransferManager _webRequestManager;
        /// <summary>
        /// The BITS manager is initialized here, so leftover jobs for this app id are canceled as
        /// soon as this manager is built.
        /// </summary>
        public FileTransferManager(string appID)
        {
            if (String.IsNullOrEmpty(appID))
            {
                throw new ArgumentException("Invalid argument.");
            }
            _bitsManager = new BITSFileTransferManager(appID);
            _bitsManager.Initialize();
            _webRequestManager = new WebRequestFileTransferManager(appID);

        }

        /// <summary>
        /// Returns false for a null URI, an empty path or an active operation on the same path;
        /// Completed, Failed or Canceled operations on that path do not block a new one. Any
        /// exception, such as one from directory creation, is rethrown as an ArgumentException.
        /// </summary>
        private bool CheckBeforeOperationCreation(Uri remoteUri, string localPathName)
        {
            try
            {
                if (null == remoteUri || String.IsNullOrEmpty(localPathName))
                {
                    return false;
                }

                var dir = Path.GetDirectoryName(localPathName);
                // For a root path GetDirectoryName returns null, and then nothing is created.
                if (!Directory.Exists(dir) && null != dir)
                    Directory.CreateDirectory(dir);

                // Blocks on the merged list. Paths are compared with exact string equality, so two
                // spellings that differ only in case count as different targets.
                var removableOpList = from operation in GetOperationListAsync().Result
                                      where operation is IFileTransferOperation && ((IFileTransferOperation)operation).LocalPathName == localPathName
                                      select operation;

                if (null != removableOpList && removableOpList.Count() > 0)
                {
                    // there's a same operation
                    foreach (ITransferOperation item in removableOpList)
                    {
                        if (TransferOperationStatus.Transferring == item.TransferStatus || TransferOperationStatus.Waiting == item.TransferStatus)
                        {
                            // we don't allow to create same operation
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid uri or local path name", ex);
            }
        }

        public Task<IFileTransferOperation> CreateOperationAsync(Uri remoteUri, string localPathName, IProgress<IFileTransferOperation> progress)
        {
            // Normalizing first lets relative and absolute spellings of the same file match in the
            // duplicate check.
            string localPathFullName = Path.GetFullPath(localPathName);
            if (!CheckBeforeOperationCreation(remoteUri, localPathFullName))
            {
                throw new ArgumentException("Invalid uri or local path name");
            }
            switch (ProtocolMapper.GetProtocolType(remoteUri))
            {
                case ProtocolMapper.ProtocolType.HTTP:
                case ProtocolMapper.ProtocolType.HTTPS:
                    return _bitsManager.CreateOperationAsync(remoteUri, localPathFullName, progress);

                case ProtocolMapper.ProtocolType.SMB:
                case ProtocolMapper.ProtocolType.FTP:
                    return _webRequestManager.CreateOperationAsync(remoteUri, localPathFullName, progress);

                // Any scheme other than the four mapped ones throws NotImplementedException.
                default:
                    throw new NotImplementedException("Invalid schema");
            }
        }

        public async Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync()
        {
            var opList = new List<ITransferOperation>();
            opList.AddRange(await _bitsManager.GetOperationListAsync());
            opList.AddRange(await _webRequestManager.GetOperationListAsync());
            return opList;
        }

        /// <summary>
        /// Exceptions from disposing either manager are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _bitsManager.Dispose();
                _webRequestManager.Dispose();
            }catch(Exception)
            {
            }
        }
    }
}
