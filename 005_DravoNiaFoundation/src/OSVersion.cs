/*
 * Reads the OS version by reflection on the Windows Runtime AnalyticsInfo types, so it only
 * succeeds where those types resolve. Any failure returns null instead of throwing.
 */
using System;
using System.Reflection;

namespace DravoNia.Foundation
{
    /// <summary>
    /// OSのバージョンユーティリティ
    /// </summary>
    public static class OSVersion
    {
        /// <summary>
        /// OSのバージョンを取得することを試みる。失敗した場合は<c>null</c>が返る。
        /// </summary>
        /// <returns></returns>
        public static Version TryGetOSVersion()
        {
            try
            {
                const string analyticsInfo = "Windows.System.Profile.AnalyticsInfo, Windows, ContentType=WindowsRuntime";
                const string analyticsVersionInfo = "Windows.System.Profile.AnalyticsVersionInfo, Windows, ContentType=WindowsRuntime";

                var analyticsInfoType = Type.GetType(analyticsInfo);
                if (analyticsInfoType == null) return null;

                var analyticsVersionInfoType = Type.GetType(analyticsVersionInfo);
                if (analyticsVersionInfoType == null) return null;

                // VersionInfo is static, so it is read with a null target; DeviceFamilyVersion is
                // then read from that instance as text.
                var versionInfo = analyticsInfoType.GetRuntimeProperty("VersionInfo").GetValue(null);
                var strDeviceFamilyVersion = analyticsVersionInfoType.GetRuntimeProperty("DeviceFamilyVersion").GetValue(versionInfo).ToString();
                long ulDeviceFamilyVersion;
                if (!long.TryParse(strDeviceFamilyVersion, out ulDeviceFamilyVersion)) return null;
                // The number packs four 16-bit fields from high to low. Each shift moves one field
                // to the bottom, and the ushort cast keeps only those 16 bits, so fields 1, 2, 3,
                // 4 give Version 1.2.3.4.
                var major = (int)(ushort)(ulDeviceFamilyVersion >> 48);
                var minor = (int)(ushort)(ulDeviceFamilyVersion >> 32);
                var build = (int)(ushort)(ulDeviceFamilyVersion >> 16);
                var revision = (int)(ushort)(ulDeviceFamilyVersion);
                return new Version(major, minor, build, revision);
            }
            catch
            {
                return null;
            }
        }
    }
}
