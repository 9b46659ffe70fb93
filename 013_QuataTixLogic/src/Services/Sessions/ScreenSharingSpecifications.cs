/*
 * Groups fixed screen-sharing constants as compile-time long values.
 */
namespace QuataTix.Logic.Services.Sessions
{
    public static class ScreenSharingSpecifications
    {
        /// <summary>
        /// 画面共有の生存宣言をサーバーに送信しなければならない周期（秒）です。
        /// </summary>
        public const long KeepAliveIntervalSeconds = 30L;
    }
}
