using System.Runtime.InteropServices;

namespace AutoMouseMove.Services;

/// <summary>NSApplication calls through the Objective-C runtime. macOS only.</summary>
internal static class MacOsHelper
{
    private const string ObjC = "/usr/lib/libobjc.A.dylib";
    private const nint ActivationPolicyAccessory = 1;

    /// <summary>Runs as an agent: no Dock icon, but windows can still come to the front.</summary>
    public static void EnsureAgentAppMode() =>
        SendNint(SharedApplication(), sel_registerName("setActivationPolicy:"), ActivationPolicyAccessory);

    public static void ActivateApp() =>
        SendByte(SharedApplication(), sel_registerName("activateIgnoringOtherApps:"), 1);

    private static IntPtr SharedApplication() =>
        Send(objc_getClass("NSApplication"), sel_registerName("sharedApplication"));

    [DllImport(ObjC)]
    private static extern IntPtr objc_getClass([MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    [DllImport(ObjC)]
    private static extern IntPtr sel_registerName([MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    private static extern IntPtr Send(IntPtr receiver, IntPtr selector);

    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    private static extern void SendNint(IntPtr receiver, IntPtr selector, nint arg);

    // BOOL argument: one byte on both Intel and Apple silicon.
    [DllImport(ObjC, EntryPoint = "objc_msgSend")]
    private static extern void SendByte(IntPtr receiver, IntPtr selector, byte arg);
}
