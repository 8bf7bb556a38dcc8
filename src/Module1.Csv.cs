using System;

// CSV lines and CSV text files.
internal partial class Module1
{
    internal static unsafe TCsvLineW* fz;

    internal static unsafe int aby(char* path, std.r* text) { throw new NotImplementedException(); }
    internal static unsafe void abf(TCsvLineW* line, char* buffer, int size, bool actual) { throw new NotImplementedException(); }
    internal static unsafe void abd(TCsvLineW* line, int index, char* text) { throw new NotImplementedException(); }
    internal static unsafe int acc(byte* buffer, int bytes) { throw new NotImplementedException(); }
    internal static unsafe int acb(byte* buffer, int offset, int bytes) { throw new NotImplementedException(); }
}
