/*
 * Reimplements, over raw 32-bit layouts, the MSVC wide and narrow string, vector and ATL string
 * members that the CSV and vCard code uses. A wstring keeps up to 7 characters inline in its first
 * 16 bytes, or a heap pointer there once its capacity reaches 8, with its size at 16 and its
 * capacity at 20. A vector is three pointers: first, last and end of storage. Assign, append and
 * replace send a source inside the string itself through a substring or a copy, so growing cannot
 * free it first. The Reserve methods share VectorGrowTo and VectorAttach.
 */
using System;
using System.Runtime.InteropServices;

// std::wstring, std::string, std::vector and ATL string members, as MSVC's library does them.
internal partial class Module1
{
    internal static unsafe char* WStringData(std.wstring* t)
    {
        return ((*(uint*)((nint)((void*)t) + 20)) >= 8) ? ((char**)t)[0] : ((char*)t);
    }

    /// <summary>
    /// Makes room for _Newsize characters and answers whether that is more than zero; callers then
    /// copy the characters and set the size themselves.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool WStringGrow(std.wstring* t, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
    {
        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        uint capacity = (uint)(*(int*)((nint)((void*)t) + 20));
        if (_Newsize > 2147483646u)
        {
            throw new OutOfMemoryException("string too long");
        }

        if (capacity < _Newsize)
        {
            // Growth example: capacity 7 grown to 10 gives 10 | 7 = 15; capacity 100 grown to 101
            // gives 103, raised to 150 since 100/2 > 103/3.
            uint newCapacity = _Newsize | 7u;
            if (capacity / 2 > newCapacity / 3)
            {
                newCapacity = capacity + capacity / 2;
            }

            // One extra character for the terminator, two bytes each. The characters are copied to
            // the new buffer before ResetWString, then the pointer, capacity and size are written
            // afresh.
            char* buffer = (char*)NewBuffer((newCapacity + 1) * 2);
            CharTraitsMove(buffer, WStringData(t), size);
            ResetWString(t);
            *(char**)t = buffer;
            *(int*)((nint)((void*)t) + 20) = (int)newCapacity;
            SetWStringSize(t, size);
        }
        else if (_Trim && _Newsize < 8)
        {
            uint kept = (_Newsize < size) ? _Newsize : size;
            if (capacity >= 8)
            {
                char* heap = ((char**)t)[0];
                CharTraitsMove((char*)t, heap, kept);
                delete(heap);
            }

            *(int*)((nint)((void*)t) + 20) = 7;
            SetWStringSize(t, kept);
        }
        else if (_Newsize == 0)
        {
            SetWStringSize(t, 0u);
        }

        return _Newsize > 0;
    }

    /// <summary>
    /// Assigns _Count characters of _Right from _Roff, clipped to what remains: size 10, offset 4
    /// and uint.MaxValue copy 6. An offset past the end throws.
    /// </summary>
    internal static unsafe std.wstring* AssignWString(std.wstring* t, std.wstring* _Right, uint _Roff, uint _Count)
    {
        uint size = (uint)(*(int*)((nint)((void*)_Right) + 16));
        if (_Roff > size)
        {
            throw new ArgumentOutOfRangeException(nameof(_Roff));
        }

        uint count = (_Count < size - _Roff) ? _Count : (size - _Roff);
        // Self-assignment only shifts characters down within the buffer; the count never exceeds
        // the size, so no growth is needed.
        if (t == _Right)
        {
            CharTraitsMove(WStringData(t), WStringData(t) + _Roff, count);
            SetWStringSize(t, count);
        }
        else if (WStringGrow(t, count, false))
        {
            CharTraitsMove(WStringData(t), WStringData(_Right) + _Roff, count);
            SetWStringSize(t, count);
        }

        return t;
    }

    internal static unsafe std.wstring* AssignWString(std.wstring* t, char* _Ptr, uint _Count)
    {
        // A pointer into the string's own characters goes through the substring form, because
        // growing could free them before the copy.
        if (WStringInside(t, _Ptr))
        {
            return AssignWString(t, t, (uint)(_Ptr - WStringData(t)), _Count);
        }

        if (WStringGrow(t, _Count, false))
        {
            CharTraitsMove(WStringData(t), _Ptr, _Count);
            SetWStringSize(t, _Count);
        }

        return t;
    }

