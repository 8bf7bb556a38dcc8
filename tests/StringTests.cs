/*
 * Exercises the wide, narrow and CString helpers, two vectors and the ATL buffer code on raw
 * memory, reading results back through fixed field offsets. The assembly attribute keeps test
 * classes from running side by side over Module1's shared state.
 */
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The string and vector rules, through the first commit's functions.
public unsafe class StringTests
{
    /// <summary>
    /// The int 16 bytes into a wide string is taken as its character count.
    /// </summary>
    internal static string Text(void* s) => new string(Module1.WStringData((std.wstring*)s), 0, *(int*)((byte*)s + 16));

    internal static void Make(void* s, string text)
    {
        fixed (char* p = text) {
            Module1.ConstructWString((std.wstring*)s, p);
        }
    }

    [Fact]
    public void ReplaceFindAndCompare()
    {
        StdCString s;
        Make(&s, "a,b,c");
        fixed (char* comma = ",", twice = ",,", three = "---", b = "b", abd = "a,,b,,d", ab = "a,") {
            // "a,b,c" has 2 commas, each doubled; the second call then finds 4 and turns each into
            // three dashes, putting b at index 7.
            Assert.Equal(2, Module1.CStringReplace(&s, comma, twice));
            Assert.Equal("a,,b,,c", Text(&s));
            Assert.Equal(4, Module1.CStringReplace(&s, comma, three));
            Assert.Equal("a------b------c", Text(&s));
            Assert.Equal(7, Module1.CStringFind(&s, b, 0));
            Assert.Equal(-1, Module1.CStringFind(&s, b, 8));
            // The last "---" starts at 11 in the 15-character text; a missing pattern returns
            // uint.MaxValue.
            Assert.Equal(11u, Module1.WStringReverseFind((std.wstring*)&s, three, uint.MaxValue, 3));
            Assert.Equal(uint.MaxValue, Module1.WStringReverseFind((std.wstring*)&s, twice, uint.MaxValue, 2));
            Module1.CStringReplace(&s, three, comma);
            // The six-dash runs become ",," again; "a,,b,,c" sorts below "a,,b,,d", above its
            // prefix "a," and equal to its own buffer.
            Assert.Equal(-1, Module1.CStringCompare(&s, abd));
            Assert.Equal(1, Module1.CStringCompare(&s, ab));
            Assert.Equal(0, Module1.CStringCompare(&s, Module1.WStringData((std.wstring*)&s)));
        }
        Module1.ResetWString((std.wstring*)&s);
    }

    [Fact]
    public void TrimTakesWhiteSpaceOffBothEnds()
    {
        StdCString s;
        Make(&s, " \t a b \r\n");
        Module1.CStringTrim(&s);
        Assert.Equal("a b", Text(&s));
        Make(&s, " \t ");
        Module1.CStringTrim(&s);
        Assert.Equal("", Text(&s));
    }

    [Fact]
    public void ReserveKeepsTheTextOnTheHeapAndBack()
    {
        std.wstring s;
        Make(&s, "abc");
        Module1.WStringReserve(&s, 40);
        // The int at 20 must reach the requested 40; reserving 3 afterwards brings it back to 7,
        // with "abc" kept both ways.
        Assert.True(*(int*)((byte*)&s + 20) >= 40);
        Assert.Equal("abc", Text(&s));
        Module1.WStringReserve(&s, 3);
        Assert.Equal(7, *(int*)((byte*)&s + 20));
        Assert.Equal("abc", Text(&s));
    }

    [Fact]
    public void AppendAndAssignFromInsideTheString()
    {
        std.wstring s;
        Make(&s, "0123456");
        // The source is the string's own tail "456"; 7 + 3 = 10 characters exceed that 7, so the
        // tail must still read right while the buffer moves.
        Module1.OperatorPlusAssign(&s, Module1.WStringData(&s) + 4);
        Assert.Equal("0123456456", Text(&s));
        Module1.AssignWString(&s, Module1.WStringData(&s) + 7);
        Assert.Equal("456", Text(&s));
        Module1.ResetWString(&s);

        // An int of 15 at offset 20 marks the empty narrow string as inline; from 16 up its text
        // is reached through the pointer at offset 0.
        std.@string n = default;
        *(int*)((byte*)&n + 20) = 15;
        fixed (byte* p = System.Text.Encoding.ASCII.GetBytes("a narrow text past sixteen\0")) {
            Module1.StringAssign(&n, (sbyte*)p);
        }
        Assert.Equal("a narrow text past sixteen", new string(((sbyte**)&n)[0]));
        Module1.StringAssign(&n, ((sbyte**)&n)[0] + 9);
        Assert.Equal("text past sixteen", new string(((sbyte**)&n)[0]));
        Module1.StringTidy(&n);
    }

