using System;

namespace Elvidor.Sockets
{
    internal static unsafe class NativeMethods
    {
        internal static void* _exitEvent;

        internal static void* WSACreateEvent() { throw new NotImplementedException(); }
        internal static int WSASetEvent(void* hEvent) { throw new NotImplementedException(); }
        internal static int closesocket(uint s) { throw new NotImplementedException(); }
        internal static int CloseHandle(void* hObject) { throw new NotImplementedException(); }
    }
}
