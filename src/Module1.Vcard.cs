/*
 * Reads vCards from a text file into card objects and encodes or decodes the value formats they
 * use. MultiContactLoadFile picks lines from the file's text, unfolds continuations, splits each
 * line into name, parameters and value, and joins and decodes quoted-printable values; between
 * BEGIN and END it hands them to the factory for the card being read. TypeFactoryAddItem files
 * each item in the card's item list, in its named slot or in its address list. Parameters live in
 * PairVectors of heap NAME_VALUE_PAIRs that PairVectorParse rebuilds from text each time, and
 * ItemSplitValue cuts structured values into fields.
 */
using System;

// vCards.
//
// Layouts this file fixes (32-bit offsets):
// - vCardImpl (1876): +0 vtable; slots CardItem1 FN (+4), CardDisplayName N (+152), CardItem2 NICKNAME
//   (+528), CardItem3 BDAY (+676), CardItem4 TITLE (+824), CardOrganization ORG (+972), CardItem5 ROLE
//   (+1208), CardPhoto PHOTO (+1356), CardItem6 NOTE (+1548), CardItem7 URL (+1696); +1844 the
//   addresses (vector<vCardAddressImpl*>, one for each ADR); +1860 every item of the card in the file's
//   order, phones (TEL) and e-mails (EMAIL) among them (vector<vCardItemImpl*>, CardListCount).
// - vCardItemImpl (148): +4 type name, +32 value (decoded), +60 empty, +88 detail: the parameters as
//   written, +116 empty, +144 the parameters (std.PairVector*). The parts of N (family, given, additional,
//   prefix, suffix), ADR (post office box, extended, street, locality, region, postal code, country)
//   and ORG (name, unit) are the value's ';'-separated fields from +180; a photo has +180 its type (the
//   TYPE parameter's value), +184 its data, +188 the data's size.
// - NAME_VALUE_PAIR (1024): +0 name, +512 value (wchar[256] each). A parameter without '=' (vCard
//   2.1's TEL;HOME;VOICE) is a TYPE; values of one name are joined with ',' (TYPE=HOME,VOICE).
// - TypeFactory (88): +0 the card being read, +28 the parameters as written, +84 those parameters.
// - Decoding (56): +0 input (string, quoted-printable), +28 output (string, the decoded bytes).
internal partial class Module1
{
    internal static unsafe MultiContactVcardImpl* MultiContactConstruct(MultiContactVcardImpl* t)
    {
        *t = default;
        return t;
    }

    internal static unsafe NAME_VALUE_PAIR* PairVectorFind(std.PairVector* t, char* name)
    {
        // Walks the pair pointers from the vector's begin (+0) to its end (+4), comparing names
        // case-insensitively; the first match wins, and null means none.
        for (int* slot = (int*)(*(int*)t); slot != (int*)(*(int*)((nint)((void*)t) + 4)); slot++)
        {
            if (_wcsicmp((char*)(*slot), name) == 0)
            {
                return (NAME_VALUE_PAIR*)(*slot);
            }
        }

        return null;
    }

    // The parameters as NAME=VALUE;NAME=VALUE, in memory of _wcsdup's that the caller frees.
    internal static unsafe char* PairVectorJoin(std.PairVector* t)
    {
        std.wstring text = default;
        *(int*)((nint)((void*)&text) + 20) = 7;
        char semicolon = ';', equals = '=';
        for (int* slot = (int*)(*(int*)t); slot != (int*)(*(int*)((nint)((void*)t) + 4)); slot++)
        {
            // A separator goes before every pair but the first, judged by the text's length at
            // +16: TYPE=HOME,VOICE and CHARSET=UTF-8 give TYPE=HOME,VOICE;CHARSET=UTF-8, and no
            // pairs give an empty string.
            if (*(int*)((nint)((void*)&text) + 16) != 0)
            {
                AppendWString(&text, &semicolon, 1u);
            }

            AppendChars(&text, (char*)(*slot));
            AppendWString(&text, &equals, 1u);
            AppendChars(&text, (char*)(*slot + 512));
        }

        char* result = _wcsdup(WStringData(&text));
        ResetWString(&text);
        return result;
    }

