/*
 * Gives the app a client id that survives restarts: the first run creates a GUID string and stores
 * it in local settings, later runs read it back, and a WIN- prefixed device id is derived from it.
 */
namespace QuataTix.Models
{
    using System;
    using System.IO.Compression;
    using Windows.Storage;
    using Windows.Storage.Compression;
    using Windows.Storage.Search;

    public static class ClientConstants
    {
        private const string ClientIdKey = "ClientId";

        public static readonly string ClientId;

        public static readonly string ServerRequestDeviceId;

        static ClientConstants()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Values.ContainsKey(ClientIdKey))
            {
                // 取得
                ClientId = (string)localSettings.Values[ClientIdKey];
            }
            else
            {
                // 新規作成
                var newClientId = Guid.NewGuid().ToString();
                localSettings.Values[ClientIdKey] = newClientId;
                ClientId = newClientId;
            }

            // The static constructor runs once per process, so both values stay fixed for the
            // app's lifetime.
            ServerRequestDeviceId = string.Format("WIN-{0}", ClientId);
        }
    }
}
