/*
 * Prefixes a message with the calling member's name, supplied through CallerMemberName, so "x"
 * from GetMailDefinition becomes "GetMailDefinition x".
 */
using System.Runtime.CompilerServices;


namespace QRCODE_DAL
{
    internal class InformationTraceHelper
    {
        internal static string InfoTrace(string message, [CallerMemberName] string member = "")
        {
            return $"{member} {message}";
        }
    }
}