    // Hands the item the factory made to the card being read: to its list of items, to its slot when it
    // has one (a copy), and as a new address when it is an ADR.
    internal static unsafe void TypeFactoryAddItem(TypeFactory* t, vCardItem* item)
    {
        vCardImpl* card = (vCardImpl*)(*(int*)t);
        // Every item goes into the item list first, whatever its name, so the list keeps the
        // file's order.
        ItemVectorPushBack((std.ItemVector*)((nint)((void*)card) + 1860), (vCardItemImpl**)&item);
        char* name = WStringData((std.wstring*)((nint)((void*)item) + 4));
        // Names are compared upper-cased, so adr or Adr counts as an address too.
        string key = new string(name).ToUpperInvariant();
        if (key == "ADR")
        {
            // An address is a separate 376-byte copy of the item's type name, value and detail,
            // not the item itself.
            vCardAddressImpl* address = (vCardAddressImpl*)@new(376u);
            *address = default;
            ItemConstruct((vCardItemImpl*)address, name, WStringData((std.wstring*)((nint)((void*)item) + 32)), WStringData((std.wstring*)((nint)((void*)item) + 88)));
            // Empties the seven part strings at +180 to +348 (capacity 7 at +20 of each) before
            // ItemSplitValue fills them.
            for (int offset = 200; offset < 376; offset += 28)
            {
                *(int*)((nint)((void*)address) + offset) = 7;
            }

            ItemSplitValue((vCardItemImpl*)address, 7);
            AddressVectorPushBack((std.AddressVector*)((nint)((void*)card) + 1844), &address);
            return;
        }

        // Offsets of the card's slots; any other name, TEL and EMAIL among them, stays only in the
        // item list.
        int slot = key switch
        {
            "FN" => 4, "N" => 152, "NICKNAME" => 528, "BDAY" => 676, "TITLE" => 824, "ORG" => 972,
            "ROLE" => 1208, "PHOTO" => 1356, "NOTE" => 1548, "URL" => 1696, _ => 0
        };
        if (slot == 0)
        {
            return;
        }

        vCardItemImpl* target = (vCardItemImpl*)((nint)((void*)card) + slot);
        // Copies the item's five strings at +4, +32, +60, +88 and +116 into the slot, replacing
        // what an earlier item of the same name left there.
        for (int offset = 4; offset < 144; offset += 28)
        {
            AssignWString((std.wstring*)((nint)((void*)target) + offset), (std.wstring*)((nint)((void*)item) + offset), 0u, uint.MaxValue);
        }

        // The slot keeps its own parameter vector, rebuilt from the copied detail instead of
        // shared with the item.
        PairVectorParse((std.PairVector*)(*(int*)((nint)((void*)target) + 144)), WStringData((std.wstring*)((nint)((void*)target) + 88)));
        if (slot == 152 || slot == 972)
        {
            // N gets five parts and ORG two, the last taking the rest: N as Doe;John;;Dr. gives
            // Doe, John, empty, Dr. and empty.
            ItemSplitValue(target, (slot == 152) ? 5 : 2);
        }
        else if (slot == 1356)
        {
            fixed (char* encodingName = "ENCODING", typeName = "TYPE")
            {
                // The photo's value is base64-decoded only when ENCODING starts with b or B; +184
                // then holds the new buffer and +188 its size, and +180 points at the TYPE value
                // inside the slot's own parameters, or is null.
                char* encoding = ItemGetParam(target, encodingName);
                // ENCODING=b (vCard 3.0) or BASE64 (2.1).
                if (encoding != null && (*encoding | 32) == 'b')
                {
                    *(int*)((nint)((void*)target) + 184) =
                        (int)DecodeBase64((std.wstring*)((nint)((void*)target) + 32), (uint*)((nint)((void*)target) + 188));
                }

                *(int*)((nint)((void*)target) + 180) = (int)ItemGetParam(target, typeName);
            }
        }
    }

