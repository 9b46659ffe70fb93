/*
 * Maps a role to its localized display name.
 */
using Prism.Windows.AppModel;
using QuataTix.Models.Remote;

namespace QuataTix.Formatting
{
    public static class RoleFormatter
    {
        /// <summary>
        /// ロールに応じたロール名の文字列を取得します
        /// </summary>
        /// <param name="resourceLoader">リソースローダーのインスタンス</param>
        /// <param name="role">ロール</param>
        /// <returns>ロールに応じたロール名の文字列</returns>
        public static string Format(IResourceLoader resourceLoader, Role role)
        {
            // Only Student and Teacher have resource keys; any other role value falls through to
            // the empty string below.
            switch (role)
            {
                case Role.Student:
                    return resourceLoader.GetString("Code_Students");
                case Role.Teacher:
                    return resourceLoader.GetString("Code_Teachers");
            }

            return string.Empty;
        }
    }
}
