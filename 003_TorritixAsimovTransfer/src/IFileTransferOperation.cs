/*
 * Describes a file transfer operation: its endpoints, byte counters, and the credential and proxy
 * it uses.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Net;

    public interface IFileTransferOperation : ITransferOperation
    {
        Uri RemoteUri { get; }
        string LocalPathName { get; }
        long TotalBytesToTransfer { get; }
        long BytesTransferred { get; }
        NetworkCredential ServerCredential { get; set; }
        WebProxy Proxy { get; set; }
    }
}
