/*
 * Writes vCard text to temporary files, loads it through the multi-contact loader and reads cards,
 * items, parameters and structured parts back through accessors and fixed offsets. Item names sit
 * at offset 4 and values at 32; structured parts start at 180, 28 bytes apart.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// vCards loaded from files, through the first commit's accessors.
public unsafe class VcardTests
{
    static string Text(byte* p, int offset) => StringTests.Text(p + offset);
    static byte* Card(MultiContactVcardImpl* m, int i) => (byte*)Module1.MultiContactGetCard(m, i);
    /// <summary>
    /// A vector's first int points at an array of 4-byte item pointers.
    /// </summary>
    static byte* At(byte* vector, int i) => (byte*)*(int*)(*(int*)vector + 4 * i);
    /// <summary>
    /// Writes each UTF-8 byte as =XX, the quoted-printable form the loader must decode.
    /// </summary>
    static string Qp(string s) => string.Concat(System.Text.Encoding.UTF8.GetBytes(s).Select(b => $"={b:X2}"));

    static MultiContactVcardImpl* Load(string text, int loaded = 1)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        MultiContactVcardImpl* m = (MultiContactVcardImpl*)Module1.LVCARD_NewMultiContactVcard();
        fixed (char* p = path) {
            // The count the loader returns must match loaded, which is 0 for an empty file.
            Assert.Equal(loaded, Module1.MultiContactLoadFile(m, p));
        }
        File.Delete(path);
        return m;
    }

    static string Param(byte* item, string name)
    {
        fixed (char* p = name) {
            char* value = Module1.ItemGetParam((vCardItemImpl*)item, p);
            return value == null ? null : new string(value);
        }
    }

    [Fact]
    public void LoadsVersion21And30Contacts()
    {
        byte[] photo = { 255, 216, 255, 224, 0, 16, 74, 70, 73, 70 };
        string base64 = Convert.ToBase64String(photo);
        MultiContactVcardImpl* m = Load(
            "BEGIN:VCARD\r\nVERSION:2.1\r\n" +
            "N;CHARSET=UTF-8;ENCODING=QUOTED-PRINTABLE:" + Qp("山田;太郎") + ";;;\r\n" +
            "FN;CHARSET=UTF-8;ENCODING=QUOTED-PRINTABLE:" + Qp("山田 太郎") + "\r\n" +
            "TEL;CELL;VOICE:090-1234-5678\r\nEND:VCARD\r\n" +
            "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Doe;John;;Dr.;\r\nFN:John\r\n  Doe\r\nORG:Example Inc.;Sales\r\n" +
            "ADR;TYPE=WORK:;;1 Main St;Springfield;IL;62701;USA\r\n" +
            "PHOTO;ENCODING=b;TYPE=JPEG:" + base64.Substring(0, 8) + "\r\n " + base64.Substring(8) + "\r\nEND:VCARD\r\n");
        Assert.Equal(2, Module1.MultiContactCount(m));

        byte* first = Card(m, 0);
        byte* name = (byte*)Module1.CardDisplayName((vCardImpl*)first);
        // The decoded UTF-8 splits on ';' into five parts, the last three empty.
        Assert.Equal(new[] { "山田", "太郎", "", "", "" }, Enumerable.Range(0, 5).Select(i => Text(name, 180 + 28 * i)));
        Assert.Equal(0, Module1.DispNameHasPrefix((vCardDispNameImpl*)name));
        Assert.Equal("山田 太郎", Text((byte*)Module1.CardItem1((vCardImpl*)first), 32));
        Assert.Equal(4, Module1.CardListCount((vCardImpl*)first));
        // The list at 1860 keeps property lines in file order, VERSION included, so index 3 is
        // TEL.
        byte* tel = At(first + 1860, 3);
        Assert.Equal("TEL", Text(tel, 4));
        Assert.Equal("090-1234-5678", Text(tel, 32));
        // The bare parameters CELL and VOICE are joined under TYPE with a comma.
        Assert.Equal("CELL,VOICE", Param(tel, "TYPE"));

        byte* second = Card(m, 1);
        // "John" continues on a line starting with two spaces; one is dropped, giving "John Doe".
        Assert.Equal("John Doe", Text((byte*)Module1.CardItem1((vCardImpl*)second), 32));
        name = (byte*)Module1.CardDisplayName((vCardImpl*)second);
        Assert.Equal("Doe|John||Dr.|", string.Join("|", Enumerable.Range(0, 5).Select(i => Text(name, 180 + 28 * i))));
        byte* org = (byte*)Module1.CardOrganization((vCardImpl*)second);
        Assert.Equal("Example Inc.", Text(org, 180));
        Assert.Equal("Sales", Text(org, 208));
        // Addresses have their own list at 1844; its seven parts keep the two leading empty ones.
        byte* address = At(second + 1844, 0);
        Assert.Equal("||1 Main St|Springfield|IL|62701|USA", string.Join("|", Enumerable.Range(0, 7).Select(i => Text(address, 180 + 28 * i))));
        Assert.Equal(0, Module1.AddressHasPostOfficeBox((vCardAddressImpl*)address));
        Assert.Equal(1, Module1.AddressHasCountry((vCardAddressImpl*)address));
        // The base64 is folded after 8 characters; decoded bytes must match, with the type text
        // pointer at 180, the data pointer at 184 and the byte count at 188.
        byte* picture = (byte*)Module1.CardPhoto((vCardImpl*)second);
        Assert.Equal(1, Module1.PhotoHasData((vCardPhotoImpl*)picture));
        Assert.Equal("JPEG", new string((char*)*(int*)(picture + 180)));
        Assert.Equal(photo, Enumerable.Range(0, *(int*)(picture + 188)).Select(i => ((byte*)*(int*)(picture + 184))[i]));
    }

    [Fact]
    public void SoftBreaksFoldsAndParametersInAnyCase()
    {
        // Mixes bare LF and CRLF line ends, lower-case parameters, a tab fold and the grouped name
        // item1.EMAIL.
        MultiContactVcardImpl* m = Load(
            "BEGIN:VCARD\nNOTE;encoding=quoted-printable;charset=utf-8:a=\nb=C3=\n=A9=3D\nTITLE:one\n\ttwo\n" +
            "item1.EMAIL;type=INTERNET;Type=pref:x@y\r\n .z\r\nEND:VCARD\n");
        byte* card = Card(m, 0);
        // Soft breaks vanish: "a=\nb" gives "ab", "=C3=\n=A9" joins into é across the break and
        // "=3D" gives "=".
        Assert.Equal("ab\u00e9=", Text((byte*)Module1.CardItem6((vCardImpl*)card), 32));
        // A fold starting with a tab drops the tab, joining "one" and "two".
        Assert.Equal("onetwo", Text((byte*)Module1.CardItem4((vCardImpl*)card), 32));
        byte* mail = At(card + 1860, 2);
        Assert.Equal("EMAIL", Text(mail, 4));
        Assert.Equal("x@y.z", Text(mail, 32));
        // type and Type merge into one TYPE value, and lookup ignores case.
        Assert.Equal("INTERNET,pref", Param(mail, "TYPE"));
        Assert.Equal("INTERNET,pref", Param(mail, "tYpE"));
        Assert.Null(Param(mail, "CHARSET"));
        fixed (char* type = "Type") {
            Assert.Equal(1, Module1.ItemHasParam((vCardItemImpl*)mail, type));
        }
        char* all = Module1.ItemGetParams((vCardItemImpl*)At(card + 1860, 0));
        // The NOTE line's parameters come back as written, and the test frees the result with
        // Module1.free.
        Assert.Equal("encoding=quoted-printable;charset=utf-8", new string(all));
        Module1.free(all);
    }

    [Fact]
    public void MissingPartsEmptyAndUnreadableFiles()
    {
        MultiContactVcardImpl* m = Load("BEGIN:VCARD\r\nFN:Only\r\nEND:VCARD\r\n");
        vCardImpl* card = (vCardImpl*)Card(m, 0);
        vCardDispNameImpl* name = (vCardDispNameImpl*)Module1.CardDisplayName(card);
        // A card with only FN still yields name, organization and photo objects that report
        // nothing.
        Assert.Equal(0, Module1.DispNameHasFamilyName(name) + Module1.DispNameHasGivenName(name) + Module1.DispNameHasSuffix(name));
        Assert.Equal(1, Module1.OrgIsEmpty((vCardOrgImpl*)Module1.CardOrganization(card)));
        Assert.Equal(0, Module1.PhotoHasData((vCardPhotoImpl*)Module1.CardPhoto(card)));
        Assert.Equal(0, Module1.ItemHasValue((vCardItemImpl*)Module1.CardItem2(card)));
        fixed (char* type = "TYPE") {
            Assert.Equal(0, Module1.ItemHasParam((vCardItemImpl*)Module1.CardItem1(card), type));
        }
        // No ADR line leaves the address list empty, while the property list holds just FN.
        Assert.Equal(0, Module1.CardItemListCount(card, (std.ItemVector*)((byte*)card + 1844)));
        Assert.Equal(1, Module1.CardListCount(card));
        Assert.Equal(0, Module1.MultiContactCount(Load("")));
        m = (MultiContactVcardImpl*)Module1.LVCARD_NewMultiContactVcard();
        fixed (char* p = "/nonexistent/contacts.vcf") {
            Assert.Equal(0, Module1.MultiContactLoadFile(m, p));
        }
        Assert.Equal(0, Module1.MultiContactCount(m));
    }

    [Fact]
    public void Base64EncodingPadsTheLastGroup()
    {
        // Lengths 1 to 4 cover every remainder modulo 3, so padding must match the framework's,
        // e.g. "M" as "TQ==" and "Many" as "TWFueQ==".
        foreach (string text in new[] { "M", "Ma", "Man", "Many" }) {
            // The narrow string starts 28 bytes into Encoding, so 28 + 20 = 48 is its int at 20;
            // 15 there selects the inline state that the read below tests.
            Encoding e = default;
            *(int*)((byte*)&e + 48) = 15;
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
            fixed (byte* p = bytes) {
                Module1.EncodingEncodeData(&e, p, (uint)bytes.Length);
            }
            byte* s = (byte*)&e + 28;
            Assert.Equal(Convert.ToBase64String(bytes), new string(*(uint*)(s + 20) >= 16 ? *(sbyte**)s : (sbyte*)s, 0, *(int*)(s + 16)));
        }
    }
}