    internal static unsafe vCardItemImpl* ItemConstruct(vCardItemImpl* t, char* typeName, char* value, char* text)
    {
        // Builds the item's strings in place: type name at +4, value at +32, detail at +88, and
        // +60 and +116 as empty (size 0, capacity 7, first character 0).
        ConstructWString((std.wstring*)((nint)((void*)t) + 4), typeName);
        ConstructWString((std.wstring*)((nint)((void*)t) + 32), value);
        *(int*)((nint)((void*)t) + 80) = 7;
        *(int*)((nint)((void*)t) + 76) = 0;
        *(short*)((nint)((void*)t) + 60) = 0;
        ConstructWString((std.wstring*)((nint)((void*)t) + 88), text);
        *(int*)((nint)((void*)t) + 136) = 7;
        *(int*)((nint)((void*)t) + 132) = 0;
        *(short*)((nint)((void*)t) + 116) = 0;
        // Each item owns a new 16-byte pair vector, parsed from the detail text and stored at
        // +144.
        std.PairVector* pairs = (std.PairVector*)@new(16u);
        *pairs = default;
        PairVectorParse(pairs, text);
        *(int*)((nint)((void*)t) + 144) = (int)pairs;
        return t;
    }

    internal static unsafe int LinePickerPickLine(CStringLinePicker* t, StdCString* line)
    {
        // The picker is a wide string with the next line's start at +36; the start of the line
        // being returned is recorded at +32.
        uint start = (uint)(*(int*)((nint)((void*)t) + 36));
        uint size = (uint)(*(int*)((nint)((void*)t) + 16));
        if (start >= size)
        {
            return 0;
        }

        char newline = '\n';
        // A line runs to the next line feed or the text's end, and the next line starts one past
        // it.
        uint end = WStringFind((std.wstring*)t, &newline, start, 1u);
        if (end == uint.MaxValue)
        {
            end = size;
        }

        *(int*)((nint)((void*)t) + 32) = (int)start;
        *(int*)((nint)((void*)t) + 36) = (int)(end + 1);
        // A carriage return before the line feed is dropped, so CR LF and LF files read alike: A,
        // CR, LF, B gives A then B, and a final line feed adds no empty line because the next
        // start then equals the size.
        if (end > start && WStringData((std.wstring*)t)[end - 1] == '\r')
        {
            end--;
        }

        AssignWString((std.wstring*)line, (std.wstring*)t, start, end - start);
        return 1;
    }

    internal static unsafe void DecodingDecode(Decoding* t, byte** buffer, uint* size)
    {
        uint length = (uint)(*(int*)((nint)((void*)t) + 16));
        // A narrow string's characters are reached through the pointer at +0 when its capacity at
        // +20 is 16 or more, and lie inline at +0 otherwise.
        byte* input = ((*(uint*)((nint)((void*)t) + 20)) >= 16) ? ((byte**)t)[0] : ((byte*)t);
        byte* output = (byte*)NewBuffer(length + 1);
        uint count = 0;
        for (uint index = 0; index < length; index++)
        {
            byte current = input[index];
            // =41 becomes the byte 41 hex (A); a = before CR LF, CR or LF is a soft line break and
            // is dropped with the break; any other = is kept as it is.
            if (current == '=')
            {
                if (isxdigit(input[index + 1]) != 0 && isxdigit(input[index + 2]) != 0)
                {
                    current = (byte)((DecodeHexadecimal((sbyte)input[index + 1]) << 4) | DecodeHexadecimal((sbyte)input[index + 2]));
                    index += 2;
                }
                else if (input[index + 1] == '\r' || input[index + 1] == '\n')
                {
                    index += (input[index + 1] == '\r' && input[index + 2] == '\n') ? 2u : 1u;
                    continue;
                }
            }

            output[count++] = current;
        }

        // The decoded bytes are kept in the string at +28, and the caller gets a pointer into that
        // string with a size one above the count, taking in its terminator.
        std.@string* decoded = (std.@string*)((nint)((void*)t) + 28);
        StringAssign(decoded, (sbyte*)output, count);
        DeleteBuffer(output);
        *buffer = ((*(uint*)((nint)((void*)decoded) + 20)) >= 16) ? ((byte**)decoded)[0] : ((byte*)decoded);
        *size = count + 1;
    }

