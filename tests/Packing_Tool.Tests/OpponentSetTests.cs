/*
 * Opens opponent-param files, picks a set in MisionOpSetBox, and checks the slot boxes filled from
 * 44-byte slots. It also checks that filling them writes nothing, that a later edit writes to the
 * working copy, and that slots past the end of the record are disabled.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    public class OpponentSetTests
    {
        /// <summary>
        /// Writes a 4-byte int at the given offset.
        /// </summary>
        static void Put(byte[] file, int at, int value) => BitConverter.GetBytes(value).CopyTo(file, at);

        [Fact]
        public void SelectedSetFillsTheSlotBoxes()
        {
            // Survival: 3 missions of ten 220-byte sets, five 44-byte slots a set.
            byte[] file = new byte[3 * 0x898];
            // Set 1 of mission 0 starts at 220; slot 1 holds char, skin, IA, then items from
            // offset 12.
            int set = 220;
            Put(file, set + 0, 5); Put(file, set + 4, 1); Put(file, set + 8, 3);
            Put(file, set + 12, 7); Put(file, set + 16, 998); Put(file, set + 20, 999);
            Put(file, set + 44, 998);
            // A raw 161 reads as list position 161, which the writer would store as 998.
            Put(file, set + 88, 161);
            Put(file, set + 176, 999);
            string path = Path.Combine(Harness.TempDir(), "12_survivor_opponent_param.dat");
            File.WriteAllBytes(path, file);

            var m = Harness.NewMainCode();
            try
            {
                Harness.Open(m, path);
                Harness.OnUI(() => Harness.Get<ComboBox>(m, "MisionOpSetBox").SelectedIndex = 1);
                Func<string, int> index = name => Harness.OnUI(() => Harness.Get<ComboBox>(m, name).SelectedIndex);
                Assert.Equal(5, index("MisionCharBox1"));
                Assert.Equal(1, index("MisionCharSkinBox1"));
                Assert.Equal("3", Harness.OnUI(() => Harness.Get<TextBox>(m, "MisionCharIABox1").Text));
                // Raw 998 and 999 show as list positions 350 and 351, while 7 and 0 show as
                // themselves.
                Assert.Equal(new[] { 7, 350, 351, 0 }, new[] { index("MisionCharItem1Box1"), index("MisionCharItem2Box1"), index("MisionCharItem3Box1"), index("MisionCharItem4Box1") });
                // Slot 2 (raw 998) and slot 3 (raw 161) both show 161; slot 5 (raw 999 at 176 = 4
                // * 44) shows 162.
                Assert.Equal(new[] { 161, 161, 162 }, new[] { index("MisionCharBox2"), index("MisionCharBox3"), index("MisionCharBox5") });
                // Filling the boxes wrote nothing back; an edit afterwards does.
                string temp = Harness.Get<string>(m, "OpenedTempFile");
                Assert.Equal(file, File.ReadAllBytes(temp));
                Harness.OnUI(() => Harness.Get<ComboBox>(m, "MisionCharItem4Box1").SelectedIndex = 9);
                // Position 9 of the fourth item box is stored as 9 at offset 12 + 3 * 4 = 24 of
                // the slot.
                Assert.Equal(9, BitConverter.ToInt32(File.ReadAllBytes(temp), set + 24));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void CircuitSecondSetDisablesTheSlotsPastTheRecord()
        {
            // Circuit: 5 missions of 0x160 bytes, two sets 220 bytes apart, so set 2 holds slots 1 to 3.
            byte[] file = new byte[5 * 0x160];
            // Set 0 slot 4 sits at 3 * 44 = 132; set 2 slot 3 sits at 220 + 88 = 308.
            Put(file, 132, 7);
            Put(file, 220 + 88, 9);
            string path = Path.Combine(Harness.TempDir(), "08_circuit_opponent_param.dat");
            File.WriteAllBytes(path, file);

            var m = Harness.NewMainCode();
            try
            {
                Harness.Open(m, path);
                Func<string, ComboBox> box = name => Harness.Get<ComboBox>(m, name);
                Harness.OnUI(() => box("MisionOpSetBox").SelectedIndex = 1);
                // A set at 220 has 352 - 220 = 132 bytes, exactly three slots, so slot 3 is read
                // and enabled.
                Assert.Equal((9, true), Harness.OnUI(() => (box("MisionCharBox3").SelectedIndex, box("MisionCharBox3").Enabled)));
                // Slot 4 is not read: it shows 162 and is disabled, as is every box of slot 5.
                Assert.Equal((162, false, false), Harness.OnUI(() => (box("MisionCharBox4").SelectedIndex, box("MisionCharBox4").Enabled, box("MisionCharItem8Box5").Enabled)));
                // A pick in a disabled slot writes nothing.
                Harness.OnUI(() => box("MisionCharBox4").SelectedIndex = 5);
                Assert.Equal(file, File.ReadAllBytes(Harness.Get<string>(m, "OpenedTempFile")));
                Harness.OnUI(() => box("MisionOpSetBox").SelectedIndex = 0);
                // Set 0 has all its slots, so slot 4 is read again (7) and enabled.
                Assert.Equal((7, true), Harness.OnUI(() => (box("MisionCharBox4").SelectedIndex, box("MisionCharBox4").Enabled)));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }
    }
}
