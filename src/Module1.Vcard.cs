using System;

// vCards.
internal partial class Module1
{
    internal static unsafe MultiContactVcardImpl* agq(MultiContactVcardImpl* t) { throw new NotImplementedException(); }
    internal static unsafe NAME_VALUE_PAIR* aho(std.dv* t, char* name) { throw new NotImplementedException(); }
    internal static unsafe NAME_VALUE_PAIR* asj(std.dv* t, char* name) { throw new NotImplementedException(); }
    internal static unsafe char* asi(std.dv* t) { throw new NotImplementedException(); }
    internal static unsafe void ahu(TypeFactory* t, vCardItem* item) { throw new NotImplementedException(); }
    internal static unsafe vCardItemImpl* ase(vCardItemImpl* t, char* typeName, char* value, char* text) { throw new NotImplementedException(); }
    internal static unsafe int aco(CStringLinePicker* t, StdCString* line) { throw new NotImplementedException(); }
    internal static unsafe void aes(Decoding* t, byte** buffer, uint* size) { throw new NotImplementedException(); }
    internal static unsafe void aex(Encoding* t, byte* data, uint size) { throw new NotImplementedException(); }
}
