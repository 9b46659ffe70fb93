/*
 * Supplies localized validation error messages by looking up fixed resource keys through one
 * shared, replaceable resource loader. The static constructor installs a loader over the app's
 * default Windows resources before any member is first used. Assigning ResourceLoader replaces it
 * for every later lookup. Each message property does a fresh lookup on every read, so nothing is
 * cached and a swapped loader takes effect at once.
 */
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.Trial
{
    /// <summary>
    /// エラーメッセージを返却するヘルパークラス。
    /// </summary>
    public static class ErrorMessagesHelper
    {
        /// <summary>
        /// 既定のリソースローダーで初期化します。
        /// </summary>
        static ErrorMessagesHelper()
        {
            // Wraps the Windows ResourceLoader in a Prism adapter, so the getters depend only on
            // IResourceLoader.
            ResourceLoader = new ResourceLoaderAdapter(new Windows.ApplicationModel.Resources.ResourceLoader());
        }

        #region 公開プロパティ

        /// <summary>
        /// リソースローダーを取得または設定します。
        /// </summary>
        public static IResourceLoader ResourceLoader { get; set; }

        /// <summary>
        /// 空白時のエラーメッセージを取得します。
        /// </summary>
        public static string RequiredErrorMessage
        {
            get
            {
                // If ResourceLoader has been set to null, this getter and every other message
                // getter throw a NullReferenceException.
                return ResourceLoader.GetString("Code_ErrorRequired");
            }
        }

        /// <summary>
        /// 文字種不正入力時のエラーメッセージを取得します。
        /// </summary>
        public static string IncorrectInputErrorMessage
        {
            get
            {
                return ResourceLoader.GetString("Code_ErrorIncorrectInput");
            }
        }

        /// <summary>
        /// パスワード文字列の長さ不正入力時のエラーメッセージを取得します。
        /// </summary>
        public static string PasswordLengthErrorMessage
        {
            get
            {
                return ResourceLoader.GetString("Code_ErrorPasswordLength");
            }
        }

        /// <summary>
        /// 学生IDの規定フォーマットに合わない入力時のエラーメッセージを取得します。
        /// </summary>
        public static string SchoolIdRegexErrorMessage
        {
            get
            {
                return ResourceLoader.GetString("Code_ErrorSchoolId");
            }
        }

        /// <summary>
        /// 新パスワードとパスワード確認欄の文字列の非一致時のエラーメッセージを取得します。
        /// </summary>
        public static string MissmatchConfirmPasswordErrorMessage
        {
            get
            {
                // As with the other getters, this key string must match the resource entry's name
                // exactly.
                return ResourceLoader.GetString("Code_ErrorMissmatchConfirmPassword");
            }
        }
        #endregion // 公開プロパティ
    }
}
