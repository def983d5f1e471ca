/*
 * Tests for the character parameter pages. Each test builds a small byte file with Put and Write,
 * opens it in a MainCode window and checks which tab is selected and what the controls show. It
 * then changes a control through the same UI helpers, saves, and compares the whole saved file
 * with the expected array, patched by hand after the save. Comparing whole files means any byte
 * the save changes by accident also fails the test. Every test closes its window in a finally
 * block, so a failed assertion does not leave a form open for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// The character parameter pages 017 to 027: a file written here is opened through GetFile,
    /// lands on its page with its values shown, one control is edited and QuickSaveFile (once
    /// SaveNewFile) writes exactly the expected bytes. Import handlers copy another file's values in.
    /// </summary>
    public class ParamPageTests2
    {
        /// <summary>
        /// Writes the value's BitConverter bytes at the offset, and the overload is picked by the
        /// argument's type: 1234 writes 4 bytes, (short)100 writes 2 and 1.5f writes a 4-byte
        /// float. A 2-byte field therefore needs the short cast, or the write spills into the next
        /// field.
        /// </summary>
        static void Put(byte[] f, int at, int v) => BitConverter.GetBytes(v).CopyTo(f, at);
        static void Put(byte[] f, int at, short v) => BitConverter.GetBytes(v).CopyTo(f, at);
        static void Put(byte[] f, int at, float v) => BitConverter.GetBytes(v).CopyTo(f, at);

        static string Write(string name, byte[] file)
        {
            // The name is kept exactly as given, because the importers refuse a file by its name
            // alone, as Import shows with other.dat.
            string path = Path.Combine(Harness.TempDir(), name);
            File.WriteAllBytes(path, file);
            return path;
        }

        /// <summary>A new main window with the file opened; the load must show only its own message.</summary>
        static MainCode Open(string path, MainCode m = null)
        {
            // A caller can pass an existing window to open a second file in it, as the Blast 2
            // reopen test does.
            m = m ?? Harness.NewMainCode();
            // Clearing first means the assertion below sees only this load's messages, so an extra
            // warning during load fails the test.
            Harness.Messages.Clear();
            Harness.Open(m, path);
            Assert.Equal(new[] { "File Loaded Successfully" }, Harness.Messages);
            return m;
        }

        /// <summary>
        /// The page is identified by the Name of TabControlManager's selected tab, read through
        /// Harness.OnUI like every other control read here.
        /// </summary>
        static string Page(MainCode m) => Harness.OnUI(() => Harness.Get<TabControl>(m, "TabControlManager").SelectedTab.Name);
        static T Ctl<T>(MainCode m, string name) => Harness.Get<T>(m, name);
        static string Text(MainCode m, string name) => Harness.OnUI(() => Ctl<Control>(m, name).Text);
        static int Index(MainCode m, string name) => Harness.OnUI(() => Ctl<ComboBox>(m, name).SelectedIndex);
        static bool Checked(MainCode m, string name) => Harness.OnUI(() => Ctl<CheckBox>(m, name).Checked);
        static void SetText(MainCode m, string name, string text) => Harness.OnUI(() => Ctl<Control>(m, name).Text = text);
        static void Select(MainCode m, string name, int index) => Harness.OnUI(() => Ctl<ComboBox>(m, name).SelectedIndex = index);
        /// <summary>
        /// Only ever sets true, because checking a radio button is what moves the page to its other
        /// slot; the test never unchecks one directly.
        /// </summary>
        static void Check(MainCode m, string name) => Harness.OnUI(() => Ctl<RadioButton>(m, name).Checked = true);
        /// <summary>
        /// QuickSaveFile is called with null for both arguments, so it runs without a sender or
        /// event data.
        /// </summary>
        static void Save(MainCode m) => Harness.Call(m, "QuickSaveFile", null, null);
        static void Close(MainCode m) => Harness.OnUI(() => m.Close());

        /// <summary>Clicks a button or menu item as a person would, so its wiring is part of the test.</summary>
        static void Click(MainCode m, string name) => Harness.OnUI(() =>
        {
            object c = Harness.Get<object>(m, name);
            // Any control that is not a Button is cast to ToolStripItem, so a name for some other
            // control type throws InvalidCastException.
            if (c is Button b) b.PerformClick(); else ((ToolStripItem)c).PerformClick();
        });

        /// <summary>
        /// An importer first refuses a file whose name is not of its kind, then takes the right one.
        /// </summary>
        static void Import(MainCode m, string button, string good, string refusal)
        {
            // The wrong file has the same bytes as the good one, so the only reason for a refusal
            // can be its name.
            string wrong = Write("other.dat", File.ReadAllBytes(good));
            Harness.Messages.Clear();
            Harness.AnswerNextDialog(wrong);
            Click(m, button);
            // Assert.Single returns the one message and fails if there are none or several;
            // StartsWith allows the refusal text to continue past the given prefix.
            Assert.StartsWith(refusal, Assert.Single(Harness.Messages));
            Harness.Messages.Clear();
            Harness.AnswerNextDialog(good);
            Click(m, button);
            // A successful import must also show exactly one message, but its text is not checked.
            Assert.Single(Harness.Messages);
        }

        /// <summary>
        /// Skip and Take return fewer than n bytes if the array ends first, so a short saved file
        /// fails the comparison instead of throwing.
        /// </summary>
        static byte[] Slice(byte[] f, int at, int n) => f.Skip(at).Take(n).ToArray();

        [Fact]
        public void CharacterParamsPage()
        {
            byte[] file = new byte[0xCC];
            // 0x05 sets bits 0 and 2, which shows as checkboxes _1 and _3 checked and _2
            // unchecked. Byte 0x02 = 3 selects combo index 3.
            file[0x00] = 0x05; file[0x02] = 3;
            Put(file, 0x04, 1.5f); Put(file, 0x1C, 1234); Put(file, 0x28, 60000);
            // 0xC7 = 150 shows as "1.5", because the value is shown in hundredths. The same 5 at
            // 0xB8 and 0xBE keeps the double-written combo consistent before the edit.
            file[0xB8] = 5; file[0xBE] = 5; file[0xC7] = 150;
            string path = Write("017_character_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_017Param", Page(m));
                Assert.Equal(new[] { "1.5", "1234", "1.5" }, new[] { Text(m, "File17Param04"), Text(m, "File17Param1C"), Text(m, "File17ParamC7") });
                Assert.Equal(new[] { 3, 3, 5 }, new[] { Index(m, "File17Param02"), Index(m, "File17Param28"), Index(m, "File17ParamB8") });
                Assert.True(Checked(m, "File17Param00_1") && !Checked(m, "File17Param00_2") && Checked(m, "File17Param00_3"));
                // This combo writes its value twice, at 0xB8 and at 0xBE.
                Select(m, "File17ParamB8", 7);
                Save(m);
                // The expected array is patched only after the save, so the comparison covers both
                // written copies and every untouched byte.
                file[0xB8] = 7; file[0xBE] = 7;
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void CharacterParamsHundredthsKeepTheirValue()
        {
            // 0xC7 is shown in hundredths: 29 shows as 0.29, and 0.29 must be stored as 29 again,
            // both when the load writes the shown value back and when it is typed.
            byte[] file = new byte[0xCC];
            // 29 shows as 0.29. In double arithmetic 0.29 * 100 is 28.999999999999996, so a byte
            // is only kept if the conversion back rounds rather than cuts.
            file[0xC7] = 29;
            string path = Write("017_common_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("0.29", Text(m, "File17ParamC7"));
                // A save with no edit checks the value written back during load. The typed 0.57
                // below is the same kind of case, since 0.57 * 100 is 56.99999999999999.
                Save(m);
                Assert.Equal(29, File.ReadAllBytes(path)[0xC7]);
                SetText(m, "File17ParamC7", "0.57");
                Save(m);
                Assert.Equal(57, File.ReadAllBytes(path)[0xC7]);
            }
            finally { Close(m); }
        }

        [Fact]
        public void CharacterParamsGatedCombosFollowTheirFlags()
        {
            // Bits 5-8 of 0x19 gate the combos 0x8F-0x92, bits 1-5 of 0x1A gate 0x93-0x97, and the
            // unchecked File17Param8083 gates 0x8E. A file with no bit set leaves them all disabled.
            byte[] file = new byte[0xCC];
            string path = Write("017_character_param.dat", file);
            var m = Open(path);
            try
            {
                string[] gated = { "8E", "8F", "90", "91", "92", "93", "94", "95", "96", "97" };
                // Reads the Enabled state of all ten gated controls in a single UI call, in the
                // order of the gated array.
                Func<bool[]> enabled = () => Harness.OnUI(() => gated.Select(x => Ctl<Control>(m, "File17Param" + x).Enabled).ToArray());
                // new bool[10] is ten false values: an all-zero file leaves every gated control
                // disabled.
                Assert.Equal(new bool[10], enabled());
                // File17Param19_6 is the sixth bit counted from 1, 0x20 in byte 0x19. Only the
                // third gated control, 0x90, becomes enabled.
                Harness.OnUI(() => Ctl<CheckBox>(m, "File17Param19_6").Checked = true);
                Assert.Equal(new[] { false, false, true, false, false, false, false, false, false, false }, enabled());
                Select(m, "File17Param90", 2);
                Save(m);
                // The save writes both the flag byte and the combo value, and every other byte
                // stays zero.
                file[0x19] = 0x20; file[0x90] = 2;
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        /// <summary>
        /// Reads the list relative to the current directory. The number of lines sets how many
        /// 48-byte move records a moveset file holds.
        /// </summary>
        static int MeleeCount => File.ReadAllLines("resource/txt/moves.txt").Length;

        [Fact]
        public void MovesetPage()
        {
            byte[] file = new byte[48 * MeleeCount];
            // 0x81 sets bits 0 and 7, which shows as checked indices 0 and 7. 0xFB read as a
            // signed byte is -5.
            file[0x00] = 0x81; Put(file, 0x04, (short)100); Put(file, 0x08, (short)300); file[0x1B] = 2; file[0x15] = 0xFB;
            string path = Write("018_melee_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_Moveset", Page(m));
                Assert.Equal(new[] { "100", "-5" }, new[] { Text(m, "MeleeByte_04"), Text(m, "MeleeByte_15") });
                Assert.Equal(2, Index(m, "MeleeByte_1B"));
                Assert.Equal(new[] { 0, 7 }, Harness.OnUI(() => Ctl<CheckedListBox>(m, "MeleeByte_00").CheckedIndices.Cast<int>().ToArray()));
                // A 2-byte field: the field after it stays as it was.
                SetText(m, "MeleeByte_06", "-250");
                Save(m);
                // -250 as a short fills 0x06-0x07 only, so the 300 at 0x08 must survive the save.
                Put(file, 0x06, (short)-250);
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void MovesetMultiplyScalesTheFieldInEveryMove()
        {
            int n = MeleeCount;
            byte[] file = new byte[48 * n];
            // Each record gets 10 * i + 7 at 0x0A: 7, 17, 27 and so on.
            for (int i = 0; i < n; i++) Put(file, 48 * i + 0x0A, (short)(10 * i + 7));
            string path = Write("018_character_melee_param.dat", file);
            var m = Open(path);
            try
            {
                // An empty multiplier is reported and changes nothing.
                Click(m, "MeleeByte0ABtn");
                // Only the last message is checked, because the click may show others before it.
                Assert.Equal("Something went wrong", Harness.Messages.Last());
                SetText(m, "MeleeMultiplyBox", "1.5");
                Click(m, "MeleeByte0ABtn");
                Save(m);
                // 1.5 * 7 = 10.5 is cut to 10.
                for (int i = 0; i < n; i++) Put(file, 48 * i + 0x0A, (short)(int)(1.5 * (10 * i + 7)));
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void KiBlastPage()
        {
            // Two 52-byte records; the second is edited.
            byte[] file = new byte[104];
            // Fills the second record at offset 52: flags 0x05, combo index 3 at +2, 777 at +4 and
            // 2.5 at +0x10.
            file[52] = 0x05; file[52 + 2] = 3; Put(file, 52 + 4, 777); Put(file, 52 + 0x10, 2.5f);
            string path = Write("019_kidan_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_KiBlast", Page(m));
                // The first record is all zero and is shown before any selection is made.
                Assert.Equal("0", Text(m, "KiBlast_Byte04"));
                // Selecting index 1 loads the second record's values into the same controls.
                Select(m, "KiBlastSelectorBox", 1);
                Assert.Equal(new[] { "777", "2.5" }, new[] { Text(m, "KiBlast_Byte04"), Text(m, "KiBlast_Byte10") });
                Assert.Equal(3, Index(m, "KiBlast_Byte02"));
                Assert.True(Checked(m, "KiBlast_Byte00_A") && !Checked(m, "KiBlast_Byte00_B") && Checked(m, "KiBlast_Byte00_C"));
                SetText(m, "KiBlast_Byte08", "99");
                Save(m);
                Put(file, 52 + 8, 99);
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void KiBlastImportCopiesTheRecord()
        {
            byte[] source = new byte[104];
            // The first 16 bytes of the record are bytes and ints. The lines below fill the rest
            // of its 52 bytes, so every field of the import is checked.
            byte[] rec = { 0x12, 0x34, 4, 9, 1, 2, 0, 0, 3, 0, 0, 0, 5, 0, 0, 0 };
            rec.CopyTo(source, 52);
            // Five floats, 0.5 to 4.5, fill 0x10 to 0x23 of the record.
            for (int i = 0; i < 5; i++) Put(source, 52 + 0x10 + 4 * i, 0.5f + i);
            source[52 + 0x24] = 1; source[52 + 0x25] = 2; source[52 + 0x26] = 3; source[52 + 0x27] = 4;
            Put(source, 52 + 0x28, -1.25f); Put(source, 52 + 0x2C, 8f);
            source[52 + 0x30] = 7; source[52 + 0x31] = 2; source[52 + 0x32] = 1; source[52 + 0x33] = 8;
            string good = Write("019_character_ki_blast_param.dat", source);
            // The target starts all zero, so every non-zero byte after the save must come from the
            // import.
            string path = Write("019_kidan_param.dat", new byte[104]);
            var m = Open(path);
            try
            {
                // The record taken is the one selected in the open file.
                Select(m, "KiBlastSelectorBox", 1);
                Import(m, "button19", good, "Please, Select a Ki Blast");
                Save(m);
                // The first record stays zero in both files and the second must match byte for
                // byte, so the import writes all 52 bytes of the selected record.
                Assert.Equal(source, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void MovementPageAndSaveAs()
        {
            byte[] file = new byte[0xA0];
            Put(file, 0x00, 1.5f); Put(file, 0x64, 42); Put(file, 0x9C, -3f);
            string path = Write("020_movement_param.dat", file);
            // A copy is taken before any edit, because the file array is patched below and can no
            // longer show what the first file held.
            byte[] original = (byte[])file.Clone();
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_Movement", Page(m));
                Assert.Equal(new[] { "1.5", "42", "-3" }, new[] { Text(m, "Movement_Byte00"), Text(m, "Movement_Byte64"), Text(m, "Movement_Byte9C") });
                SetText(m, "Movement_Byte68", "-7");
                // Save As writes the edit to the new file, which later saves then go to.
                string copy = Path.Combine(Harness.TempDir(), "020_movement_param.dat");
                Harness.AnswerNextDialog(copy);
                // SaveNewFile gets its target path from the dialog answer queued just above.
                Harness.Call(m, "SaveNewFile", null, null);
                Put(file, 0x68, -7);
                Assert.Equal(file, File.ReadAllBytes(copy));
                SetText(m, "Movement_Byte04", "0.25");
                Save(m);
                Put(file, 0x04, 0.25f);
                Assert.Equal(file, File.ReadAllBytes(copy));
                // The first file keeps its original bytes: neither Save As nor the later quick
                // save wrote to it.
                Assert.Equal(original, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void QuotesPage()
        {
            // Two 4-byte records. Bytes 0 and 2 are shown as text and bytes 1 and 3 as checkboxes:
            // 5,1,7,0 for the first and 9,0,3,1 for the second.
            byte[] file = { 5, 1, 7, 0, 9, 0, 3, 1 };
            string path = Write("021_voice_speaker.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_Quotes", Page(m));
                Assert.Equal(new[] { "5", "7" }, new[] { Text(m, "QuotesByte_0"), Text(m, "QuotesByte_2") });
                Assert.True(Checked(m, "QuotesByte_1") && !Checked(m, "QuotesByte_3"));
                Select(m, "QuotesChara", 1);
                Assert.Equal(new[] { "9", "3" }, new[] { Text(m, "QuotesByte_0"), Text(m, "QuotesByte_2") });
                SetText(m, "QuotesByte_2", "12");
                Save(m);
                // Editing QuotesByte_2 while the second record is selected writes offset 4 + 2 =
                // 6.
                file[6] = 12;
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        /// <summary>
        /// A Blast 2 file: three slots interleaved (bytes 3 apart, 4-byte fields 4 apart). Slot 0
        /// has damage 3000 and guard damage 600 over the counts 2, 3 and 4 + 1.
        /// </summary>
        static byte[] Blast2File(int damage)
        {
            byte[] file = new byte[580];
            // Slot 0's counts are 2 at 147, 3 at 150 and 4 at 156. 148 and 151 are slot 1's bytes
            // and are set to 1.
            file[147] = 2; file[150] = 3; file[156] = 4;
            file[148] = 1; file[151] = 1;
            // Damage at 388 and guard at 400 are slot 0's 4-byte fields, 12 bytes apart for three
            // slots. The 2.5 at 40 is slot 1 of the float field at 36.
            Put(file, 388, damage); Put(file, 400, 600); Put(file, 36 + 4, 2.5f);
            return file;
        }

        [Fact]
        public void Blast2Page()
        {
            byte[] file = Blast2File(3000);
            string path = Write("023_blast_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_Blast2", Page(m));
                // The shown real damage is the damage over the counts: 3000 / (2 * 3 * (4 + 1)) =
                // 100, and 600 / 30 = 20.
                Assert.Equal(new[] { "3000", "600", "100", "20" }, new[] { Text(m, "Blast2_Byte184"), Text(m, "Blast2_Byte190"), Text(m, "BLAST2_RealDMG"), Text(m, "BLAST2_RealDMGGuard") });
                // The stored 4 at 156 (0x9C) is shown as 5.
                Assert.Equal(5, Harness.OnUI(() => (int)Ctl<NumericUpDown>(m, "Blast2_Byte9C").Value));
                Check(m, "Tecnica2Btn");
                // After Tecnica2Btn is checked, Blast2_Byte24 shows slot 1's float at 40, not slot
                // 0's at 36.
                Assert.Equal("2.5", Text(m, "Blast2_Byte24"));
                SetText(m, "Blast2_Byte24", "0.75");
                Save(m);
                Put(file, 40, 0.75f);
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void Blast2ImportFillsTheCheckedSlot()
        {
            byte[] source = Blast2File(3000);
            // Only slot 1 of the source is changed: 7 at 148 and 4321 at 392.
            source[148] = 7; Put(source, 392, 4321);
            string good = Write("023_character_blast_2_param.dat", source);
            string path = Write("023_blast_param.dat", Blast2File(0));
            var m = Open(path);
            try
            {
                // Super 2 of the other file goes into the checked Super 1.
                Import(m, "super2Menu", good, "Please, Select a Blast 2");
                Save(m);
                byte[] saved = File.ReadAllBytes(path);
                // 4321 is 16 * 256 + 225, so slot 0's damage at 388-389 holds 225 and 16, and byte
                // 147 takes slot 1's 7.
                Assert.Equal(new byte[] { 7, 4321 % 256, 4321 / 256 }, new[] { saved[147], saved[388], saved[389] });
                // The source's slot 1 float at 40 lands on slot 0's float at 36, which the target
                // had as zero.
                Assert.Equal(2.5f, BitConverter.ToSingle(saved, 36));
            }
            finally { Close(m); }
        }

        [Fact]
        public void Blast2ReopenShowsTheNewFileAndItsNoneEntry()
        {
            // Entry 40 of 0x14D is stored as 255; reading 255 back must give entry 40. A second
            // file opened in the same window while Super 1 is checked must show its own values.
            string first = Write("023_blast_param.dat", Blast2File(3000));
            byte[] file = Blast2File(1500);
            string second = Write("023_blast_param.dat", file);
            var m = Open(first);
            try
            {
                Select(m, "Blast2_Byte14D", 40);
                Save(m);
                // 333 is 0x14D; entry 40 is stored as 255.
                Assert.Equal(255, File.ReadAllBytes(first)[333]);
                file[333] = 255;
                File.WriteAllBytes(second, file);
                // Reopens in the same window, where Super 1 is still checked, so the loaded values
                // must replace the first file's.
                Open(second, m);
                Assert.Equal("1500", Text(m, "Blast2_Byte184"));
                Assert.Equal(40, Index(m, "Blast2_Byte14D"));
                Save(m);
                // An unedited save after the reopen must reproduce the second file exactly,
                // including the 255.
                Assert.Equal(file, File.ReadAllBytes(second));
            }
            finally { Close(m); }
        }

        /// <summary>A Blast 1 file: two slots interleaved; slot 0 has damage 1200 and guard 600 over the counts 2, 3 and 0 + 1.</summary>
        static byte[] Blast1File()
        {
            byte[] file = new byte[200];
            // Two slots with bytes 1 apart: 0x3A and 0x3C are slot 0's counts, and 0x3B and 0x3D
            // are slot 1's.
            file[0x3A] = 2; file[0x3C] = 3; file[0x3B] = 1; file[0x3D] = 1;
            Put(file, 0x84, 1200); Put(file, 0x8C, 600);
            // Slot 1 holds 5 at 0x39 and 0xFE at 0x9B, which reads as -2 as a signed byte.
            file[0x39] = 5; file[0x9A + 1] = 0xFE;
            return file;
        }

        [Fact]
        public void Blast1Page()
        {
            byte[] file = Blast1File();
            string path = Write("024_skill_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_Blast1", Page(m));
                // 1200 / (2 * 3 * (0 + 1)) = 200, and the guard is 600 / 6 = 100.
                Assert.Equal(new[] { "1200", "200", "100" }, new[] { Text(m, "Blast1_Byte84"), Text(m, "BLAST1_RealDMG"), Text(m, "BLAST1_RealDMGGuard") });
                Check(m, "Skill2Btn");
                Assert.Equal(new[] { "5", "-2" }, new[] { Text(m, "Blast1_Byte38"), Text(m, "Blast1_Byte9A") });
                SetText(m, "Blast1_Byte38", "77");
                Save(m);
                // With Skill2Btn checked, the Blast1_Byte38 box writes slot 1's byte at 0x39.
                file[0x39] = 77;
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void Blast1SignedBytesKeepTheirRange()
        {
            // 0x96-0x9C are signed bytes: -128 stays -128 through open and save, and a typed value
            // past the range is stored as the nearest end, 127.
            byte[] file = Blast1File();
            // 0x80 read as a signed byte is -128.
            file[0x96] = 0x80;
            string path = Write("024_character_blast_1_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("-128", Text(m, "Blast1_Byte96"));
                SetText(m, "Blast1_Byte98", "200");
                Save(m);
                // 200 typed into the 0x98 box is stored as 127, 0x7F.
                file[0x98] = 127;
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void Blast1ImportFillsTheCheckedSlot()
        {
            byte[] source = Blast1File();
            // Slot 1's damage is at 0x88, 4 bytes after slot 0's.
            Put(source, 0x84 + 4, 888);
            string good = Write("024_character_blast_1_param.dat", source);
            string path = Write("024_skill_param.dat", Blast1File());
            var m = Open(path);
            try
            {
                // Skill 2 of the other file goes into the checked Skill 1.
                Import(m, "importSkill2Btn", good, "Please, Select a Blast 1");
                Save(m);
                byte[] saved = File.ReadAllBytes(path);
                // Slot 1 of the source ends up in slot 0: 888 from 0x88 to 0x84, 5 from 0x39 to
                // 0x38, and 1 from 0x3B to 0x3A.
                Assert.Equal(new[] { 888, 5, 1 }, new[] { BitConverter.ToInt32(saved, 0x84), saved[0x38], saved[0x3A] });
            }
            finally { Close(m); }
        }

        [Fact]
        public void CamerasPage()
        {
            // Ten 36-byte cameras; the second is edited.
            byte[] file = new byte[360];
            // Camera 1 starts at 36: 3 at byte 0, 1.25 at +4 and the short -9 at +0x20.
            file[36] = 3; Put(file, 36 + 4, 1.25f); Put(file, 36 + 0x20, (short)-9);
            string path = Write("027_camera_param.dat", file);
            var m = Open(path);
            try
            {
                Assert.Equal("TabPage_MiniCam", Page(m));
                Select(m, "CamEdit_MainSelect", 1);
                Assert.Equal(new[] { "3", "1.25", "-9" }, new[] { Text(m, "CamEdit_Byte00"), Text(m, "CamEdit_Byte04"), Text(m, "CamEdit_Byte20") });
                SetText(m, "CamEdit_Byte08", "2.5");
                Save(m);
                Put(file, 36 + 8, 2.5f);
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void CharacterCameraCopyAndPaste()
        {
            // The copy and paste camera buttons sit on the character page (60-byte records, the
            // camera floats at 48, 52 and 56): the first character's camera goes to the second.
            byte[] file = new byte[180];
            // Three 60-byte records; only the first has its camera floats set.
            Put(file, 48, 1.5f); Put(file, 52, 2.25f); Put(file, 56, -3f);
            string path = Write("00_chara_param.dat", file);
            var m = Open(path);
            try
            {
                Click(m, "button30");
                Select(m, "CharaBox", 1);
                // The second character's camera shows 0 before the paste, so the paste is what
                // changes it.
                Assert.Equal("0", Text(m, "CameraBox1"));
                Click(m, "button31");
                Save(m);
                // The expected result is the first record's 12 camera bytes copied to 108-119,
                // with nothing else changed.
                Array.Copy(file, 48, file, 60 + 48, 12);
                Assert.Equal(file, File.ReadAllBytes(path));
            }
            finally { Close(m); }
        }

        [Fact]
        public void CameraImportTakesTheChosenCamera()
        {
            byte[] source = new byte[360];
            byte[] cam = { 1, 2, 3, 4 };
            // The third camera starts at 72: four bytes, then seven floats from 0.5 to 3.5 at +4
            // to +0x1F.
            cam.CopyTo(source, 72);
            for (int i = 0; i < 7; i++) Put(source, 72 + 4 + 4 * i, 0.5f * (i + 1));
            string good = Write("027_character_cameras.dat", source);
            string path = Write("027_camera_param.dat", new byte[360]);
            var m = Open(path);
            try
            {
                // The third camera of the other file replaces the first one here; 0x20-0x23 are not written.
                Select(m, "CamEdit_ReplaceSelect", 2);
                Import(m, "CamEdit_ReplaceBtn", good, "Please, Select a Camera");
                Save(m);
                byte[] saved = File.ReadAllBytes(path);
                // The first 32 bytes of camera 0 match the source's camera 2.
                Assert.Equal(Slice(source, 72, 32), Slice(saved, 0, 32));
                // The remaining 328 bytes, from 0x20 of camera 0 onward, stay zero.
                Assert.Equal(new byte[328], Slice(saved, 32, 328));
            }
            finally { Close(m); }
        }
    }
}
