/*
 * Initialises EventSocket, polls the shared exit event with a zero timeout before and after
 * Cleanup, then creates and disposes one socket.
 */
using System;
using Elvidor.Sockets;

internal static partial class Program
{
    private static unsafe void Socket()
    {
        EventSocket.Initialize();
        void* exitEvent = NativeMethods._exitEvent;
        // A zero return means the event was signalled.
        Console.WriteLine("exit event set: " + (Module1.WSAWaitForMultipleEvents(1, &exitEvent, 0, 0, 0) == 0));
        EventSocket.Cleanup();
        Console.WriteLine("after Cleanup, exit event set: " + (Module1.WSAWaitForMultipleEvents(1, &exitEvent, 0, 0, 0) == 0));
        using (EventSocket socket = new EventSocket()) {
        }
        Console.WriteLine("socket disposed");
    }
}
