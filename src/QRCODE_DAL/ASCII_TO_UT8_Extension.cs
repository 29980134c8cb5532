/*
 * Re-encodes a string as UTF-8, then returns each UTF-8 byte as its own char, so every non-ASCII
 * character becomes several chars.
 */
using System;
using System.Text;
namespace QRCODE_DAL
{
    public static class ASCII_TO_UT8_Extension
    {
        public static string Convert_ASCII_UTF8(this string input )
        {
            string str = string.Empty;
            var unicodeBytes = Encoding.Unicode.GetBytes(input);
            var utf8Bytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeBytes);
            for (int i = 0, len = utf8Bytes.Length; i < len; i++)
            {
                // On a little-endian machine the pair {b, 0} reads as the char with code b, so "é"
                // becomes bytes C3 A9 and then "Ã©".
                byte[] bytes = { utf8Bytes[i], 0 };
                str += BitConverter.ToChar(bytes, 0);
            }
            return str;
        }
    }
}
