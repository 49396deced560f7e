/*
 * Declares the P/Invoke binding to the Windows App Runtime DLL's load-check export.
 */
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS {
    using System.Runtime.InteropServices;
    
    
    internal static class NativeMethods {
        
        /// <summary>
        /// Returns the native int status unchanged; ExactSpelling stops the marshaller from probing
        /// A- or W-suffixed entry names.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("Microsoft.WindowsAppRuntime.dll", EntryPoint="WindowsAppRuntime_EnsureIsLoaded", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