    [Fact]
    public void GridVectorPushBackGrowsAndCopiesItsOwnElement()
    {
        TCsvLineW line = default;
        TCsvGridW column;
        for (int i = 0; i < 5; i++) {
            Make(&column, "display text " + i);
            Make((byte*)&column + 28, "\"actual " + i + "\"");
            Module1.GridVectorPushBack((std.GridVector*)&line, &column);
            Module1.GridDestroy(&column);
        }
        // The line's first int points at its first column, so this pushes a copy of column 1 into
        // the same line; column 5 must then read "actual 1".
        Module1.GridVectorPushBack((std.GridVector*)&line, (TCsvGridW*)(*(int*)&line) + 1);
        Assert.Equal(6, Module1.CsvLineColumnCount(&line));
        char* buffer = stackalloc char[32];
        // false reads the wide string at the column's start, true the one 28 bytes in.
        Assert.True(Module1.CsvLineGetColumnText(&line, 4, buffer, 32, false));
        Assert.Equal("display text 4", new string(buffer));
        Assert.True(Module1.CsvLineGetColumnText(&line, 5, buffer, 32, true));
        Assert.Equal("\"actual 1\"", new string(buffer));
        Module1.CsvLineDestroy(&line);
        Assert.Equal(0, Module1.CsvLineColumnCount(&line));
    }

    [Fact]
    public void CStringVectorPushBackOfItsOwnElement()
    {
        std.CStringVector vector = default;
        StdCString s;
        Make(&s, "the first element");
        Module1.CStringVectorPushBack(&vector, &s);
        for (int i = 0; i < 3; i++) {
            Module1.CStringVectorPushBack(&vector, Module1.CStringVectorAt(&vector, 0));
        }
        // Begin and end pointers sit at offsets 0 and 4 and elements take 32 bytes, so 128 bytes
        // make 4.
        Assert.Equal(4, (*(int*)((byte*)&vector + 4) - *(int*)&vector) / 32);
        Assert.Equal("the first element", Text(Module1.CStringVectorAt(&vector, 3)));
        Module1.CStringVectorTidy(&vector);
        Module1.ResetWString((std.wstring*)&s);
    }

    [Fact]
    public void AtlGetBufferForksSharedDataAndGrowsItsOwn()
    {
        int* data = (int*)Module1.malloc(16 + 8 * 2);
        // The string object is an int holding the character address; the 16-byte header before it
        // holds length 3, allocated size 7 and a count of 2.
        data[1] = 3;
        data[2] = 7;
        data[3] = 2;
        char* chars = (char*)(data + 4);
        chars[0] = 'a'; chars[1] = 'b'; chars[2] = 'c';
        int handle = (int)chars;
        ATL.CSimpleStringT* str = (ATL.CSimpleStringT*)&handle;
        char* forked = Module1.AtlStringGetBuffer(str, 5);
        Assert.NotEqual((nint)chars, (nint)forked);
        // Copying to a new buffer drops the shared data's count from 2 to 1.
        Assert.Equal(1, data[3]);
        Assert.Equal("abc", new string(forked));
        char* grown = Module1.AtlStringGetBuffer(str, 40);
        // The int two slots before the grown characters must reach the requested 40.
        Assert.True(((int*)grown)[-2] >= 40);
        Assert.Equal("abc", new string(grown));
        Assert.Throws<OutOfMemoryException>(() => Module1.ThrowOutOfMemory());
        Assert.Throws<ArgumentException>(() => Module1.AtlStringGetBuffer(str, -1));
    }
}