    internal static unsafe std.wstring* AppendWString(std.wstring* t, std.wstring* _Right, uint _Roff, uint _Count)
    {
        uint size = (uint)(*(int*)((nint)((void*)_Right) + 16));
        if (_Roff > size)
        {
            throw new ArgumentOutOfRangeException(nameof(_Roff));
        }

        uint count = (_Count < size - _Roff) ? _Count : (size - _Roff);
        uint oldSize = (uint)(*(int*)((nint)((void*)t) + 16));
        // WStringData(_Right) is read after the grow, so appending a string to itself reads from
        // the possibly moved buffer.
        if (count > 0 && WStringGrow(t, oldSize + count, false))
        {
            CharTraitsMove(WStringData(t) + oldSize, WStringData(_Right) + _Roff, count);
            SetWStringSize(t, oldSize + count);
        }

        return t;
    }

    internal static unsafe std.wstring* AppendWString(std.wstring* t, char* _Ptr, uint _Count)
    {
        if (WStringInside(t, _Ptr))
        {
            return AppendWString(t, t, (uint)(_Ptr - WStringData(t)), _Count);
        }

        uint oldSize = (uint)(*(int*)((nint)((void*)t) + 16));
        if (_Count > 0 && WStringGrow(t, oldSize + _Count, false))
        {
            CharTraitsMove(WStringData(t) + oldSize, _Ptr, _Count);
            SetWStringSize(t, oldSize + _Count);
        }

        return t;
    }

    /// <summary>
    /// Compares the shorter of the two spans, then orders by length: "abc" against "abcd" compares
    /// 3 equal characters, then answers -1.
    /// </summary>
    internal static unsafe int WStringCompare(std.wstring* t, uint _Off, uint _N0, char* _Ptr, uint _Count)
    {
        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        if (_Off > size)
        {
            throw new ArgumentOutOfRangeException(nameof(_Off));
        }

        if (size - _Off < _N0)
        {
            _N0 = size - _Off;
        }

        int result = CharTraitsCompare(WStringData(t) + _Off, _Ptr, (_N0 < _Count) ? _N0 : _Count);
        if (result != 0)
        {
            return result;
        }

        return (_N0 < _Count) ? (-1) : ((_N0 == _Count) ? 0 : 1);
    }

    internal static unsafe std.wstring* WStringReplace(std.wstring* t, uint _Off, uint _N0, char* _Ptr, uint _Count)
    {
        // A replacement taken from the string itself is first copied out, since the shifts below
        // could overwrite or free it.
        if (WStringInside(t, _Ptr))
        {
            std.wstring copy;
            ConstructWString(&copy, t, (uint)(_Ptr - WStringData(t)), _Count);
            WStringReplace(t, _Off, _N0, WStringData(&copy), (uint)(*(int*)((nint)((void*)&copy) + 16)));
            ResetWString(&copy);
            return t;
        }

        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        if (_Off > size)
        {
            throw new ArgumentOutOfRangeException(nameof(_Off));
        }

        if (size - _Off < _N0)
        {
            _N0 = size - _Off;
        }

        // tail is what follows the replaced span. Example: size 10, _Off 2 and _N0 3 give a tail
        // of 5; _Count 1 then makes size 8, and _Count 5 makes size 12.
        uint tail = size - _N0 - _Off;
        uint newSize = size + _Count - _N0;
        // Shrinking moves the tail left before the grow call, which then needs no new buffer.
        // Growing moves it right only after the buffer is large enough.
        if (_Count < _N0)
        {
            CharTraitsMove(WStringData(t) + _Off + _Count, WStringData(t) + _Off + _N0, tail);
        }

        if ((_Count > 0 || _N0 > 0) && WStringGrow(t, newSize, false))
        {
            if (_N0 < _Count)
            {
                CharTraitsMove(WStringData(t) + _Off + _Count, WStringData(t) + _Off + _N0, tail);
            }

            CharTraitsMove(WStringData(t) + _Off, _Ptr, _Count);
            SetWStringSize(t, newSize);
        }

        return t;
    }