    internal static unsafe void EncodingEncode(Encoding* t, byte* data, uint size)
    {
        // Room for four characters for each three bytes, rounded up, plus one.
        sbyte* output = (sbyte*)NewBuffer((size + 2) / 3 * 4 + 1);
        uint count = 0;
        for (uint index = 0; index < size; index += 3)
        {
            uint left = size - index;
            // Up to three bytes form a 24-bit group, zeros for missing ones; each 6-bit digit maps
            // to A-Z, a-z, 0-9, + and /, and a digit past the bytes present becomes =. Example:
            // bytes M a give 4D6100 hex, digits 19, 22 and 4, then =, so TWE=.
            uint bits = (uint)(data[index] << 16) | ((left > 1) ? (uint)(data[index + 1] << 8) : 0u) | ((left > 2) ? data[index + 2] : 0u);
            for (int digit = 0; digit < 4; digit++)
            {
                int value = (int)(bits >> (18 - digit * 6)) & 63;
                output[count++] = (sbyte)((digit > left) ? '=' : (value < 26) ? value + 65 : (value < 52) ? value + 71 :
                    (value < 62) ? value - 4 : (value == 62) ? '+' : '/');
            }
        }

        StringAssign((std.@string*)((nint)((void*)t) + 28), output, count);
        DeleteBuffer(output);
    }

    internal static unsafe byte* DecodeBase64(std.wstring* text, uint* size)
    {
        uint length = (uint)(*(int*)((nint)((void*)text) + 16));
        char* data = WStringData(text);
        // Room for three bytes for each four characters plus three; the caller takes the buffer
        // and its size.
        byte* buffer = (byte*)NewBuffer(length / 4 * 3 + 3);
        uint bits = 0, count = 0;
        int pending = 0;
        for (uint index = 0; index < length; index++)
        {
            char c = data[index];
            // Characters outside the base64 alphabet, = and line breaks among them, are skipped,
            // so padded or wrapped text decodes.
            int value = (c >= 'A' && c <= 'Z') ? c - 65 : (c >= 'a' && c <= 'z') ? c - 71 : (c >= '0' && c <= '9') ? c + 4 :
                (c == '+') ? 62 : (c == '/') ? 63 : (-1);
            if (value < 0)
            {
                continue;
            }

            // Bits build up six at a time, and a byte is written once eight are pending, the rest
            // staying in bits: TWE= writes M at W and a at E, and the two bits left over are
            // dropped.
            bits = (bits << 6) | (uint)value;
            pending += 6;
            if (pending >= 8)
            {
                pending -= 8;
                buffer[count++] = (byte)(bits >> pending);
            }
        }

        *size = count;
        return buffer;
    }

