/*
 * Exposes named HRESULT error codes as public static readonly int fields in three groups: those
 * prefixed HTTP_E_STATUS_, those prefixed WININET_E_, and a few others. Each field is computed
 * during type initialization by passing a hexadecimal literal through ToHResult. ToHResult turns
 * the unsigned 32-bit pattern into the signed int form that HRESULTs take in .NET, the same type
 * as Exception.HResult. Because the values come from a method call, they are not compile-time
 * constants. They therefore cannot serve as switch case labels or attribute arguments, so compare
 * them with == instead.
 */
namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides common HRESULT values.
    /// </summary>
    public static class HResults
    {
        /// <summary>
        /// Every literal passed here is at least 0x80000000, which is above int.MaxValue, so C#
        /// types it as uint and widens it to long. The explicit cast to int keeps the low 32 bits,
        /// which gives a negative number with the same bit pattern: 0x80004005 = 2147500037 becomes
        /// 2147500037 - 4294967296 = -2147467259. Writing (int)0x80004005 as a constant would be
        /// rejected by the compiler outside an unchecked block. The cast relies on the default
        /// unchecked context; in a checked build it would throw OverflowException, seen as
        /// TypeInitializationException on first use of the class.
        /// </summary>
        private static int ToHResult(long value) => (int)value;

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa383770(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_UNEXPECTED = ToHResult(0x80190001);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa383770(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_UNEXPECTED_REDIRECTION = ToHResult(0x80190003);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa383770(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_UNEXPECTED_CLIENT_ERROR = ToHResult(0x80190004);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa383770(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_UNEXPECTED_SERVER_ERROR = ToHResult(0x80190005);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_AMBIGUOUS = ToHResult(0x8019012C);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_MOVED = ToHResult(0x8019012D);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_REDIRECT = ToHResult(0x8019012E);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_REDIRECT_METHOD = ToHResult(0x8019012F);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_NOT_MODIFIED = ToHResult(0x80190130);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_USE_PROXY = ToHResult(0x80190131);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_REDIRECT_KEEP_VERB = ToHResult(0x80190133);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_BAD_REQUEST = ToHResult(0x80190190);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_DENIED = ToHResult(0x80190191);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_PAYMENT_REQ = ToHResult(0x80190192);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_FORBIDDEN = ToHResult(0x80190193);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_NOT_FOUND = ToHResult(0x80190194);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_BAD_METHOD = ToHResult(0x80190195);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_NONE_ACCEPTABLE = ToHResult(0x80190196);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_PROXY_AUTH_REQ = ToHResult(0x80190197);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_REQUEST_TIMEOUT = ToHResult(0x80190198);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_CONFLICT = ToHResult(0x80190199);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_GONE = ToHResult(0x8019019A);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_LENGTH_REQUIRED = ToHResult(0x8019019B);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_PRECOND_FAILED = ToHResult(0x8019019C);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_REQUEST_TOO_LARGE = ToHResult(0x8019019D);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_URI_TOO_LONG = ToHResult(0x8019019E);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_UNSUPPORTED_MEDIA = ToHResult(0x8019019F);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_RANGE_NOT_SATISFIABLE = ToHResult(0x801901A0);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_EXPECTATION_FAILED = ToHResult(0x801901A1);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_SERVER_ERROR = ToHResult(0x801901F4);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_NOT_SUPPORTED = ToHResult(0x801901F5);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_BAD_GATEWAY = ToHResult(0x801901F6);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_SERVICE_UNAVAIL = ToHResult(0x801901F7);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_GATEWAY_TIMEOUT = ToHResult(0x801901F8);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd433406(v=vs.85).aspx"/>
        public static readonly int HTTP_E_STATUS_VERSION_NOT_SUP = ToHResult(0x801901F9);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_OUT_OF_HANDLES = ToHResult(0x80072EE1);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_TIMEOUT = ToHResult(0x80072EE2);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_EXTENDED_ERROR = ToHResult(0x80072EE3);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INTERNAL_ERROR = ToHResult(0x80072EE4);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_URL = ToHResult(0x80072EE5);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_UNRECOGNIZED_SCHEME = ToHResult(0x80072EE6);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NAME_NOT_RESOLVED = ToHResult(0x80072EE7);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_PROTOCOL_NOT_FOUND = ToHResult(0x80072EE8);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_OPTION = ToHResult(0x80072EE9);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_BAD_OPTION_LENGTH = ToHResult(0x80072EEA);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_OPTION_NOT_SETTABLE = ToHResult(0x80072EEB);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SHUTDOWN = ToHResult(0x80072EEC);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INCORRECT_USER_NAME = ToHResult(0x80072EED);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INCORRECT_PASSWORD = ToHResult(0x80072EEE);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_LOGIN_FAILURE = ToHResult(0x80072EEF);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_OPERATION = ToHResult(0x80072EF0);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_OPERATION_CANCELLED = ToHResult(0x80072EF1);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INCORRECT_HANDLE_TYPE = ToHResult(0x80072EF2);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INCORRECT_HANDLE_STATE = ToHResult(0x80072EF3);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NOT_PROXY_REQUEST = ToHResult(0x80072EF4);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_REGISTRY_VALUE_NOT_FOUND = ToHResult(0x80072EF5);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_BAD_REGISTRY_PARAMETER = ToHResult(0x80072EF6);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NO_DIRECT_ACCESS = ToHResult(0x80072EF7);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NO_CONTEXT = ToHResult(0x80072EF8);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NO_CALLBACK = ToHResult(0x80072EF9);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_REQUEST_PENDING = ToHResult(0x80072EFA);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INCORRECT_FORMAT = ToHResult(0x80072EFB);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_ITEM_NOT_FOUND = ToHResult(0x80072EFC);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_CANNOT_CONNECT = ToHResult(0x80072EFD);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_CONNECTION_ABORTED = ToHResult(0x80072EFE);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_CONNECTION_RESET = ToHResult(0x80072EFF);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_FORCE_RETRY = ToHResult(0x80072F00);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_PROXY_REQUEST = ToHResult(0x80072F01);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NEED_UI = ToHResult(0x80072F02);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_HANDLE_EXISTS = ToHResult(0x80072F04);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SEC_CERT_DATE_INVALID = ToHResult(0x80072F05);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SEC_CERT_CN_INVALID = ToHResult(0x80072F06);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_HTTP_TO_HTTPS_ON_REDIR = ToHResult(0x80072F07);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_HTTPS_TO_HTTP_ON_REDIR = ToHResult(0x80072F08);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_MIXED_SECURITY = ToHResult(0x80072F09);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_CHG_POST_IS_NON_SECURE = ToHResult(0x80072F0A);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_POST_IS_NON_SECURE = ToHResult(0x80072F0B);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_CLIENT_AUTH_CERT_NEEDED = ToHResult(0x80072F0C);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_CA = ToHResult(0x80072F0D);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_CLIENT_AUTH_NOT_SETUP = ToHResult(0x80072F0E);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_ASYNC_THREAD_FAILED = ToHResult(0x80072F0F);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_REDIRECT_SCHEME_CHANGE = ToHResult(0x80072F10);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_DIALOG_PENDING = ToHResult(0x80072F11);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_RETRY_DIALOG = ToHResult(0x80072F12);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NO_NEW_CONTAINERS = ToHResult(0x80072F13);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_HTTPS_HTTP_SUBMIT_REDIR = ToHResult(0x80072F14);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SEC_CERT_ERRORS = ToHResult(0x80072F17);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SEC_CERT_REV_FAILED = ToHResult(0x80072F19);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_HEADER_NOT_FOUND = ToHResult(0x80072F76);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_DOWNLEVEL_SERVER = ToHResult(0x80072F77);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_SERVER_RESPONSE = ToHResult(0x80072F78);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_HEADER = ToHResult(0x80072F79);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_INVALID_QUERY_REQUEST = ToHResult(0x80072F7A);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_HEADER_ALREADY_EXISTS = ToHResult(0x80072F7B);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_REDIRECT_FAILED = ToHResult(0x80072F7C);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SECURITY_CHANNEL_ERROR = ToHResult(0x80072F7D);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_UNABLE_TO_CACHE_FILE = ToHResult(0x80072F7E);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_TCPIP_NOT_INSTALLED = ToHResult(0x80072F7F);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_DISCONNECTED = ToHResult(0x80072F83);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SERVER_UNREACHABLE = ToHResult(0x80072F84);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_PROXY_SERVER_UNREACHABLE = ToHResult(0x80072F85);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_BAD_AUTO_PROXY_SCRIPT = ToHResult(0x80072F86);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_UNABLE_TO_DOWNLOAD_SCRIPT = ToHResult(0x80072F87);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SEC_INVALID_CERT = ToHResult(0x80072F89);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_SEC_CERT_REVOKED = ToHResult(0x80072F8A);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_FAILED_DUETOSECURITYCHECK = ToHResult(0x80072F8B);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NOT_INITIALIZED = ToHResult(0x80072F8C);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_LOGIN_FAILURE_DISPLAY_ENTITY_BODY = ToHResult(0x80072F8E);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_DECODING_FAILED = ToHResult(0x80072F8F);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_NOT_REDIRECTED = ToHResult(0x80072F80);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_COOKIE_NEEDS_CONFIRMATION = ToHResult(0x80072F81);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_COOKIE_DECLINED = ToHResult(0x80072F82);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa384701(v=vs.85).aspx"/>
        public static readonly int WININET_E_REDIRECT_NEEDS_CONFIRMATION = ToHResult(0x80072F88);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa914096(v=vs.85).aspx"/>
        public static readonly int E_NOT_ENOUGH_MEMORY = ToHResult(0x80070008);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa914096(v=vs.85).aspx"/>
        public static readonly int E_FAIL = ToHResult(0x80004005);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa379090(v=vs.85).aspx"/>
        public static readonly int E_ACCESSDENIED = ToHResult(0x80070005);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd707396(v=vs.85).aspx"/>
        public static readonly int MF_E_INVALID_STATE_TRANSITION = ToHResult(0xC00D3E82);

        /// <see cref="https://msdn.microsoft.com/en-us/library/windows/desktop/dd797000(v=vs.85).aspx"/>
        public static readonly int MF_E_HW_MFT_FAILED_START_STREAMING= ToHResult(0xC00D3704);
    }
}