    internal static unsafe std.@string* StringAssign(std.@string* t, sbyte* _Ptr, uint _Count)
    {
        uint capacity = (uint)(*(int*)((nint)((void*)t) + 20));
        // Narrow strings keep up to 15 characters inline, so the heap test is capacity 16.
        sbyte* data = (capacity >= 16) ? ((sbyte**)t)[0] : ((sbyte*)t);
        if (StringInside(t, _Ptr))
        {
            // A source inside the string is copied in place with no new buffer, clipped to the
            // characters from _Ptr to the end.
            uint left = (uint)(*(int*)((nint)((void*)t) + 16)) - (uint)(_Ptr - data);
            _Count = (_Count < left) ? _Count : left;
        }
        else if (capacity < _Count)
        {
            uint newCapacity = _Count | 15u;
            if (capacity / 2 > newCapacity / 3)
            {
                newCapacity = capacity + capacity / 2;
            }

            // The old storage is tidied before the new buffer is made; the source lies outside the
            // string, so it is unaffected.
            StringTidy(t);
            data = (sbyte*)NewBuffer(newCapacity + 1);
            *(sbyte**)t = data;
            *(int*)((nint)((void*)t) + 20) = (int)newCapacity;
        }

        memmove(data, _Ptr, _Count);
        // A terminator follows the characters, and buffers are made one byte beyond the capacity
        // for it.
        data[_Count] = 0;
        *(int*)((nint)((void*)t) + 16) = (int)_Count;
        return t;
    }

    internal static unsafe int CStringFind(StdCString* t, char ch, int iStart)
    {
        // A one-character search from iStart. The unsigned result is cast to int, so a
        // uint.MaxValue answer reads as -1.
        return (int)WStringFind((std.wstring*)t, &ch, (uint)iStart, 1u);
    }

    internal static unsafe StdCString* CStringTrimLeft(StdCString* t)
    {
        char* data = WStringData((std.wstring*)t);
        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        uint count = 0;
        // Counts the leading characters char.IsWhiteSpace accepts: "  ab" gives 2 and keeps "ab".
        while (count < size && char.IsWhiteSpace(data[count]))
        {
            count++;
        }

        AssignWString((std.wstring*)t, (std.wstring*)t, count, uint.MaxValue);
        return t;
    }

    internal static unsafe StdCString* CStringTrimRight(StdCString* t)
    {
        char* data = WStringData((std.wstring*)t);
        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        while (size > 0 && char.IsWhiteSpace(data[size - 1]))
        {
            size--;
        }

        // Only the size shrinks; the buffer and capacity stay.
        SetWStringSize((std.wstring*)t, size);
        return t;
    }

    internal static unsafe TCsvGridW* GridConstruct(TCsvGridW* dest, TCsvGridW* src)
    {
        // The grid is two wstrings, the second 28 bytes in; a whole grid is 56 bytes, the element
        // size GridVectorReserve uses.
        ConstructWString((std.wstring*)dest, (std.wstring*)src);
        ConstructWString((std.wstring*)((nint)((void*)dest) + 28), (std.wstring*)((nint)((void*)src) + 28));
        return dest;
    }

    internal static unsafe void GridDestroy(TCsvGridW* t)
    {
        ResetWString((std.wstring*)t);
        ResetWString((std.wstring*)((nint)((void*)t) + 28));
    }

    // The capacity a vector's _Reserve grows to so that _Count more elements fit: half as much again,
    // at least enough; 0 when they fit already.
    internal static unsafe uint VectorGrowTo(void* t, uint _Count, int size)
    {
        // Example: 4 elements and capacity 4, with 1 more wanted, need 5, so capacity grows to 4 +
        // 2 = 6. From capacity 0 the wanted count itself is used.
        uint count = (uint)((*(int*)((nint)t + 4) - *(int*)t) / size) + _Count;
        uint capacity = (uint)((*(int*)((nint)t + 8) - *(int*)t) / size);
        if (count <= capacity)
        {
            return 0;
        }

        capacity += capacity / 2;
        return (capacity < count) ? count : capacity;
    }

    /// <summary>
    /// Points the vector at its new storage: first at buffer, last after the moved elements, and
    /// end of storage bytes further on.
    /// </summary>
    internal static unsafe void VectorAttach(void* t, void* buffer, void* last, uint bytes)
    {
        *(int*)t = (int)buffer;
        *(int*)((nint)t + 4) = (int)last;
        *(int*)((nint)t + 8) = (int)buffer + (int)bytes;
    }