    // Parses parameters as written (NAME=VALUE;NAME=VALUE;VALUE) into t, deleting the pairs it held.
    internal static unsafe void PairVectorParse(std.PairVector* t, char* text)
    {
        // Deletes each pair the vector holds and sets its end back to its begin, so the vector is
        // reused empty.
        for (int* slot = (int*)(*(int*)t); slot != (int*)(*(int*)((nint)((void*)t) + 4)); slot++)
        {
            delete((void*)(*slot));
        }

        *(int*)((nint)((void*)t) + 4) = *(int*)t;
        fixed (char* type = "TYPE", comma = ",")
        {
            while (*text != '\0')
            {
                char* end = text;
                while (*end != '\0' && *end != ';')
                {
                    end++;
                }

                char* equals = text;
                while (equals < end && *equals != '=')
                {
                    equals++;
                }

                NAME_VALUE_PAIR* pair = (NAME_VALUE_PAIR*)@new(1024u);
                char* name = (char*)pair;
                char* value = (char*)((nint)((void*)pair) + 512);
                *name = '\0';
                *value = '\0';
                // A part with no = becomes a TYPE pair holding the whole part; otherwise the name
                // is what comes before the first = and the value what comes after it.
                PairAppend(name, (equals == end) ? type : text, (equals == end) ? type + 4 : equals);
                PairAppend(value, (equals == end) ? text : equals + 1, end);
                // A name already present gets the new value added after a comma, and the new pair
                // is deleted; names match case-insensitively.
                NAME_VALUE_PAIR* existing = PairVectorFind(t, name);
                if (existing != null)
                {
                    char* joined = (char*)((nint)((void*)existing) + 512);
                    PairAppend(joined, comma, comma + 1);
                    PairAppend(joined, value, value + lstrlenW(value));
                    delete(pair);
                }
                else
                {
                    PairVectorPushBack(t, &pair);
                }

                // Steps over the semicolon; an empty part between two semicolons still makes a
                // TYPE pair with an empty value.
                text = (*end != '\0') ? end + 1 : end;
            }
        }
    }

    // Appends the characters from first to last to a NAME_VALUE_PAIR's field, as many as fit in it.
    internal static unsafe void PairAppend(char* field, char* first, char* last)
    {
        int length = lstrlenW(field);
        // Stops at 255 characters so the terminator fits in the field's 256; any further text is
        // dropped.
        while (first < last && length < 255)
        {
            field[length++] = *first++;
        }

        field[length] = '\0';
    }

    // The value's ';'-separated fields into the item's count parts from +180 (the last takes the rest).
    internal static unsafe void ItemSplitValue(vCardItemImpl* t, int count)
    {
        std.wstring* value = (std.wstring*)((nint)((void*)t) + 32);
        uint size = (uint)(*(int*)((nint)((void*)value) + 16));
        uint start = 0;
        char semicolon = ';';
        for (int index = 0; index < count; index++)
        {
            // Every field but the last ends at the next semicolon; with none left it ends at the
            // value's end, and once start reaches the size the remaining fields are empty.
            uint end = (index < count - 1) ? WStringFind(value, &semicolon, start, 1u) : size;
            if (end == uint.MaxValue)
            {
                end = size;
            }

            AssignWString((std.wstring*)((nint)((void*)t) + 180 + index * 28), value, start, end - start);
            start = (end < size) ? end + 1 : size;
        }
    }

    internal static unsafe vCardImpl* CardConstruct(vCardImpl* t)
    {
        *t = default;
        char empty = '\0';
        // Builds the ten slots with empty texts, each with its own pair vector.
        foreach (int slot in new[] { 4, 152, 528, 676, 824, 972, 1208, 1356, 1548, 1696 })
        {
            ItemConstruct((vCardItemImpl*)((nint)((void*)t) + slot), &empty, &empty, &empty);
        }

        // Empties N's five parts from +332 and ORG's two from +1152, capacity 7 at +20 of each.
        for (int offset = 352; offset < 472; offset += 28)
        {
            *(int*)((nint)((void*)t) + offset) = 7;
        }

        *(int*)((nint)((void*)t) + 1172) = 7;
        *(int*)((nint)((void*)t) + 1200) = 7;
        return t;
    }

    internal static unsafe vCardImpl* MultiContactGetCard(MultiContactVcardImpl* t, int index)
    {
        // Reads the card pointer at index from the vector whose data is at +4; index must be below
        // the number of cards read.
        return (vCardImpl*)(*(int*)((index * 4) + *(int*)((nint)((void*)t) + 4)));
    }

