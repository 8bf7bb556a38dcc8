/*
 * Declares the event and socket-closing entry points EventSocket calls, all stdcall with
 * last-error capture, and holds the one exit-event handle those sockets share.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Elvidor.Sockets
{
    // The Winsock and kernel32 functions EventSocket calls, declared as Module1 declares them.
    //
    internal static unsafe class NativeMethods
    {
        internal static void* _exitEvent;   // the exit event every socket shares

        /// <summary>
        /// Answers a new manual-reset event handle, unsignalled at first.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WSACreateEvent", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void* WSACreateEvent();
        /// <summary>
        /// Signals the event, so WSAWaitForMultipleEvents on it returns; it stays signalled until
        /// WSAResetEvent.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WSASetEvent", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int WSASetEvent(void* p0);
        [DllImport("kernel32.dll", EntryPoint = "WSAResetEvent", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int WSAResetEvent(void* p0);
        /// <summary>
        /// The socket is passed as a 32-bit unsigned handle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "closesocket", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int closesocket(uint p0);
        /// <summary>
        /// Closes an event or other kernel handle and answers non-zero on success.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int CloseHandle(void* p0);
    }
}
