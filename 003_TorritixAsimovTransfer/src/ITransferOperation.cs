namespace Torritix.Asimov.Transfer
{
    using System;

    public enum TransferOperationStatus
    {
        Waiting = 0, // This is also the start status. 
        Transferring,
        Completed,
        Canceled,
        Failed
    }

    public interface ITransferOperation
    {
        Guid Guid { get; }
        void Start();
        void Cancel();
        TransferOperationStatus TransferStatus { get; }
        Exception Exception { get; }

        /// <summary>
        /// Only works for background service/plugin
        /// </summary>
        uint MinimumRetryDelay { get; set; }

        /// <summary>
        /// only works for the server api.
        /// </summary>
        uint NoProgressTimeout { get; set; }
    }
}
