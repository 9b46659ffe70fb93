/*
 * Holds a piece of text in clear form, in encrypted form, or in neither, and converts lazily
 * between them through the DravoNia extension methods. Each side is computed on first request and
 * cached in its field, so later calls return the stored value without repeating the work.
 * Construction forbids setting both fields, but after either method succeeds both fields may be
 * set.
 */
using DravoNia.Foundation;
using System;
using System.Threading.Tasks;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// 暗号化が必要なテキストを表す。
    /// </summary>
    public sealed class SecretText
    {
        /// <summary>
        /// Both fields are null here, so GetAsync returns null for this instance and ProtectAsync
        /// throws NullReferenceException.
        /// </summary>
        public static readonly SecretText Empty = new SecretText(null, null);
        private string _clearText;      // 暗号化前のテキスト
        private string _encryptedText;  // 暗号化済みテキスト

        /// <summary>
        /// 暗号化前のテキストからインスタンスを作成する。
        /// </summary>
        public static SecretText FromClearText(string clearText)
        {
            if (clearText == null) throw new ArgumentNullException();
            return new SecretText(clearText, null);
        }
        /// <summary>
        /// 暗号化済みのテキストからインスタンスを作成する。
        /// </summary>
        public static SecretText FromEncryptedText(string encryptedText)
        {
            if (encryptedText == null) throw new ArgumentNullException();
            return new SecretText(null, encryptedText);
        }
        private SecretText(string clearText, string encryptedText)
        {
            if (clearText != null && encryptedText != null) throw new ArgumentException();
            _clearText = clearText;
            _encryptedText = encryptedText;
        }

        /// <summary>
        /// 空っぽかどうかを取得する。
        /// </summary>
        public bool IsEmpty
        {
            get { return (_clearText == null && _encryptedText == null); }
        }

        /// <summary>
        /// 公開可能なテキストを取得する。
        /// </summary>
        public async Task<string> GetAsync()
        {
            // Decrypts only when no clear text is cached yet. When both fields are null, the
            // method returns null.
            if (_clearText == null && _encryptedText != null)
            {
                var decrypted = await _encryptedText.UnprotectAsync();
                _clearText = decrypted;
            }

            return _clearText;
        }

        /// <summary>
        /// 暗号化したテキストを取得する。
        /// </summary>
        public async Task<string> ProtectAsync()
        {
            if (_encryptedText == null)
            {
                // This case is reached only for Empty, since there is nothing to encrypt.
                if (_clearText == null) throw new NullReferenceException();
                var encrypted = await _clearText.ProtectAsync("LOCAL=user");
                _encryptedText = encrypted;
            }

            return _encryptedText;
        }
    }
}
