/*
 * Declares a transfer manager that creates file transfer operations from a remote URI and a local
 * path.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Threading.Tasks;
    public interface IFileTransferManager : ITransferManager, IDisposable
    {
        Task<IFileTransferOperation> CreateOperationAsync(Uri remoteUri, string localPathName, IProgress<IFileTransferOperation> progress);
    }
}