    internal static unsafe void GridVectorReserve(std.GridVector* t, uint _Count)
    {
        uint capacity = VectorGrowTo(t, _Count, 56);
        if (capacity != 0)
        {
            TCsvGridW* buffer = (TCsvGridW*)NewBuffer(capacity * 56);
            // Elements are moved into the new buffer before the old storage is tidied, so nothing
            // is read after it is freed.
            TCsvGridW* last = GridVectorUmove(t, (TCsvGridW*)(*(int*)t), (TCsvGridW*)(*(int*)((nint)((void*)t) + 4)), buffer);
            GridVectorTidy(t);
            VectorAttach(t, buffer, last, capacity * 56);
        }
    }

    internal static unsafe void CardVectorReserve(std.CardVector* t, uint _Count)
    {
        uint capacity = VectorGrowTo(t, _Count, 4);
        if (capacity != 0)
        {
            vCardImpl** buffer = (vCardImpl**)NewBuffer(capacity * 4);
            vCardImpl** last = CardVectorUmove(t, (vCardImpl**)(*(int*)t), (vCardImpl**)(*(int*)((nint)((void*)t) + 4)), buffer);
            CardVectorTidy(t);
            VectorAttach(t, buffer, last, capacity * 4);
        }
    }

    internal static unsafe void PairVectorReserve(std.PairVector* t, uint _Count)
    {
        uint capacity = VectorGrowTo(t, _Count, 4);
        if (capacity != 0)
        {
            NAME_VALUE_PAIR** buffer = (NAME_VALUE_PAIR**)NewBuffer(capacity * 4);
            NAME_VALUE_PAIR** first = (NAME_VALUE_PAIR**)(*(int*)t);
            NAME_VALUE_PAIR** last = PairVectorUmove(t, first, (NAME_VALUE_PAIR**)(*(int*)((nint)((void*)t) + 4)), buffer);
            // The elements are plain pointers, so the old block is only handed back to the
            // allocator 12 bytes into the vector.
            PairAllocatorDeallocate((std.PairAllocator*)((nint)((void*)t) + 12), first, 0u);
            VectorAttach(t, buffer, last, capacity * 4);
        }
    }

    internal static unsafe void ItemVectorReserve(std.ItemVector* t, uint _Count)
    {
        uint capacity = VectorGrowTo(t, _Count, 4);
        if (capacity != 0)
        {
            vCardItemImpl** buffer = (vCardItemImpl**)NewBuffer(capacity * 4);
            vCardItemImpl** last = ItemVectorUmove(t, (vCardItemImpl**)(*(int*)t), (vCardItemImpl**)(*(int*)((nint)((void*)t) + 4)), buffer);
            ItemVectorTidy(t);
            VectorAttach(t, buffer, last, capacity * 4);
        }
    }

    internal static unsafe void AddressVectorReserve(std.AddressVector* t, uint _Count)
    {
        uint capacity = VectorGrowTo(t, _Count, 4);
        if (capacity != 0)
        {
            vCardAddressImpl** buffer = (vCardAddressImpl**)NewBuffer(capacity * 4);
            vCardAddressImpl** last = AddressVectorUmove(t, (vCardAddressImpl**)(*(int*)t), (vCardAddressImpl**)(*(int*)((nint)((void*)t) + 4)), buffer);
            AddressVectorTidy(t);
            VectorAttach(t, buffer, last, capacity * 4);
        }
    }

    internal static unsafe void CStringVectorReserve(std.CStringVector* t, uint _Count)
    {
        uint capacity = VectorGrowTo(t, _Count, 32);
        if (capacity != 0)
        {
            StdCString* buffer = (StdCString*)NewBuffer(capacity * 32);
            StdCString* last = CStringVectorUmove(t, (StdCString*)(*(int*)t), (StdCString*)(*(int*)((nint)((void*)t) + 4)), buffer);
            CStringVectorTidy(t);
            VectorAttach(t, buffer, last, capacity * 32);
        }
    }

    /// <summary>
    /// Copy-constructs each element of [_First, _Last) into raw storage at _Dest and answers the
    /// end of what was built; the last two parameters only select this overload.
    /// </summary>
    internal static unsafe TCsvGridW* GridUninitializedMove(TCsvGridW* _First, TCsvGridW* _Last, TCsvGridW* _Dest, std.GridAllocator* _Al, int __unnamed004, std._Nonscalar_ptr_iterator_tag __unnamed005)
    {
        for (; _First != _Last; _First++, _Dest++)
        {
            GridAllocatorConstruct(_Al, _Dest, _First);
        }

        return _Dest;
    }

