/*
 * Declares the native WindowsAppRuntime_EnsureIsLoaded entry point of
 * Microsoft.WindowsAppRuntime.dll, returning its int result.
 */
using System.Runtime.InteropServices;
using Windows.ApplicationModel;
using Windows.Storage;
using WinRT;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal static class NativeMethods
    {
        [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
