/*
 * Declares the COM interop for starting packaged apps: flag options, an interface whose method
 * order must match the native vtable, and a ComImport class whose construction creates the COM
 * object by its class GUID. Calls reach the native object through the interface methods, and each
 * returns the native HRESULT as an IntPtr instead of throwing, so the caller must check it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QuataTix.Launcher
{
    /// <summary>
    /// アプリケーションの動作設定に使われる定数(<c>Bitwise OR</c> で使用)
    /// </summary>
    public enum ActivateOptions
    {
        /// <summary>
        /// デフォルト値(<c>0</c>)
        /// </summary>
        None = 0x0,

        /// <summary>
        /// デバッグ用(<c>1</c>)
        /// </summary>
        DesignMode = 0x1,

        /// <summary>
        /// エラー時にエラー画面を表示しないようにする(<c>2</c>)
        /// </summary>
        NoErrorUi = 0x2,

        /// <summary>
        /// スプラッシュ画面を表示させないようにする(<c>4</c>)
        /// </summary>
        NoSplashScreen = 0x4,
    }

    /// <summary>
    /// Windows のアプリケーション アクティベーション マネージャーの COM インターフェイス
    /// (メソッドの順序は vtable の順序)
    /// </summary>
    [ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationActivationManager
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT unchanged; options combine with OR, e.g. NoErrorUi |
        /// NoSplashScreen is 6, and processId receives the id of the started process.
        /// </summary>
        [PreserveSig]
        IntPtr ActivateApplication(
            [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [In, MarshalAs(UnmanagedType.LPWStr)] string arguments,
            [In] ActivateOptions options,
            out UInt32 processId);

        /// <summary>
        /// itemArray is passed as a raw pointer with no marshalling, so the caller builds and frees
        /// it; this slot must stay second.
        /// </summary>
        [PreserveSig]
        IntPtr ActivateForFile(
            [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [In] IntPtr itemArray,
            [In, MarshalAs(UnmanagedType.LPWStr)] string verb,
            out uint processId);

        /// <summary>
        /// Third vtable slot; moving it would make calls land on the wrong native method.
        /// </summary>
        [PreserveSig]
        IntPtr ActivateForProtocol(
            [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [In] IntPtr itemArray,
            out uint processId);
    }

    /// <summary>
    /// パッケージのアクティベート
    /// </summary>
    [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
    public class ApplicationActivationManager : IApplicationActivationManager
    {
        /// <summary>
        /// アプリケーションをアクティベートする(通常はパッケージインストール後に起動する)
        /// </summary>
        /// <param name="appUserModelId">パッケージファミリー名+アプリケーション名</param>
        /// <param name="arguments">起動時の引数</param>
        /// <param name="options">起動時の設定</param>
        /// <param name="processId">プロセスIDの書き戻し先</param>
        /// <returns>成功したかどうか</returns>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateApplication(
            [In] string appUserModelId,
            [In] string arguments,
            [In] ActivateOptions options,
            out UInt32 processId);

        /// <summary>
        /// No managed body: on a ComImport class the runtime routes the call to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateForFile(
            [In] string appUserModelId,
            [In] IntPtr itemArray,
            [In] string verb,
            out uint processId);

        /// <summary>
        /// Same routing as the other extern methods of this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateForProtocol(
            [In] string appUserModelId,
            [In] IntPtr itemArray,
            out uint processId);
    }
}
