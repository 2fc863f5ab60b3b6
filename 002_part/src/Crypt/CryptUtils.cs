/*
 * Encodes UTF-8 text through a CryptStream into Base64 and back. Decoding must use the same key,
 * and each call starts a fresh key stream.
 */
using System;
using System.IO;
using System.Text;

namespace Crypt
{
    /// <summary>
    /// Strings in the CryptStream encoding, as Base64.
    /// </summary>
    public static class CryptUtils
    {
        public static string EncryptString(string text, uint key)
        {
            var output = new MemoryStream();
            var bytes = Encoding.UTF8.GetBytes(text);
            new CryptStream(output, CryptMode.Crypt, key).Write(bytes, 0, bytes.Length);
            return Convert.ToBase64String(output.ToArray());
        }

        public static string DecryptString(string text, uint key)
        {
            var bytes = Convert.FromBase64String(text);
            // Decodes in place: the MemoryStream reads from the same array that the decoded bytes
            // then overwrite, byte by byte.
            new CryptStream(new MemoryStream(bytes), CryptMode.Decrypt, key).Read(bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
