/*
 * Holds the shared prefix used in BITS job names and FTP connection group names.
 */
namespace Torritix.Asimov.Transfer
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal static class Literals
    {
        public static string ASIMOV_LITERAL = "Torritix_Asimov";
    }
}
