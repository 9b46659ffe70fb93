using Windows.ApplicationModel;

namespace QuataTix.Launcher
{
    /// <summary>
    /// Microsoft UWP Package 内の情報
    /// </summary>
    public class PackageInformation
    {
        /// <summary>
        /// パッケージ名
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// パッケージのバージョン
        /// </summary>
        public readonly PackageVersion Version;

        /// <summary>
        /// `AppxManifest.xml` に書かれる、 Windows Store パブリッシャー ID
        /// </summary>
        public readonly string PublisherId;

        /// <summary>
        /// パッケージ情報のコンストラクタ
        /// </summary>
        /// <param name="name">パッケージ名</param>
        /// <param name="version">パッケージバージョン</param>
        /// <param name="publisherId">Windows Store パブリッシャー ID</param>
        public PackageInformation(string name, PackageVersion version, string publisherId)
        {
            Name = name;
            Version = version;
            PublisherId = publisherId;
        }

        /// <summary>
        /// ファミリー名
        /// </summary>
        public string FamilyName
        {
            get
            {
                // Both parts are required; without either one the result is empty rather than a
                // half-formed name such as "Name_".
                if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(PublisherId))
                {
                    return string.Empty;
                }

                // For example, Name "A" and PublisherId "p1" give "A_p1".
                return Name + "_" + PublisherId;
            }
        }

        /// <summary>
        /// このパッケージ内の <c>"APP_USER_MODEL_ID"</c>
        /// </summary>
        public string ApplicationModelUserId
        {
            get
            {
                // Follows the same empty rule as FamilyName, so a missing part never produces a
                // bare "!App" ID.
                if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(PublisherId))
                {
                    return string.Empty;
                }

                // This is the family name with the fixed application ID "App" appended, so Name
                // "A" and PublisherId "p1" give "A_p1!App".
                return Name + "_" + PublisherId + "!App";
            }
        }
    }
}
