/*
 * Checks the module's start-up state without calling anything first, then unloads its domain and
 * checks that the CSV line, both onexit pointers and the lock are gone.
 */
using System;
using Xunit;

// The module's start and unload.
public unsafe class StartupTests
{
    [Fact]
    public void TheModuleStartsOnceTouchedAndItsUnloadReleasesTheCsvLine()
    {
        // No call precedes this, so the flags must already be set when Module1 is first read.
        Assert.Equal(1, Module1.initialized);
        Assert.Equal(1, Module1.appDomainCount);
        Assert.Equal(CrtImplementationDetails.Progress.State.Completed, Module1.perProcessInitState);
        Assert.Equal(CrtImplementationDetails.Progress.State.Completed, Module1.perAppDomainInitState);
        Assert.True(Module1.__onexitbegin_m != null && Module1.__onexitbegin_app_domain != null);
        Assert.Equal(2, Module1.lockRefCount);
        fixed (char* line = "a,b") {
            Assert.Equal(1, Module1.LCSV_SetLineText(line));
        }
        Module1.DomainUnload(null, EventArgs.Empty);
        Assert.Equal(0, Module1.LCSV_GetColumnCount());
        Assert.True(Module1.__onexitbegin_m == null && Module1.__onexitbegin_app_domain == null);
        Assert.False(Module1.LockObjectExists());
        Assert.False(Module1.EnterLock());
    }
}
