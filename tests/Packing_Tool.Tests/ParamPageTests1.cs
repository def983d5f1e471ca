using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// Parameter pages: a file written here is opened through GetFile, lands on its page with its
    /// values in the controls, one control is changed and QuickSaveFile must change exactly the
    /// bytes that control owns (the whole file is compared, so a stray write-back fails too).
    /// </summary>
    public class ParamPageTests1
    {
        static void Put(byte[] f, int at, int v) => BitConverter.GetBytes(v).CopyTo(f, at);
        static void Put16(byte[] f, int at, int v) => BitConverter.GetBytes((short)v).CopyTo(f, at);

        static string Write(byte[] data, string name, string folder = "")
        {
            string dir = Path.Combine(Harness.TempDir(), folder);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, name), data);
            return Path.Combine(dir, name);
        }

        static T Ctl<T>(MainCode m, string name) where T : Control => Harness.Get<T>(m, name);
        static string Text(MainCode m, string name) => Harness.OnUI(() => Ctl<Control>(m, name).Text);
        static int Index(MainCode m, string name) => Harness.OnUI(() => Ctl<ListControl>(m, name).SelectedIndex);
        static void Select(MainCode m, string name, int i) => Harness.OnUI(() => Ctl<ListControl>(m, name).SelectedIndex = i);
        static void SetText(MainCode m, string name, string s) => Harness.OnUI(() => Ctl<Control>(m, name).Text = s);

        /// <summary>Opens the file in the window, checks the page and that loading raised no error box.</summary>
        static void Open(MainCode m, string path, string page)
        {
            Harness.Messages.Clear();
            Harness.Open(m, path);
            Assert.Equal(new[] { "File Loaded Successfully" }, Harness.Messages);
            Assert.Equal(page, Harness.OnUI(() => Ctl<TabControl>(m, "TabControlManager").SelectedTab.Name));
        }

        /// <summary>Quick-saves and checks the file on disk holds exactly the expected bytes.</summary>
        static void Save(MainCode m, string path, byte[] expected)
        {
            Harness.Messages.Clear();
            Harness.Call(m, "QuickSaveFile", null, null);
            Assert.Equal(new[] { "Saved Successfully" }, Harness.Messages);
            Assert.Equal(expected, File.ReadAllBytes(path));
        }

        static void Run(string path, string page, Action<MainCode> body)
        {
            var m = Harness.NewMainCode();
            try { Open(m, path, page); body(m); }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void ZItemsPage()
        {
            // 40-byte item records: type, id, level, slots as bytes, price and enable as ints,
            // stats as shorts, flags from 0x14.
            byte[] f = new byte[80];
            f[0] = 3; f[1] = 7; f[2] = 2; f[3] = 1; Put(f, 4, 1234); Put(f, 8, 1); Put16(f, 0xC, 5); f[0x14] = 5;
            string path = Write(f, "z_items_param.dat");
            Run(path, "TabPage_ZITems", m =>
            {
                Assert.Equal("1234", Text(m, "ItemPrice"));
                Assert.Equal(new[] { 3, 2 }, new[] { Index(m, "ItemTipo"), Index(m, "ItemLevel") });
                Assert.True(Harness.OnUI(() => Ctl<CheckBox>(m, "Item20Param1").Checked && Ctl<CheckBox>(m, "Item20Param3").Checked && !Ctl<CheckBox>(m, "Item20Param2").Checked));
                // The second record starts 40 bytes on.
                Select(m, "ItemListBox", 1);
                SetText(m, "ItemPrice", "5000");
                Harness.OnUI(() => Ctl<CheckBox>(m, "Item21Param8").Checked = true);
                Put(f, 44, 5000); f[40 + 21] = 0x80;
                Save(m, path, f);
            });
        }

        [Fact]
        public void SongsPage()
        {
            // Song count at 0, one 4-byte song id per entry from 16.
            byte[] f = new byte[32];
            Put(f, 0, 3); Put(f, 16, 2); Put(f, 20, 5); Put(f, 24, 1);
            string path = Write(f, "15_songs_order.dat");
            Run(path, "TabPage_Songs", m =>
            {
                Assert.Equal("3", Text(m, "SongsTotal"));
                var names = Harness.OnUI(() => Ctl<ListBox>(m, "songTextList").Items.Cast<object>().Select(x => x.ToString()).ToArray());
                string[] songs = File.ReadAllLines("resource/txt/songs.txt");
                Assert.Equal(new[] { songs[2], songs[5], songs[1] }, names);
                Select(m, "songTextList", 1);
                Assert.Equal(5, Index(m, "SongsSlot"));
                Select(m, "SongsSlot", 9);
                Assert.Equal(songs[9], Harness.OnUI(() => Ctl<ListBox>(m, "songTextList").Items[1].ToString()));
                Put(f, 20, 9);
                Save(m, path, f);
            });
        }

        [Fact]
        public void MapsPage()
        {
            // Map count at 0, rows of six 4-byte map ids from 16; 8 maps make a full row and a
            // row of two, whose four other slots are off.
            byte[] f = new byte[48];
            Put(f, 0, 8);
            for (int i = 0; i < 8; i++) Put(f, 16 + 4 * i, i + 3);
            string path = Write(f, "17_map_select_order.dat");
            Run(path, "TabPage_Maps", m =>
            {
                Assert.Equal("8", Text(m, "MapsAmount"));
                Assert.Equal(2, Harness.OnUI(() => Ctl<ComboBox>(m, "MapRowSelector").Items.Count));
                Assert.Equal(new[] { 3, 8 }, new[] { Index(m, "MapSlot1"), Index(m, "MapSlot6") });
                Select(m, "MapRowSelector", 1);
                Assert.Equal(10, Index(m, "MapSlot2"));
                Assert.False(Harness.OnUI(() => Ctl<ComboBox>(m, "MapSlot3").Enabled));
                Select(m, "MapSlot2", 20);
                Put(f, 16 + 24 + 4, 20);
                Save(m, path, f);
            });
        }

        /// <summary>
        /// A roster file of the default asset set: 16-byte header holding the slot count, then
        /// 36-byte slots of 7 per row: main id at +0, alternate-form count at +4, main id again at
        /// +8 and six alternate ids from +12. Slot s gets main id 10 + s and, on odd slots, one
        /// alternate form (count 2, as the page itself counts them).
        /// </summary>
        static byte[] Roster(int slots)
        {
            byte[] f = new byte[(16 + 36 * slots + 15) / 16 * 16];
            Put(f, 0, slots);
            for (int s = 0; s < slots; s++)
            {
                int at = 16 + 36 * s;
                Put(f, at, 10 + s); Put(f, at + 8, 10 + s);
                if (s % 2 == 1) { Put(f, at + 4, 2); Put(f, at + 12, 40 + s); }
            }
            return f;
        }

        [Fact]
        public void RosterPage()
        {
            byte[] f = Roster(9);
            string path = Write(f, "14_chara_order.dat");
            Run(path, "TabPage_Roster", m =>
            {
                Assert.Equal("9", Text(m, "RosterCasillasTotales"));
                Assert.Equal(2, Harness.OnUI(() => Ctl<ComboBox>(m, "RosterFila").Items.Count));
                Assert.Equal(new[] { 11, 41 }, new[] { Index(m, "Casilla2"), Index(m, "SubCasilla2_1") });
                Select(m, "Casilla3", 99);
                Put(f, 16 + 72, 99); Put(f, 16 + 72 + 8, 99);
                Save(m, path, f);
            });
        }

        [Fact]
        public void RosterSlotsOfTheSecondRow()
        {
            // Row 2 starts 7 slots on; of its 7 slots only the 2 declared ones are on, and an
            // alternate form set there lands in that row's slot with the slot's form count.
            byte[] f = Roster(9);
            string path = Write(f, "14_chara_order.dat");
            Run(path, "TabPage_Roster", m =>
            {
                Select(m, "RosterFila", 1);
                Assert.Equal(new[] { 17, 18 }, new[] { Index(m, "Casilla1"), Index(m, "Casilla2") });
                Assert.False(Harness.OnUI(() => Ctl<Control>(m, "Char3Control").Enabled));
                Select(m, "Casilla2", 30);
                Select(m, "SubCasilla2_2", 60);
                int at = 16 + 36 * 8;
                Put(f, at, 30); Put(f, at + 8, 30); Put(f, at + 4, 3); Put(f, at + 16, 60);
                // Clearing the first form of a slot drops its count to 0.
                Select(m, "SubCasilla1_1", 0);
                Put(f, at - 36 + 4, 0); Put(f, at - 36 + 12, 0);
                Save(m, path, f);
            });
        }

        [Fact]
        public void RosterOfAssetSet2()
        {
            // Asset set 2: a 4-byte header and 44-byte slots.
            byte[] f = new byte[96];
            Put(f, 0, 2); Put(f, 4, 5); Put(f, 12, 5); Put(f, 48, 6); Put(f, 56, 6);
            string path = Write(f, "14_chara_order.dat");
            var m = Harness.NewMainCode();
            try
            {
                Settings._assets = 2;
                Open(m, path, "TabPage_Roster");
                Assert.Equal(new[] { 5, 6 }, new[] { Index(m, "Casilla1"), Index(m, "Casilla2") });
                Assert.False(Harness.OnUI(() => Ctl<Control>(m, "Char3Control").Enabled));
                Select(m, "Casilla2", 20);
                Put(f, 48, 20); Put(f, 56, 20);
                Save(m, path, f);
            }
            finally { Settings._assets = 3; Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void RosterRowPastTheDeclaredSlotsIsDropped()
        {
            // 7 slots fill row 1; the 16-byte alignment adds a second row with nothing declared
            // in it, which is dropped when chosen, going back to row 1.
            byte[] f = Roster(7);
            string path = Write(f, "14_chara_order.dat");
            Run(path, "TabPage_Roster", m =>
            {
                Assert.Equal(2, Harness.OnUI(() => Ctl<ComboBox>(m, "RosterFila").Items.Count));
                Select(m, "RosterFila", 1);
                Assert.Equal(1, Harness.OnUI(() => Ctl<ComboBox>(m, "RosterFila").Items.Count));
                Assert.Equal(0, Index(m, "RosterFila"));
                Assert.Equal(16, Index(m, "Casilla7"));
                Save(m, path, f);
            });
        }

        [Fact]
        public void CountChangesResizeTheFileToWholeBlocks()
        {
            // Songs 3 -> 5, maps 8 -> 13, roster slots 9 -> 10: the count is written at 0, the
            // file grows to the header plus 4 (or 36) bytes an entry, rounded up to 16, new
            // entries zero, and the page is read again.
            byte[] songs = new byte[32], maps = new byte[48], roster = Roster(9);
            Put(songs, 0, 3); Put(songs, 16, 2); Put(maps, 0, 8); Put(maps, 16, 6);
            string dir = Harness.TempDir();
            var m = Harness.NewMainCode();
            try
            {
                foreach (var c in new[] { Tuple.Create("15_songs_order.dat", songs, "TabPage_Songs", "SongsTotal", "5", "Song_ChangeAmount", 48),
                                          Tuple.Create("17_map_select_order.dat", maps, "TabPage_Maps", "MapsAmount", "13", "button12", 80),
                                          Tuple.Create("14_chara_order.dat", roster, "TabPage_Roster", "RosterCasillasTotales", "10", "button1", 384) })
                {
                    string path = Path.Combine(dir, c.Item1);
                    File.WriteAllBytes(path, c.Item2);
                    Open(m, path, c.Item3);
                    SetText(m, c.Item4, c.Item5);
                    Harness.OnUI(() => Ctl<Button>(m, c.Item6).PerformClick());
                    byte[] expected = new byte[c.Item7];
                    c.Item2.CopyTo(expected, 0);
                    Put(expected, 0, int.Parse(c.Item5));
                    Save(m, path, expected);
                }
                Assert.Equal(5, Harness.OnUI(() => Ctl<ListBox>(m, "songTextList").Items.Count));
                Assert.Equal(3, Harness.OnUI(() => Ctl<ComboBox>(m, "MapRowSelector").Items.Count));
                Assert.Equal(2, Harness.OnUI(() => Ctl<ComboBox>(m, "RosterFila").Items.Count));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        /// <summary>The character order file (one 4-byte character id per position).</summary>
        static byte[] Order(params int[] firstIds)
        {
            byte[] f = new byte[163 * 4];
            for (int i = 0; i < 163; i++) Put(f, 4 * i, i < firstIds.Length ? firstIds[i] : i);
            return f;
        }

        [Fact]
        public void RosterReferencePage()
        {
            byte[] f = Order(4, 9, 2);
            string path = Write(f, "16_chara_order.dat", "collection");
            Run(path, "TabPage_RosterCRF", m =>
            {
                string[] names = File.ReadAllLines("resource/txt/characters.txt");
                Assert.Equal(names[9], Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[1].Text));
                Assert.False(Harness.OnUI(() => Ctl<Control>(m, "CR_TextID").Enabled));
                Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[1].Selected = true);
                Assert.Equal(9, Index(m, "ReferencePJ"));
                Select(m, "ReferencePJ", 50);
                Assert.Equal(names[50], Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[1].Text));
                Put(f, 4, 50);
                Save(m, path, f);
            });
        }

        [Fact]
        public void RosterReferenceInWiiByteOrder()
        {
            // Wii files hold their ints most significant byte first; the list and the selected
            // row's box must both read them so, and the edit is written back the same way.
            byte[] f = Order(4, 9, 2);
            for (int i = 0; i < f.Length; i += 4) Array.Reverse(f, i, 4);
            string path = Write(f, "16_chara_order.dat", "ref");
            var m = Harness.NewMainCode();
            try
            {
                Settings._WiiMode = true;
                Open(m, path, "TabPage_RosterCRF");
                Assert.Equal(File.ReadAllLines("resource/txt/characters.txt")[9], Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[1].Text));
                Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[1].Selected = true);
                Assert.Equal(9, Index(m, "ReferencePJ"));
                Select(m, "ReferencePJ", 50);
                f[4] = 0; f[7] = 50;
                Save(m, path, f);
            }
            finally { Settings._WiiMode = false; Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void ChichiCommentIdAndSlotFiles()
        {
            // Both files hold one 4-byte value per roster position and need the order file beside
            // them; each enables only its own control.
            string dir = Harness.TempDir();
            File.WriteAllBytes(Path.Combine(dir, "16_character_select_order.dat"), Order(4, 9, 2));
            byte[] id = new byte[163 * 4], slot = new byte[163 * 4];
            Put(id, 8, 6); Put(slot, 8, 3);
            string idPath = Path.Combine(dir, "25_chichi_comment_id_param.dat"), slotPath = Path.Combine(dir, "27_chichi_comment_slot_param.dat");
            File.WriteAllBytes(idPath, id);
            File.WriteAllBytes(slotPath, slot);
            Run(idPath, "TabPage_RosterCRF", m =>
            {
                Assert.Equal("25_chichi_comment_id_param.dat", Text(m, "CRF_File"));
                Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[2].Selected = true);
                Assert.Equal(new[] { 2, 6 }, new[] { Index(m, "ReferencePJ"), Index(m, "CR_TextID") });
                Assert.Equal("3", Text(m, "CR_TextAmount"));
                Select(m, "CR_TextID", 11);
                Put(id, 8, 11);
                Save(m, idPath, id);

                Open(m, slotPath, "TabPage_RosterCRF");
                Assert.True(Harness.OnUI(() => Ctl<Control>(m, "CR_TextAmount").Enabled && !Ctl<Control>(m, "CR_TextID").Enabled));
                Harness.OnUI(() => Ctl<ListView>(m, "listView1").Items[2].Selected = true);
                SetText(m, "CR_TextAmount", "7");
                Put(slot, 8, 7);
                Save(m, slotPath, slot);
            });
        }

        [Fact]
        public void ChichiAnimPage()
        {
            // One 4-byte mood per comment (0 normal, 1 angry); the text comes from the pack beside
            // it: offsets from byte 40, UTF-16 strings.
            byte[] f = new byte[40];
            Put(f, 4, 1);
            string path = Write(f, "26_chichi_comment_anim.dat");
            string dir = Path.GetDirectoryName(path);
            byte[] text = System.Text.Encoding.Unicode.GetBytes("Hi");
            byte[] pak = new byte[84 + text.Length];
            for (int i = 0; i <= 10; i++) Put(pak, 40 + 4 * i, i == 0 ? 84 : 84 + text.Length);
            text.CopyTo(pak, 84);
            File.WriteAllBytes(Path.Combine(dir, "20_chichi_text.pak"), pak);
            Run(path, "TabPage_CRFChichi", m =>
            {
                Assert.True(Harness.OnUI(() => Ctl<RadioButton>(m, "chichi_Normal").Checked));
                Assert.Equal("Hi", Text(m, "chichi_TextBox"));
                Select(m, "chichi_SelectText", 1);
                Assert.True(Harness.OnUI(() => Ctl<RadioButton>(m, "chichi_Angry").Checked));
                Select(m, "chichi_SelectText", 2);
                Harness.OnUI(() => Ctl<RadioButton>(m, "chichi_Angry").Checked = true);
                Put(f, 8, 1);
                Save(m, path, f);
            });
        }

        [Fact]
        public void HKBParamPage()
        {
            // 16 bytes per character: health, ki (20000 a bar), blast count at 12.
            byte[] f = new byte[32];
            Put(f, 0, 45000); Put(f, 4, 60000); Put(f, 12, 2); Put(f, 16, 30000);
            string path = Write(f, "007_common_character_param.dat");
            Run(path, "TabPage_HKBParam", m =>
            {
                Assert.Equal("45000", Text(m, "HealthBars"));
                Assert.Equal(new[] { 3, 2 }, new[] { Index(m, "SelectKiBar"), Index(m, "BlastNumber") });
                Select(m, "HKBCharaSel", 1);
                Assert.Equal("30000", Text(m, "HealthBars"));
                Select(m, "SelectKiBar", 2);
                Put(f, 20, 40000);
                Save(m, path, f);
            });
        }

        [Fact]
        public void CharaParamPage()
        {
            // 60 bytes per character: two ints, four shorts, EZ prices from 16, restrictions at 44.
            byte[] f = new byte[128];
            Put(f, 0, 100); Put(f, 4, 200); Put16(f, 8, 1); Put(f, 16, 500); f[44] = 255; f[45] = 255; f[46] = 255; f[47] = 255;
            string path = Write(f, "00_chara_param.dat");
            Run(path, "TabPage_CNF3", m =>
            {
                Assert.Equal(new[] { "100", "200", "500" }, new[] { Text(m, "CNF3_00"), Text(m, "CNF3_04"), Text(m, "PriceEZ1") });
                Assert.Equal(162, Index(m, "RestrictionBox1"));
                SetText(m, "PriceEZ3", "777");
                // A restriction: an id, then the last entry, which stands for none (255).
                Select(m, "RestrictionBox2", 12);
                Assert.Equal(12, (int)File.ReadAllBytes(Harness.Get<string>(m, "OpenedTempFile"))[45]);
                Select(m, "RestrictionBox2", 162);
                Put(f, 24, 777);
                Save(m, path, f);
            });
        }

        [Fact]
        public void ProgressPage()
        {
            // 16 bytes per character: health, ki, EZ slots and costumes as bytes, two flag
            // bytes, four restriction bytes (255 none).
            byte[] f = new byte[32];
            Put(f, 0, 50000); Put(f, 4, 40000); f[8] = 3; f[9] = 2; f[10] = 0x81; f[12] = 7; f[13] = 255; f[14] = 255; f[15] = 255;
            string path = Write(f, "progress_chara_param.dat");
            Run(path, "TabPage_Progress", m =>
            {
                Assert.Equal("50000", Text(m, "Progress_HealthBox"));
                Assert.Equal(new[] { 2, 3, 2, 7, 162 }, new[] { "Progress_KiBars", "Progress_EZSlots", "Progress_Costumes", "Progress_Restr1", "Progress_Restr2" }.Select(x => Index(m, x)));
                Assert.True(Harness.OnUI(() => Ctl<CheckBox>(m, "Progress_0x0A_H").Checked));
                Select(m, "Progress_Restr1", 162);
                f[12] = 255;
                Save(m, path, f);
            });
        }

        [Fact]
        public void MissionPage100Missions()
        {
            // 100-mission mode: 0x34-byte records; limit and DP are read and written.
            byte[] f = new byte[2 * 0x34];
            int r = 0x34;
            f[r] = 2; Put(f, r + 4, 1); f[r + 8] = 4; Put(f, r + 12, 5); Put(f, r + 16, 998); Put(f, r + 20, 77); Put(f, r + 24, 6); Put(f, r + 28, 3);
            Put(f, 16, 998); Put(f, 12, 998);
            string path = Write(f, "09_mission_param.dat");
            Run(path, "TabPage_MissionMain", m =>
            {
                Assert.Equal(100, Harness.OnUI(() => Ctl<ComboBox>(m, "MisionSelectBox").Items.Count));
                Select(m, "MisionSelectBox", 1);
                Assert.Equal(new[] { 2, 1, 4, 5, 23, 6, 3 }, new[] { "MisionRefereeBox", "MisionByte04", "MisionTimeBox", "MisionMapBox", "MisionSongBox", "MisionLimitBox", "MisionDPBox" }.Select(x => Index(m, x)));
                Assert.Equal("77", Text(m, "MisionByte14"));
                Select(m, "MisionDPBox", 1);
                // The last map is "none", stored as 998.
                Select(m, "MisionMapBox", 38);
                Put(f, r + 28, 1); Put(f, r + 12, 998);
                Save(m, path, f);
            });
        }

        [Fact]
        public void MissionPageRanking()
        {
            // Ranking mode: 0x1C-byte records, 99 missions; limit and DP are off and never written.
            byte[] f = new byte[0x1C * 3 + 4];
            Put(f, 0x1C + 12, 7); Put(f, 0x1C + 16, 4);
            string path = Write(f, "07_rank_param.dat");
            Run(path, "TabPage_MissionMain", m =>
            {
                Assert.Equal(99, Harness.OnUI(() => Ctl<ComboBox>(m, "MisionSelectBox").Items.Count));
                Assert.False(Harness.OnUI(() => Ctl<Control>(m, "MisionLimitBox").Enabled || Ctl<Control>(m, "MisionDPBox").Enabled));
                Select(m, "MisionSelectBox", 1);
                Assert.Equal(new[] { 7, 4 }, new[] { Index(m, "MisionMapBox"), Index(m, "MisionSongBox") });
                Select(m, "MisionSongBox", 11);
                Select(m, "MisionLimitBox", 3);
                Put(f, 0x1C + 16, 11);
                Save(m, path, f);
            });
        }

        [Fact]
        public void TournamentPage()
        {
            // 100 bytes per difficulty, 20 per battle: difficulty int, then eight item shorts;
            // ids past 351 show as the last entry (Blank). Opened from the command line, and
            // saved once with Save As.
            byte[] f = new byte[300];
            Put(f, 0, 4); Put16(f, 4, 12); Put16(f, 6, 400);
            Put(f, 140, 2); Put16(f, 144, 33);
            string path = Write(f, "30_opponent_param.dat", "tour");
            var m = Harness.NewMainCode(path);
            try
            {
                Assert.Equal("File Loaded Successfully", Harness.Messages.Last());
                Assert.Equal("TabPage_Tournament", Harness.OnUI(() => Ctl<TabControl>(m, "TabControlManager").SelectedTab.Name));
                Assert.Equal("tour", Text(m, "TourOpFile"));
                Assert.Equal("4", Text(m, "TourOpDif"));
                Assert.Equal(new[] { 12, 350 }, new[] { Index(m, "TourOpItem1"), Index(m, "TourOpItem2") });
                Select(m, "TourDif", 1);
                Select(m, "TourOpBattle", 2);
                Assert.Equal(33, Index(m, "TourOpItem1"));
                SetText(m, "TourOpDif", "3");
                f[140] = 3;
                Save(m, path, f);

                string copy = Path.Combine(Path.GetDirectoryName(path), "copy.dat");
                SetText(m, "TourOpDif", "5");
                // Mono's save dialog starts in the desktop folder and refuses to work when it is
                // missing (its error box opens inside the harness's answer and is never answered).
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                Harness.AnswerNextDialog(copy);
                Harness.Messages.Clear();
                Harness.Call(m, "SaveNewFile", null, null);
                Assert.Equal(new[] { "Saved Successfully" }, Harness.Messages);
                byte[] saved = (byte[])f.Clone();
                saved[140] = 5;
                Assert.Equal(saved, File.ReadAllBytes(copy));
                Assert.Equal(f, File.ReadAllBytes(path));
                // Later quick saves go to the new copy.
                Assert.Equal(copy, Harness.Get<string>(m, "OpenedFile"));
            }
            finally { Harness.OnUI(() => m.Close()); }
        }

        [Fact]
        public void TourUnlockPage()
        {
            // 100 bytes per tournament: four ints, then per-difficulty ints (4 apart) from 0x10,
            // 0x1C and five list ids from 0x28 (-1 = the last entry).
            byte[] f = new byte[500];
            Put(f, 0, 9); Put(f, 0x10, 250); Put(f, 0x28, 5); Put(f, 0x34, -1);
            Put(f, 100 + 0x10 + 8, 900);
            string path = Write(f, "40_unlock_item_param.dat");
            Run(path, "TabPage_TourUnlock", m =>
            {
                Assert.Equal(new[] { "9", "250" }, new[] { Text(m, "UnlockItem_Byte00"), Text(m, "UnlockItem_Byte10") });
                Assert.Equal(new[] { 5, 162 }, new[] { Index(m, "UnlockItem_Byte28"), Index(m, "UnlockItem_Byte34") });
                Select(m, "UnlockItemTourSelect", 1);
                Select(m, "UnlockItemTourDif", 2);
                Assert.Equal("900", Text(m, "UnlockItem_Byte10"));
                int last = Harness.OnUI(() => Ctl<ComboBox>(m, "UnlockItem_Byte58").Items.Count - 1);
                Select(m, "UnlockItem_Byte58", last);
                Put(f, 100 + 8 + 0x58, -1);
                Save(m, path, f);
            });
        }
    }
}
