using System;
using System.Runtime.InteropServices;

// The module's start and unload.
internal partial class Module1
{
    internal static bool perProcessInitialized;     // the per-process part is started
    internal static bool nativeRuntimeStarted;      // the native runtime was started by this module
    internal static bool nativeInitialized;         // the native part is started
    internal static int appDomainCount;             // the domains this module is started in
    internal static uint __exit_list_size_m;        // the per-process exit list: its room, first and last entry
    internal static unsafe void* __onexitbegin_m, __onexitend_m;
    internal static __enative_startup_state __native_startup_state;
    internal static uint __native_dllmain_reason = uint.MaxValue, __native_vcclrit_reason = uint.MaxValue;

    // The module's start: its language support, on the stack, starts the process and the domain.
    static unsafe Module1()
    {
        CrtImplementationDetails.LanguageSupport languageSupport;
        LanguageSupportConstruct(&languageSupport);
        try
        {
            LanguageSupportInitialize(&languageSupport);
        }
        finally
        {
            LanguageSupportDestroy(&languageSupport);
        }
    }

    // Whether the module has per-process parts to start: its exit list and RegisterAtExit.
    internal static bool HasPerProcessParts()
    {
        return true;
    }

    // Whether the module has native initialisers to run: none, as the native half starts itself.
    internal static bool HasNativeInitializers()
    {
        return false;
    }

    internal static unsafe void RunDefaultDomainCallback()
    {
        DefaultDomainCallback(null);
    }

    internal static unsafe void InitializeModule(CrtImplementationDetails.LanguageSupport* t)
    {
        isDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
        if (NeedsInitialization())
        {
            GcRootAssign((gcroot*)t, "The C++ module failed to load during process initialization.\n");
            perProcessInitState = CrtImplementationDetails.Progress.State.Started;
            _initatexit_m();
            RegisterAtExit();
            perProcessInitialized = true;
            perProcessInitState = CrtImplementationDetails.Progress.State.Completed;
        }

        GcRootAssign((gcroot*)t, "The C++ module failed to load during appdomain initialization.\n");
        perAppDomainInitState = CrtImplementationDetails.Progress.State.Started;
        _initatexit_app_domain();
        perAppDomainInitState = CrtImplementationDetails.Progress.State.Completed;
        if (isDefaultDomain)
        {
            InitializeDefaultAppDomain(t);
        }

        InitializeUninitializer(t);
        initialized = 1;
    }

    internal static unsafe void RunUninitializeDefaultDomainCallback()
    {
        UninitializeDefaultDomainCallback(null);
    }

    internal static unsafe void SetLockObject(object value)
    {
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static object GetLockObject()
    {
        ValueType handle = GetLockHandle();
        return (handle != null) ? ((GCHandle)handle).Target : null;
    }

    internal static unsafe void FreeLockObject()
    {
        ValueType handle = GetLockHandle();
        if (handle != null)
        {
            ((GCHandle)handle).Free();
            lockHandle = null;
        }
    }

    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        fixed (uint* size = &__exit_list_size_m)
        {
            fixed (void** end = &__onexitend_m, begin = &__onexitbegin_m)
            {
                return _atexit_helper(func, size, end, begin);
            }
        }
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(__onexitbegin_app_domain, __onexitend_app_domain);
        __onexitbegin_app_domain = __onexitend_app_domain = null;
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(__onexitbegin_m, __onexitend_m);
        __onexitbegin_m = __onexitend_m = null;
    }

    // Runs an exit list's callbacks, last first, frees the list and lets go of the lock it held.
    internal static unsafe void RunExitList(void* onexitbegin, void* onexitend)
    {
        void* begin = DecodePointer(onexitbegin);
        void* end = DecodePointer(onexitend);
        if (begin == null)
        {
            return;
        }

        while (end > begin)
        {
            end = (void*)((nint)end - 4);
            (*(delegate*<void>*)end)();
        }

        Marshal.FreeHGlobal(new IntPtr(begin));
        ReleaseLockRef();
    }

    internal static unsafe void ReleaseAtExit()
    {
        LCSV_Release();
    }
}
