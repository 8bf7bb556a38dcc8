/*
 * Writes two vCards to a temporary file and loads them into a multi-contact object: a 2.1 card
 * with quoted-printable UTF-8 names and a 3.0 card whose ADR line is folded. For each card it
 * prints the name, organisation, phones and addresses by reading wstrings at fixed offsets in the
 * library's structures.
 */
using System;
using System.IO;

internal static partial class Program
{
    private static unsafe void Vcard()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path,
            "BEGIN:VCARD\r\nVERSION:2.1\r\nN;CHARSET=UTF-8;ENCODING=QUOTED-PRINTABLE:=E5=B1=B1=E7=94=B0;=E8=8A=B1=E5=AD=90\r\n" +
            "FN;CHARSET=UTF-8;ENCODING=QUOTED-PRINTABLE:=E5=B1=B1=E7=94=B0=20=E8=8A=B1=E5=AD=90\r\nORG:Kita Trading;Export\r\n" +
            "TEL;WORK;VOICE:03-1234-5678\r\nTEL;CELL:090-0000-1111\r\nADR;HOME:;;1-2-3 Kita;Tokyo;;100-0001;Japan\r\nEND:VCARD\r\n" +
            "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Doe;Jane;;;\r\nFN:Jane Doe\r\nORG:Example Inc.\r\nTEL;TYPE=HOME:+1-555-0100\r\n" +
            "ADR;TYPE=WORK:;;1 Main St;Springfield;IL;62701;\r\n USA\r\nEND:VCARD\r\n");
        MultiContactVcardImpl* contacts = (MultiContactVcardImpl*)Module1.LVCARD_NewMultiContactVcard();
        fixed (char* p = path) {
            Module1.MultiContactLoadFile(contacts, p);
        }
        File.Delete(path);
        for (int i = 0; i < Module1.MultiContactCount(contacts); i++) {
            byte* card = (byte*)Module1.MultiContactGetCard(contacts, i);
            byte* org = (byte*)Module1.CardOrganization((vCardImpl*)card);
            Console.WriteLine("name: " + VcardText((byte*)Module1.CardItem1((vCardImpl*)card) + 32));
            // The organisation's unit lies 28 bytes after its name and is printed only when
            // OrgHasUnit answers non-zero.
            Console.WriteLine("  org: " + VcardText(org + 180) + (Module1.OrgHasUnit((vCardOrgImpl*)org) != 0 ? " / " + VcardText(org + 208) : ""));
            for (int j = 0; j < Module1.CardListCount((vCardImpl*)card); j++) {
                // Offset 1860 holds the first pointer of the card's item vector, whose elements
                // are 4-byte item pointers. An item's name wstring is at 4 and its value at 32.
                byte* item = (byte*)*(int*)(*(int*)(card + 1860) + 4 * j);
                fixed (char* type = "TYPE") {
                    if (VcardText(item + 4) == "TEL") {
                        Console.WriteLine("  phone (" + new string(Module1.ItemGetParam((vCardItemImpl*)item, type)) + "): " + VcardText(item + 32));
                    }
                }
            }
            for (int j = 0; j < Module1.CardItemListCount((vCardImpl*)card, (std.ItemVector*)(card + 1844)); j++) {
                // The address vector starts at offset 1844. The printed fields lie 28, 84 and 112
                // bytes after the one at 236, and the one at 292 is skipped.
                byte* address = (byte*)*(int*)(*(int*)(card + 1844) + 4 * j);
                Console.WriteLine("  address: " + VcardText(address + 236) + ", " + VcardText(address + 264) + " " +
                    VcardText(address + 320) + ", " + VcardText(address + 348));
            }
        }
    }

    /// <summary>
    /// Copies as many characters as the size at offset 16 gives, so no terminator is needed.
    /// </summary>
    private static unsafe string VcardText(byte* s) => new string(Module1.WStringData((std.wstring*)s), 0, *(int*)(s + 16));
}
