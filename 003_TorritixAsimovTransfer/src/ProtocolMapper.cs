/*
 * Maps a URI scheme to the protocol that decides which manager handles a transfer; file URIs count
 * as SMB and any other scheme as UNKNOWN.
 */
namespace Torritix.Asimov.Transfer
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public static class ProtocolMapper
    {
        public enum ProtocolType
        {
            UNKNOWN, HTTP, HTTPS,
            SMB, FTP
        }

        public static ProtocolType GetProtocolType(Uri remoteUri)
        {
            if( remoteUri.Scheme == Uri.UriSchemeHttp)
            {
                return ProtocolType.HTTP;
            }

            if (remoteUri.Scheme == Uri.UriSchemeHttps)
            {
                return ProtocolType.HTTPS;
            }

            if (remoteUri.Scheme == Uri.UriSchemeFile)
            {
                return ProtocolType.SMB;
            }

            if (remoteUri.Scheme == Uri.UriSchemeFtp)
            {
                return ProtocolType.FTP;
            }
            return ProtocolType.UNKNOWN;
        }
    }
}
