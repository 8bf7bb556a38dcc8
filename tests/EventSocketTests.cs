/*
 * Checks the exit event's life cycle. EventSocket.Initialize creates it once and reuses it,
 * Cleanup signals it, and a later Initialize resets it. A zero-timeout wait returns 258,
 * WAIT_TIMEOUT, while the event is unsignaled and 0 once it is signaled.
 */
using Elvidor.Sockets;
using Xunit;

public unsafe class EventSocketTests
{
    [Fact]
    public void InitializeCreatesTheExitEventOnceAndCleanupSetsItUntilTheNextInitialize()
    {
        EventSocket.Initialize();
        void* exitEvent = NativeMethods._exitEvent;
        Assert.True(exitEvent != null);
        EventSocket.Initialize();
        Assert.True(exitEvent == NativeMethods._exitEvent);
        Assert.Equal(258u, Module1.WSAWaitForMultipleEvents(1, &exitEvent, 0, 0, 0));
        EventSocket.Cleanup();
        Assert.Equal(0u, Module1.WSAWaitForMultipleEvents(1, &exitEvent, 0, 0, 0));
        EventSocket.Initialize();
        Assert.Equal(258u, Module1.WSAWaitForMultipleEvents(1, &exitEvent, 0, 0, 0));
    }
}
