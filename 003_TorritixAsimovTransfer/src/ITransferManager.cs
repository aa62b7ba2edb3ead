/*
 * Declares a disposable manager that asynchronously lists its current transfer operations.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    public interface ITransferManager : IDisposable
    {
        Task<IReadOnlyList<ITransferOperation>> GetOperationListAsync();
    }

}
