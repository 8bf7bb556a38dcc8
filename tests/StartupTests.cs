using Xunit;

public class StartupTests
{
    [Fact]
    public void TheLockLivesWhileItHasReferences()
    {
        Assert.False(Module1.EnterLock());
        Assert.True(Module1.InitializeLock());
        Assert.True(Module1.InitializeLock());
        Assert.Equal(2, Module1.lockRefCount);
        Module1.ReleaseLockRef();
        Assert.True(Module1.EnterLock() && Module1.ExitLock());
        Module1.ReleaseLockRef();
        Assert.False(Module1.LockObjectExists());
        Assert.False(Module1.EnterLock());
    }
}
