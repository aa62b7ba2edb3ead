/*
 * Carries a transfer error message together with a numeric code, such as the BITS error code the
 * BITS manager passes in; Description holds the same text as Message.
 */
namespace Torritix.Asimov.Transfer
{
    using System;

    public class TransferException : Exception
    {
        public TransferException(string message, int errorCode) : base(message)
        {
            this.ErrorCode = errorCode;
            this.Description = message;
        }

        public string Description { get; private set; }

        public int ErrorCode { get; private set; }
    }
}
