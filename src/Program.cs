using System;
using System.Threading;
using Avalonia;

namespace AutoMouseMove;

internal sealed class Program
{
    // Unique name of the single-instance mutex. Without a "Global\" prefix the name
    // lives in the per-session namespace, so the lock applies per Windows session:
    // a second copy started in the same session is rejected, while a copy run by
    // other Windows users is unaffected.
    private const string SingleInstanceMutexName = "CalbeRo.AutoMouseMove.SingleInstance.{8F2A3D7E-1B9C-4A6F-9D2C-3E5F4A7B8C1D}";

    [STAThread]
    public static void Main(string[] args)
    {
        // Only allow a single running instance per Windows session.
        // A second launch is rejected here, before any Avalonia/UI initialization
        // happens, so it returns almost instantly instead of flashing up and closing.
        Mutex? singleInstanceMutex;
        try
        {
            singleInstanceMutex = AcquireSingleInstanceMutex();
            if (singleInstanceMutex == null)
            {
                // An AutoMouseMove instance is already running in this session.
                return;
            }
        }
        catch (Exception)
        {
            // If the mutex cannot be created/opened for any reason, fall back to
            // starting normally rather than refusing to run.
            singleInstanceMutex = null;
        }

        try
        {
            BuildAvaloniaApp()
                .StartWithClassicDesktopLifetime(args);
        }
        finally
        {
            // ReleaseMutex throws unless the calling thread owns the mutex, so it is guarded to
            // let Dispose still run; ownership was taken on this same thread.
            try { singleInstanceMutex?.ReleaseMutex(); } catch { }
            singleInstanceMutex?.Dispose();
        }
    }

    // Returns a held mutex when this is the only instance in the session, otherwise
    // null. The lock only lives in memory, so it is released automatically if the
    // process exits or crashes — the next launch always succeeds.
    private static Mutex? AcquireSingleInstanceMutex()
    {
        // Not owned on creation, so ownership is decided only by the WaitOne below.
        var mutex = new Mutex(initiallyOwned: false, name: SingleInstanceMutexName);

        bool acquired;
        try
        {
            // A zero timeout polls without blocking: it returns false at once when another process
            // in the session already holds the mutex.
            acquired = mutex.WaitOne(TimeSpan.Zero);
        }
        catch (AbandonedMutexException)
        {
            // A previous instance exited while holding the mutex. The OS hands the
            // lock over to this process, so we can safely take it ourselves.
            acquired = true;
        }

        if (!acquired)
        {
            // Disposing only closes this handle; the running instance keeps its ownership.
            mutex.Dispose();
            return null;
        }

        return mutex;
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
}
