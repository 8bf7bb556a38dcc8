using System;

namespace Elvidor.Sockets
{
    // The C# implementation of a communication socket object.
    //
    public unsafe sealed class EventSocket : IDisposable
    {
        private uint _socket;               // a Windows socket object
        private void* _socketEvent;         // a Windows event object

        // Initialize or reset the socket messaging.
        //
        public static void Initialize()
        {
            // The exit event is created only once and shared by every socket; later calls keep the
            // existing handle and reset it, so that waits block again after Cleanup.
            if (NativeMethods._exitEvent == null) {
                NativeMethods._exitEvent = NativeMethods.WSACreateEvent();
            } else {
                NativeMethods.WSAResetEvent(NativeMethods._exitEvent);
            }
        }

        // Signal the exit event so that waiting for socket messages stops.
        //
        public static void Cleanup()
        {
            if (NativeMethods._exitEvent != null) {
                // Winsock events are manual-reset, so once set, every wait that includes this
                // event returns until it is reset. Nothing happens if Initialize was never called.
                NativeMethods.WSASetEvent(NativeMethods._exitEvent);
            }
        }

        // Constructor for an EventSocket.
        //
        public EventSocket()
        {
            // Zero and null mark "no handle"; Close, Release and Dispose test for these values.
            _socket = 0;                // initialize private variables
            _socketEvent = null;
        }

        // Close Windows socket and event objects.
        //
        public void Close()
        {
            // Clearing each field after closing makes repeated calls harmless and stops a later
            // Close or Dispose from closing the same handle twice.
            if (_socket != 0) {
                NativeMethods.closesocket(_socket);
                _socket = 0;
            }

            if (_socketEvent != null) {
                NativeMethods.CloseHandle(_socketEvent);
                _socketEvent = null;
            }
        }

        // Turn logging on or off.
        //
        public unsafe void EnableTrace(bool flag)
        {
        }

        // Close the socket and event objects.
        //
        private void Release()
        {
            if (_socket != 0) {
                NativeMethods.closesocket(_socket);
                _socket = 0;
            }

            if (_socketEvent != null) {
                NativeMethods.CloseHandle(_socketEvent);
                _socketEvent = null;
            }
        }

        // Dispose method.
        //
        protected void Dispose(bool disposing)
        {
            // Handles are closed only on explicit disposal.
            if (disposing) {
                if (_socket != 0) {
                    NativeMethods.closesocket(_socket);
                    _socket = 0;
                }

                if (_socketEvent != null) {
                    NativeMethods.CloseHandle(_socketEvent);
                    _socketEvent = null;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        // Attribute members.
        public static int ERR_INTERRUPTED = 10004;      // error 10004 = interrupted system call, EINTR
        public static int ERR_REMOTECLOSED = 10054;     // error 10054 = connection reset by the peer, ECONNRESET
        public static int ERR_TIMEOUT = 10060;          // error 10060 = timed out, ETIMEDOUT
    }
}
