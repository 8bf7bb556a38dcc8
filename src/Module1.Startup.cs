using System;

// The module's start and unload.
internal partial class Module1
{
    internal static bool yn, yt, yp;
    internal static int yq;
    internal static uint yx;
    internal static unsafe delegate*<void>* yy, yz;
    internal static __enative_startup_state __native_startup_state;
    internal static uint __native_dllmain_reason = uint.MaxValue, __native_vcclrit_reason = uint.MaxValue;

    internal static bool azc() { throw new NotImplementedException(); }
    internal static bool azd() { throw new NotImplementedException(); }
    internal static void azf() { throw new NotImplementedException(); }
    internal static unsafe void azt(b.LanguageSupport* t) { throw new NotImplementedException(); }
    internal static void azw() { throw new NotImplementedException(); }
    internal static void bai(object o) { throw new NotImplementedException(); }
    internal static object baj() { throw new NotImplementedException(); }
    internal static void bak() { throw new NotImplementedException(); }
    internal static unsafe int _atexit_m(delegate*<void> f) { throw new NotImplementedException(); }
    internal static void _app_exit_callback() { throw new NotImplementedException(); }
    internal static void _exit_callback() { throw new NotImplementedException(); }
    internal static void agj() { throw new NotImplementedException(); }
}