    internal static unsafe std.wstring* WStringUninitializedMove(std.wstring* _First, std.wstring* _Last, std.wstring* _Dest, std.WStringAllocator* _Al, int __unnamed004, std._Nonscalar_ptr_iterator_tag __unnamed005)
    {
        for (; _First != _Last; _First++, _Dest++)
        {
            WStringAllocatorConstruct(_Al, _Dest, _First);
        }

        return _Dest;
    }

    internal static unsafe StdCString* CStringUninitializedMove(StdCString* _First, StdCString* _Last, StdCString* _Dest, std.CStringAllocator* _Al, int __unnamed004, std._Nonscalar_ptr_iterator_tag __unnamed005)
    {
        for (; _First != _Last; _First++, _Dest++)
        {
            CStringAllocatorConstruct(_Al, _Dest, _First);
        }

        return _Dest;
    }

    internal static unsafe void CStringAllocatorConstruct(std.CStringAllocator* _Alval, StdCString* _Pdest, StdCString* _Src)
    {
        // A null destination skips construction.
        if (_Pdest != null)
        {
            CStringConstruct(_Pdest, _Src);
        }
    }

    /// <summary>
    /// The target is first made an empty inline string, with capacity 7 and size 0, so
    /// CStringAssign starts from a valid string.
    /// </summary>
    internal static unsafe StdCString* CStringConstruct(StdCString* t, StdCString* x)
    {
        *(int*)((nint)((void*)t) + 20) = 7;
        *(int*)((nint)((void*)t) + 16) = 0;
        *(short*)t = 0;
        return CStringAssign(t, x);
    }

    internal static unsafe void CStringDestroyRange(StdCString* _First, StdCString* _Last, std.CStringAllocator* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
        for (; _First != _Last; _First++)
        {
            ResetWString((std.wstring*)_First);
        }
    }

    // CSimpleStringT::Fork: the string's characters, shared with others, get a data block of its own.
    internal static unsafe void AtlStringFork(ATL.CSimpleStringT* t, int nLength)
    {
        // ATL keeps a 16-byte header before the characters: a first word copied as it is, the
        // length at 4, the allocated length at 8 and the reference count at 12.
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)t - 16);
        int oldLength = *(int*)((nint)((void*)data) + 4);
        ATL.CStringData* newData = (ATL.CStringData*)malloc((uint)(16 + (nLength + 1) * 2));
        if (newData == null)
        {
            ThrowOutOfMemory();
        }

        *(int*)newData = *(int*)data;
        // Copies the shorter of the old length and nLength, plus the terminator: length 5 forked
        // to 10 copies 6 characters.
        CharTraitsMove((char*)((nint)((void*)newData) + 16), (char*)(*(int*)t), (uint)(((oldLength < nLength) ? oldLength : nLength) + 1));
        *(int*)((nint)((void*)newData) + 4) = oldLength;
        *(int*)((nint)((void*)newData) + 8) = nLength;
        *(int*)((nint)((void*)newData) + 12) = 1;
        // The old block is freed only when this string held its last reference.
        if (InterlockedDecrement((int*)((nint)((void*)data) + 12)) <= 0)
        {
            free(data);
        }

        *(int*)t = (int)newData + 16;
    }

    // CSimpleStringT::Reallocate: the string's own data block grows to hold nLength characters.
    internal static unsafe void AtlStringReallocate(ATL.CSimpleStringT* t, int nLength)
    {
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)t - 16);
        if (*(int*)((nint)((void*)data) + 8) >= nLength || nLength <= 0)
        {
            ThrowOutOfMemory();
            return;
        }

        // Example: nLength 10 asks for 16 + 11 * 2 = 38 bytes.
        ATL.CStringData* newData = (ATL.CStringData*)_recalloc(data, (uint)(16 + (nLength + 1) * 2), 1u);
        if (newData == null)
        {
            ThrowOutOfMemory();
        }

        *(int*)((nint)((void*)newData) + 8) = nLength;
        *(int*)t = (int)newData + 16;
    }

    internal static void AtlThrow(int hr)
    {
        // Turns an HRESULT into the matching .NET exception and throws it.
        throw Marshal.GetExceptionForHR(hr);
    }
}
