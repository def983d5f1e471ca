/*
 * Drives MainCode through Harness on its UI thread. Reflection reads each component's protected
 * EventHandlerList to learn which methods are attached to which events. Regexes over the files
 * under src list the tab pages and control names that the window and UpdateValue code use, and
 * each name is checked against the live designer tree. The remaining facts write a small binary
 * file to a temp folder and open it with Harness.Open, edit controls, then call QuickSaveFile and
 * compare the saved bytes with the input plus the one expected change. Every fact builds its own
 * MainCode and disposes it on the UI thread through Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// The main window's designer: the containers the code walks, the wiring of every handler and
    /// of every control UpdateValue names, and one open-edit-save run for the model, animation,
    /// AFL text and FOD pages.
    /// </summary>
    public class DesignerTests
    {
        /// <summary>
        /// Covers every member whatever its visibility or kind, so the designer's private control
        /// fields and private handlers are found too.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // Handler methods attached to the component's events (its EventHandlerList), by event name.
        static Dictionary<string, List<string>> Wired(Component c)
        {
            // Component.Events is protected, so it is read by reflection; the list maps key
            // objects to combined delegates.
            var list = (EventHandlerList)typeof(Component).GetProperty("Events", Any).GetValue(c);
            var found = new Dictionary<string, List<string>>();
            // Event keys are static object fields on the class that declares the event, so the
            // whole base chain is searched and not only the control's own type.
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Any | BindingFlags.DeclaredOnly).Where(f => f.IsStatic && f.FieldType == typeof(object)))
                {
                    // Looking up a key with nothing attached yields null, which skips unused
                    // events and static object fields that are not event keys at all.
                    Delegate d = list[f.GetValue(null)];
                    // The key is the field name with "Event" removed, so a field named EventClick
                    // is stored as "Click", listing every attached method in invocation order.
                    if (d != null) found[f.Name.Replace("Event", "")] = d.GetInvocationList().Select(x => x.Method.Name).ToList();
                }
            return found;
        }

        /// <summary>
        /// Root first, then children depth-first; ToolStrip items are not in Controls, so they are
        /// expanded separately, and Items recurses into drop-down submenus.
        /// </summary>
        static IEnumerable<Component> AllComponents(Control root)
        {
            yield return root;
            foreach (Control c in root.Controls)
                foreach (Component x in AllComponents(c)) yield return x;
            if (root is ToolStrip ts)
                foreach (Component x in Items(ts.Items)) yield return x;
        }

        static IEnumerable<Component> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem i in items)
            {
                yield return i;
                if (i is ToolStripDropDownItem dd)
                    foreach (Component x in Items(dd.DropDownItems)) yield return x;
            }
        }

        /// <summary>
        /// Climbs from the test output folder through its parents until one holds src/file; the
        /// loop ends only when the file is found.
        /// </summary>
        static string Source(string file)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", file))) dir = Path.GetDirectoryName(dir);
            return File.ReadAllText(Path.Combine(dir, "src", file));
        }

        /// <summary>
        /// The form was created on the harness UI thread, so it is disposed there as well.
        /// </summary>
        static void Close(MainCode m) => Harness.OnUI(() => m.Dispose());

        [Fact]
        public void ContainersHoldWhatTheCodeLooksUp()
        {
            MainCode m = Harness.NewMainCode();
            Harness.OnUI(() =>
            {
                var manager = Harness.Get<TabControl>(m, "TabControlManager");
                // Each "SelectedTab = TabPage_X" in the window code must name a page placed
                // directly in TabControlManager, or selecting it would not switch the visible
                // page.
                foreach (Match p in Regex.Matches(Source("MainCode_Window.cs"), @"SelectedTab = (TabPage_\w+)"))
                    Assert.Same(manager, Harness.Get<TabPage>(m, p.Groups[1].Value).Parent);

                var roster = Harness.Get<TabPage>(m, "TabPage_Roster");
                // Seven roster characters: Casillar sits on a page of CharrControl (Parent is the
                // page, Parent.Parent the tab control), with seven image boxes s = 0..6 directly
                // on the roster page and SubCasilla boxes only for s = 1..6.
                for (int r = 1; r <= 7; r++)
                {
                    Assert.Same(Harness.Get<TabControl>(m, "Char" + r + "Control"), Harness.Get<ComboBox>(m, "Casilla" + r).Parent.Parent);
                    for (int s = 0; s <= 6; s++)
                    {
                        Assert.NotNull(roster.Controls["RosterImgPJ" + r + "_" + s]);
                        if (s > 0) Assert.Same(Harness.Get<TabControl>(m, "Char" + r + "Control"), Harness.Get<ComboBox>(m, "SubCasilla" + r + "_" + s).Parent.Parent);
                    }
                }
                // Names carry the byte index in hex and a bit letter; for b = 0xC and i = 0 the
                // key is "Blast2_Byte0C_A". Controls[...] searches direct children only.
                string letters = "ABCDEFGH";
                foreach (int b in new[] { 0, 1, 2, 3, 0xC, 0xD, 0xE, 0xF })
                    for (int i = 0; i < 8; i++)
                        Assert.IsType<CheckBox>(Harness.Get<GroupBox>(m, "groupBox17").Controls["Blast2_Byte0" + b.ToString("X") + "_" + letters[i]]);
                // groupBox23 holds Blast1 bytes 0-3 with bit numbers 1-8 and bytes 8-B with
                // letters; groupBox39 holds PMDL bytes C-F numbered, e.g. b = 1, i = 0 gives
                // "PMDL_Byte0D_1".
                for (int i = 0; i < 8; i++)
                {
                    for (int b = 0; b < 4; b++)
                    {
                        Assert.IsType<CheckBox>(Harness.Get<GroupBox>(m, "groupBox23").Controls["Blast1_Byte0" + b + "_" + (i + 1)]);
                        Assert.IsType<CheckBox>(Harness.Get<GroupBox>(m, "groupBox23").Controls["Blast1_Byte0" + (b + 8).ToString("X") + "_" + letters[i]]);
                        Assert.IsType<CheckBox>(Harness.Get<GroupBox>(m, "groupBox39").Controls["PMDL_Byte0" + (b + 12).ToString("X") + "_" + (i + 1)]);
                    }
                }
                for (int i = 1; i <= 6; i++) Assert.IsType<PictureBox>(Harness.Get<TabPage>(m, "TabPage_Maps").Controls["MapImage" + i]);

                // For deeper nesting the form's own GetAllSubControls walk is used, and controls
                // are compared by Name.
                Func<string, HashSet<string>> under = n => new HashSet<string>(m.GetAllSubControls(Harness.Get<Control>(m, n)).Select(c => c.Name));
                var zi = under("TabPage_ZITems");
                // b is appended in decimal, so the names run from "Item20Param1" to
                // "Item39Param8".
                for (int b = 0x14; b < 0x28; b++) for (int i = 1; i <= 8; i++) Assert.Contains("Item" + b + "Param" + i, zi);
                var melee = under("tabControl10");
                foreach (string n in new[] { "00", "01", "02", "03", "04", "12", "1B", "25", "2A", "2D", "2F" }) Assert.Contains("MeleeByte_" + n, melee);
                var flags = under("AnimEventFlagTabControl");
                for (int i = 1; i <= 12; i++) Assert.Contains("AnimEventFlags" + i, flags);
                var p017 = under("tabControl17");
                // Every File17Param case that UpdateValue handles must be reachable under
                // tabControl17.
                foreach (Match f in Regex.Matches(Source("MainCode_UpdateValue.cs"), "case \"(File17Param\\w+)\"")) Assert.Contains(f.Groups[1].Value, p017);
            });
            Close(m);
        }

        [Fact]
        public void EveryControlUpdateValueNamesWritesOnItsValueEvent()
        {
            MainCode m = Harness.NewMainCode();
            var missing = new List<string>();
            Harness.OnUI(() =>
            {
                string src = Source("MainCode_UpdateValue.cs");
                // Cuts the source at UpdateValue so case labels of methods above it are ignored.
                src = src.Substring(src.IndexOf("void UpdateValue("));
                foreach (string name in Regex.Matches(src, "case \"(\\w+)\"").Cast<Match>().Select(x => x.Groups[1].Value).Distinct())
                {
                    FieldInfo f = typeof(MainCode).GetField(name, Any);
                    // Names that are not MainCode fields, and tab pages, are not value controls
                    // and are skipped.
                    if (f == null || f.FieldType == typeof(TabPage)) continue;
                    var c = (Control)f.GetValue(m);
                    // The event is chosen by control type; anything else is expected to be a
                    // checkbox.
                    string ev = c is TextBox ? "TextChanged" : c is ComboBox ? "SelectedIndexChanged" : c is NumericUpDown ? "ValueChanged" : "CheckedChanged";
                    // A name fails when its field is null, when the control's Name differs from
                    // the field, when UpdateValue is not on the chosen event, or when the control
                    // was never placed on this form.
                    if (c == null || c.Name != name || !Wired(c).TryGetValue(ev, out var h) || !h.Contains("UpdateValue") || c.FindForm() != m)
                        missing.Add(name);
                }
            });
            Close(m);
            // Checked after Close so the form is disposed even on failure, and all missing names
            // are reported at once.
            Assert.Empty(missing);
        }

        [Fact]
        public void EveryHandlerIsAttachedToAControl()
        {
            MainCode m = Harness.NewMainCode();
            // Every method name attached to any event of any control or menu item on the form.
            var wired = new HashSet<string>(Harness.OnUI(() => AllComponents(m).SelectMany(c => Wired(c).Values.SelectMany(v => v)).ToList()));
            Close(m);
            // Methods shaped (object, EventArgs) or a UI event's args; worker handlers are attached
            // by the code itself, and EliminarPaletaExtra is a helper EliminarImagen calls.
            Type[] ui = { typeof(EventArgs), typeof(ItemCheckEventArgs), typeof(TreeViewEventArgs), typeof(DragEventArgs) };
            // Candidates are methods declared on MainCode itself that take (object, one of the ui
            // argument types).
            var handlers = typeof(MainCode).GetMethods(Any | BindingFlags.DeclaredOnly)
                .Where(x => x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType == typeof(object) && ui.Contains(x.GetParameters()[1].ParameterType))
                .Select(x => x.Name).Where(n => n != "EliminarPaletaExtra");
            // Comparing with an empty array makes a failure print the unattached handler names.
            Assert.Equal(new string[0], handlers.Where(h => !wired.Contains(h)).ToArray());
        }

        // A BT3 model: "pmdl" header with one part of 0xE0 bytes at 128 and no meshes.
        [Fact]
        public void ModelPageShowsTheHeaderAndSavesAnEditedCamera()
        {
            // 128-byte header plus one part. Byte 8 is the count BonesBox shows, the float at 24
            // is Camara1pmdl, the int at 108 is the first part's offset (128), and the part starts
            // with its own size.
            string dir = Harness.TempDir(), path = Path.Combine(dir, "002_model.mdl");
            byte[] mdl = new byte[128 + 0xE0];
            Encoding.ASCII.GetBytes("pmdl").CopyTo(mdl, 0);
            mdl[8] = 1;
            mdl[13] = 0x01;                                   // flag byte 0x0D, bit 1
            BitConverter.GetBytes(1.5f).CopyTo(mdl, 24);
            BitConverter.GetBytes(128).CopyTo(mdl, 108);
            BitConverter.GetBytes(0xE0).CopyTo(mdl, 128);
            File.WriteAllBytes(path, mdl);
            MainCode m = Harness.NewMainCode();
            Harness.Open(m, path);
            Harness.OnUI(() =>
            {
                // Opening a .mdl switches to the model page.
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_Model"), Harness.Get<TabControl>(m, "TabControlManager").SelectedTab);
                Assert.Equal("1", Harness.Get<TextBox>(m, "BonesBox").Text);
                Assert.Equal("1.5", Harness.Get<TextBox>(m, "Camara1pmdl").Text);
                Assert.True(Harness.Get<CheckBox>(m, "PMDL_Byte0D_1").Checked);
                Assert.Single(Harness.Get<TreeView>(m, "ListaIDs").Nodes.Cast<TreeNode>());
                // Both edits go through UpdateValue into the working copy; QuickSaveFile then
                // writes it to path.
                Harness.Get<TextBox>(m, "Camara1pmdl").Text = "2.5";
                Harness.Get<CheckBox>(m, "PMDL_Byte0E_1").Checked = true;
            });
            Harness.Call(m, "QuickSaveFile", null, EventArgs.Empty);
            Close(m);
            byte[] saved = File.ReadAllBytes(path);
            // Suffix _1 is the low bit: byte 0x0D held 0x01 and showed checked, so checking
            // PMDL_Byte0E_1 must store 1 at offset 14.
            Assert.Equal(2.5f, BitConverter.ToSingle(saved, 24));
            Assert.Equal(1, saved[14]);
            mdl[14] = 1;
            BitConverter.GetBytes(2.5f).CopyTo(mdl, 24);
            // Every other byte must come back unchanged.
            Assert.Equal(mdl, saved);
        }

        // One event and one bone (rotation-only, one key frame); 71 bone pointers from offset 6.
        static byte[] Anm()
        {
            // 71 two-byte bone pointers at 6 end at 148, where the 16-byte event command runs to
            // 164; the bone block fills the last 24 bytes.
            byte[] anm = new byte[188];
            anm[1] = 1;                                       // one event
            BitConverter.GetBytes((short)10).CopyTo(anm, 2);  // loop frame
            BitConverter.GetBytes((short)41).CopyTo(anm, 6);  // bone 0 at 41 * 4 = 164
            BitConverter.GetBytes((short)3).CopyTo(anm, 156); // event 0 action frame
            BitConverter.GetBytes((short)1).CopyTo(anm, 164); // rotation only
            BitConverter.GetBytes((short)1).CopyTo(anm, 166); // one key frame
            return anm;
        }

        [Fact]
        public void AnimsPageShowsTheAnimationAndSavesAnEventFlag()
        {
            byte[] anm = Anm();
            // OpenNew writes the bytes under the given name and opens them; the lambda's argument
            // is not used here.
            var (m, path) = Harness.OpenNew(_ => anm, "walk.anm");
            Harness.OnUI(() =>
            {
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_Anims"), Harness.Get<TabControl>(m, "TabControlManager").SelectedTab);
                Assert.Equal("10", Harness.Get<TextBox>(m, "AnimLoopFrameBox").Text);
                Assert.Equal("1", Harness.Get<TextBox>(m, "AnimBoneFrameCountBox").Text);
                // Bone type value 1 is listed as "Rotation".
                Assert.Equal("Rotation", Harness.Get<ComboBox>(m, "AnimBoneTypeBox").Text);
                // Selecting event 0 loads its fields; its action frame sits 8 bytes into the
                // command (148 + 8 = 156).
                Harness.Get<ComboBox>(m, "AnimEventSelectBox").SelectedIndex = 0;
                Assert.Equal("3", Harness.Get<TextBox>(m, "AnimEventActionFrameBox").Text);
                Harness.Get<CheckedListBox>(m, "AnimEventFlags2").SetItemChecked(1, true);
            });
            Harness.OnUI(() => Application.DoEvents());   // the flag write is posted with BeginInvoke
            Harness.Call(m, "QuickSaveFile", null, EventArgs.Empty);
            Close(m);
            anm[149] = 2;                                     // flag set 1, byte 1, bit 1
            // Whole-file comparison: the flag byte is the only change.
            Assert.Equal(anm, File.ReadAllBytes(path));
        }

        // A new event is a blank 16-byte command after the last one; the bone block moves by 16.
        [Fact]
        public void AnimsPageAddsAnEventAndTheSavedFileReopens()
        {
            byte[] anm = Anm();
            var (m, path) = Harness.OpenNew(_ => anm, "walk.anm");
            // Raising the count from 1 to 2 inserts the new command through the value handler.
            Harness.OnUI(() => Harness.Get<NumericUpDown>(m, "AnimEventCountBox").Value = 2);
            Harness.Call(m, "QuickSaveFile", null, EventArgs.Empty);
            // The first 164 bytes, then 16 zero bytes, then the bone block; the bone pointer
            // becomes 180 / 4 = 45, and the zero pointers stay zero.
            byte[] expected = anm.Take(164).Concat(new byte[16]).Concat(anm.Skip(164)).ToArray();
            expected[1] = 2;
            BitConverter.GetBytes((short)45).CopyTo(expected, 6);
            Assert.Equal(expected, File.ReadAllBytes(path));
            // Reopening must still find the bone through the updated pointer and read its one key
            // frame.
            Harness.Open(m, path);
            Assert.Equal("1", Harness.OnUI(() => Harness.Get<TextBox>(m, "AnimBoneFrameCountBox").Text));
            Close(m);
        }

        static void WaitFor(Func<bool> done)
        {
            // Polls up to 200 times at 50 ms (about ten seconds), then asserts once more so a
            // timeout fails.
            for (int i = 0; i < 200 && !Harness.OnUI(done); i++) Thread.Sleep(50);
            Assert.True(Harness.OnUI(done));
        }

        [Fact]
        public void TextReaderPageShowsTheNamesAndSavesAReplace()
        {
            string dir = Harness.TempDir(), path = Path.Combine(dir, "list.afl");
            // 16-byte header ("AFL", byte 4, four 0xFF bytes, the file count 2 at 12) followed by
            // two 32-byte name slots at 0x10 and 0x30.
            byte[] afl = new byte[0x10 + 64];
            Encoding.ASCII.GetBytes("AFL").CopyTo(afl, 0);
            afl[4] = 1;
            for (int i = 8; i < 12; i++) afl[i] = 0xFF;
            afl[12] = 2;
            Encoding.ASCII.GetBytes("CHR_A.PAK").CopyTo(afl, 0x10);
            Encoding.ASCII.GetBytes("CHR_B.PAK").CopyTo(afl, 0x30);
            File.WriteAllBytes(path, afl);
            MainCode m = Harness.NewMainCode();
            Harness.Open(m, path);
            var text = Harness.Get<RichTextBox>(m, "AFLTextBox");
            // The text box stays disabled while the file is loaded in the background.
            WaitFor(() => text.Enabled);
            Harness.OnUI(() =>
            {
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_TextReader"), Harness.Get<TabControl>(m, "TabControlManager").SelectedTab);
                Assert.Equal(new[] { "CHR_A.PAK", "CHR_B.PAK" }, text.Lines.Take(2));
                Assert.Equal("2", Harness.Get<TextBox>(m, "AFL_FilesBox").Text);
                Harness.Get<TextBox>(m, "AFLFindText").Text = "_B";
                Harness.Get<TextBox>(m, "AFLReplaceText").Text = "_Z";
                // The replacement has the same length, so saving rewrites only the fifth byte of
                // the second slot.
                Harness.Get<Button>(m, "AFLReplaceBtn").PerformClick();
            });
            Harness.Call(m, "QuickSaveFile", null, EventArgs.Empty);
            // Saving disables the box again until the write ends.
            WaitFor(() => text.Enabled);
            Close(m);
            Encoding.ASCII.GetBytes("CHR_Z.PAK").CopyTo(afl, 0x30);
            Assert.Equal(afl, File.ReadAllBytes(path));
        }

        // Table 1 (type 2) with item 5 holding the int 42; the FOD page has no writer.
        [Fact]
        public void FodPageListsTheItemsAndShowsTheSelectedValue()
        {
            string dir = Harness.TempDir(), path = Path.Combine(dir, "menu.fod");
            // An 8-byte tag, two shorts (type 2, table 1), then ints 12, 5 (item id), 4 and the
            // value 42, and four zero bytes.
            var fod = new List<byte>(Encoding.ASCII.GetBytes("FOD\u0011LIT\0"));
            fod.AddRange(BitConverter.GetBytes((short)2));
            fod.AddRange(BitConverter.GetBytes((short)1));
            fod.AddRange(BitConverter.GetBytes(12));
            fod.AddRange(BitConverter.GetBytes(5));
            fod.AddRange(BitConverter.GetBytes(4));
            fod.AddRange(BitConverter.GetBytes(42));
            fod.AddRange(new byte[4]);
            File.WriteAllBytes(path, fod.ToArray());
            MainCode m = Harness.NewMainCode();
            Harness.Open(m, path);
            Harness.OnUI(() =>
            {
                Assert.Same(Harness.Get<TabPage>(m, "TabPage_FodEditor"), Harness.Get<TabControl>(m, "TabControlManager").SelectedTab);
                var list = Harness.Get<ListBox>(m, "FOD_Table_1_ItemList");
                // The item id is shown padded to three digits.
                Assert.Equal(new object[] { "Item 005" }, list.Items.Cast<object>());
                list.SelectedIndex = 0;
                Assert.Equal("42", Harness.Get<TextBox>(m, "FOD_Table_1_Item_Value").Text);
            });
            // Nothing is saved, since the page cannot write.
            Close(m);
        }
    }
}
