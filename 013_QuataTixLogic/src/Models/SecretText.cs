/*
 * Holds a secret in either clear or encrypted form and converts between them lazily. GetAsync
 * decrypts once and caches the clear text; ProtectAsync encrypts once and caches the encrypted
 * text. After either conversion both fields are set, so later calls return the cached value
 * without further work. The shared Empty instance has neither form.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using DravoNia.Foundation;

namespace QuataTix.Logic.Models
{
    public sealed class SecretText
    {
        public static readonly SecretText Empty = new SecretText(null, null);

        private string _clearText;
        private string _encryptedText;

        public static SecretText FromClearText(string clearText)
        {
            // Null is rejected here because a null would make the result indistinguishable from
            // Empty.
            if (clearText == null)
            {
                throw new ArgumentNullException();
            }
            return new SecretText(clearText, null);
        }

        public static SecretText FromEncryptedText(string encryptedText)
        {
            if (encryptedText == null)
            {
                throw new ArgumentNullException();
            }
            return new SecretText(null, encryptedText);
        }

        private SecretText(string clearText, string encryptedText)
        {
            // Both forms can exist at once only through conversion, never through construction, so
            // the two cached values always derive from each other.
            if (clearText != null && encryptedText != null)
            {
                throw new ArgumentException();
            }
            _clearText = clearText;
            _encryptedText = encryptedText;
        }

        public bool IsEmpty
        {
            get { return _clearText == null && _encryptedText == null; }
        }

        [SuppressMessage("Microsoft.WebReview", "CA5351:DoNotUseBrokenCryptographicAlgorithms", Justification = "RSACryptoServiceProviderはWindows Phone 8.1でサポートされていない。", Scope = "member")]
        [SuppressMessage("Microsoft.WebReview", "CA5350:DoNotUseWeakCryptographicAlgorithms", Justification = "RSACryptoServiceProviderはWindows Phone 8.1でサポートされていない。", Scope = "member")]
        [SuppressMessage("Microsoft.WebReview", "CA5354:SHA1CannotBeUsed", Justification = "PasswordHelperでのみ使われている。", Scope = "member")]
        public async Task<string> GetAsync()
        {
            // Clear text returns at once, encrypted text is unprotected and cached, and Empty
            // returns null.
            if (_clearText == null && _encryptedText != null)
            {
                var decrypted = await _encryptedText.UnprotectAsync();
                // Checked in debug builds only: nothing filled the field while the decryption was
                // awaited.
                Debug.Assert(_clearText == null);
                _clearText = decrypted;
            }
            return _clearText;
        }
        
        [SuppressMessage("Microsoft.WebReview", "CA5351:DoNotUseBrokenCryptographicAlgorithms", Justification = "RSACryptoServiceProviderはWindows Phone 8.1でサポートされていない。", Scope = "member")]
        [SuppressMessage("Microsoft.WebReview", "CA5350:DoNotUseWeakCryptographicAlgorithms", Justification = "RSACryptoServiceProviderはWindows Phone 8.1でサポートされていない。", Scope = "member")]
        [SuppressMessage("Microsoft.WebReview", "CA5354:SHA1CannotBeUsed", Justification = "PasswordHelperでのみ使われている。", Scope = "member")]
        public async Task<string> ProtectAsync()
        {
            if (_encryptedText == null)
            {
                // Unlike GetAsync, an instance with neither form (Empty) throws
                // NullReferenceException here rather than returning null.
                if (_clearText == null)
                {
                    throw new NullReferenceException();
                }
                // The second argument is a fixed protection descriptor string passed to the
                // ProtectAsync extension.
                var encrypted = await _clearText.ProtectAsync("LOCAL=user");
                Debug.Assert(_encryptedText == null);
                _encryptedText = encrypted;
            }
            return _encryptedText;
        }
    }
}