    // Reads the vCards of the file at szFilePath (in any encoding ReadTextFile reads) into t, a vCardImpl
    // for each BEGIN:VCARD to END:VCARD. Returns 0 when the file cannot be opened.
    internal static unsafe int MultiContactLoadFile(MultiContactVcardImpl* t, char* szFilePath)
    {
        CStringLinePicker picker = default;
        *(int*)((nint)((void*)&picker) + 20) = 7;
        if (ReadTextFile(szFilePath, (std.wstring*)&picker) == 0)
        {
            return 0;
        }

        StdCString line = default, next = default;
        *(int*)((nint)((void*)&line) + 20) = 7;
        *(int*)((nint)((void*)&next) + 20) = 7;
        TypeFactory factory = default;
        *(int*)((nint)((void*)&factory) + 48) = 7;
        std.PairVector* pairs = (std.PairVector*)@new(16u);
        *pairs = default;
        *(int*)((nint)((void*)&factory) + 84) = (int)pairs;
        vCardImpl* card = null;
        char semicolon = ';', dot = '.', empty = '\0';
        fixed (char* begin = "BEGIN", end = "END", encodingName = "ENCODING", quotedPrintable = "QUOTED-PRINTABLE", newline = "\r\n")
        {
            while (LinePickerPickLine(&picker, &line) != 0)
            {
                // vCard 3.0 folding: a line that starts with a space or a tab goes on the line before.
                while (LinePickerPickLine(&picker, &next) != 0)
                {
                    // An empty line, or one starting with neither a space nor a tab, is no
                    // continuation; a continuation is added without its first character, so
                    // NOTE:Hello followed by a line holding a space and world gives
                    // NOTE:Helloworld.
                    if (*(int*)((nint)((void*)&next) + 16) == 0 || (*WStringData((std.wstring*)&next) != ' ' && *WStringData((std.wstring*)&next) != '\t'))
                    {
                        LinePickerRewind(&picker);
                        break;
                    }

                    AppendWString((std.wstring*)&line, (std.wstring*)&next, 1u, uint.MaxValue);
                }

                // Lines without a colon are skipped; only the first colon splits name from value,
                // so colons in the value stay.
                int colon = CStringFind(&line, ':', 0);
                if (colon < 0)
                {
                    continue;
                }

                std.wstring name, value;
                ConstructWString(&name, (std.wstring*)&line, 0u, (uint)colon);
                ConstructWString(&value, (std.wstring*)&line, (uint)colon + 1, uint.MaxValue);
                // Parameters are cut off at the first semicolon before any group is looked for:
                // item1.TEL;TYPE=HOME gives the parameters TYPE=HOME and the name TEL.
                uint parameters = WStringFind(&name, &semicolon, 0u, 1u);
                // Clears the factory's parameter text so a line without parameters does not keep
                // the last line's.
                SetWStringSize((std.wstring*)((nint)((void*)&factory) + 28), 0u);
                if (parameters != uint.MaxValue)
                {
                    AssignWString((std.wstring*)((nint)((void*)&factory) + 28), &name, parameters + 1, uint.MaxValue);
                    SetWStringSize(&name, parameters);
                }

                uint group = WStringFind(&name, &dot, 0u, 1u);
                if (group != uint.MaxValue)
                {
                    AssignWString(&name, &name, group + 1, uint.MaxValue);
                }

                // BEGIN starts a new card and makes it the factory's target; END files the current
                // card in t's vector at +4; lines outside a card are dropped.
                if (_wcsicmp(WStringData(&name), begin) == 0)
                {
                    card = CardConstruct((vCardImpl*)@new(1876u));
                    *(int*)&factory = (int)card;
                }
                else if (_wcsicmp(WStringData(&name), end) == 0 && card != null)
                {
                    CardVectorPushBack((std.CardVector*)((nint)((void*)t) + 4), &card);
                    card = null;
                    *(int*)&factory = 0;
                }
                else if (card != null)
                {
                    // Parsed before the value is used, so this line's ENCODING and CHARSET decide
                    // how it is decoded.
                    PairVectorParse(pairs, WStringData((std.wstring*)((nint)((void*)&factory) + 28)));
                    char* encoding = TypeFactoryGetParam(&factory, encodingName);
                    if (encoding != null && _wcsicmp(encoding, quotedPrintable) == 0)
                    {
                        // A value ending in '=' goes on (a soft line break) on the lines PickFoldedLine gives.
                        while (*(int*)((nint)((void*)&value) + 16) != 0 &&
                            WStringData(&value)[*(int*)((nint)((void*)&value) + 16) - 1] == '=' && PickFoldedLine(&picker, &next) != 0)
                        {
                            // Soft-break lines are joined with CR LF, which DecodingDecode drops
                            // together with the = before it.
                            AppendChars(&value, newline);
                            OperatorPlusAssign(&value, (std.wstring*)&next);
                        }

                        DecodeQuotedPrintable(&factory, &value);
                    }

                    TypeFactoryCreateItem(&factory, WStringData(&name), WStringData(&value));
                }

                ResetWString(&name);
                ResetWString(&value);
            }
        }

        // Empties the shared pair vector, then deletes its storage and the vector; the method
        // returns 1 even when no card was read.
        PairVectorParse(pairs, &empty);
        delete((void*)(*(int*)pairs));
        delete(pairs);
        ResetWString((std.wstring*)((nint)((void*)&factory) + 28));
        ResetWString((std.wstring*)&line);
        ResetWString((std.wstring*)&next);
        ResetWString((std.wstring*)&picker);
        return 1;
    }

