using System;
using System.Threading.Tasks;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.DataProtection;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Protects a text with Windows data protection; the protected form is Base64 text.
    /// </summary>
    public static class DataProtectionExtension
    {
        /// <summary>
        /// Protects the text for the given protection descriptor (e.g. "LOCAL=user").
        /// </summary>
        public static async Task<string> ProtectAsync(this string clearText, string protectionDescriptor)
        {
            var provider = new DataProtectionProvider(protectionDescriptor);
            var clearBuffer = CryptographicBuffer.ConvertStringToBinary(clearText, BinaryStringEncoding.Utf8);
            var protectedBuffer = await provider.ProtectAsync(clearBuffer);
            return CryptographicBuffer.EncodeToBase64String(protectedBuffer);
        }

        /// <summary>
        /// Returns the clear text of a text protected by ProtectAsync.
        /// </summary>
        public static async Task<string> UnprotectAsync(this string protectedText)
        {
            var provider = new DataProtectionProvider();
            var protectedBuffer = CryptographicBuffer.DecodeFromBase64String(protectedText);
            var clearBuffer = await provider.UnprotectAsync(protectedBuffer);
            return CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, clearBuffer);
        }
    }
}