    // Decodes a quoted-printable value into its bytes and those into text by the factory's CHARSET
    // (UTF-8, else the ANSI code page).
    internal static unsafe void DecodeQuotedPrintable(TypeFactory* factory, std.wstring* value)
    {
        Decoding decoding = default;
        *(int*)((nint)((void*)&decoding) + 20) = 15;
        *(int*)((nint)((void*)&decoding) + 48) = 15;
        WideToAscii narrow;
        // Quoted-printable text is ASCII, so narrowing it with code page 65001 gives one byte per
        // character for the decoder's input string.
        WideToAsciiConstruct(&narrow, WStringData(value), 65001u);
        StringAssign((std.@string*)&decoding, (sbyte*)(*(int*)&narrow), (uint)lstrlenA((sbyte*)(*(int*)&narrow)));
        WideToAsciiDestroy(&narrow);
        byte* data;
        uint size;
        DecodingGetData(&decoding, &data, &size);
        CharsetUtf8 charset;
        CharsetConstruct(&charset);
        // The decoded bytes become the converter's narrow string at +4, and its wide result at +88
        // replaces the value.
        StringAssign((std.@string*)((nint)((void*)&charset) + 4), (sbyte*)data, size);
        fixed (char* charsetName = "CHARSET", utf8 = "UTF-8")
        {
            // CHARSET=UTF-8, matched case-insensitively, picks UTF-8; a missing or different
            // CHARSET uses DefaultToWide.
            char* name = TypeFactoryGetParam(factory, charsetName);
            if (name != null && _wcsicmp(name, utf8) == 0)
            {
                Utf8ToWide(&charset);
            }
            else
            {
                DefaultToWide((CharsetDefault*)&charset);
            }
        }

        AssignWString(value, (std.wstring*)((nint)((void*)&charset) + 88), 0u, uint.MaxValue);
        CharsetDestroy(&charset);
        // Frees both of the decoder's strings: input at +0, output at +28.
        StringTidy((std.@string*)&decoding);
        StringTidy((std.@string*)((nint)((void*)&decoding) + 28));
    }
}
