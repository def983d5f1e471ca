using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// The sound page: a .snd bank (Vers, Head at 0x10, Vagi at 0x50) with its raw ADPCM data in
    /// a file beside it, opened, played, extracted, converted, imported and saved.
    /// </summary>
    public class SoundTests
    {
        // Sound 0: one block of predictor 0, shift 0 (samples 1, 7, -1, -8 and at its end 0, 1, all
        // times 4096) and one of predictor 1, shift 12 with zero nibbles, where the last sample
        // fades by 60/64 each step. Sound 1: three blocks of anything.
        static readonly byte[] Sound0 = new byte[32], Sound1 = Enumerable.Repeat((byte)0x22, 48).ToArray();

        static SoundTests() { Sound0[2] = 0x71; Sound0[3] = 0x8F; Sound0[15] = 0x10; Sound0[16] = 0x1C; }

        MainCode m = Harness.NewMainCode();
        string dir, snd, raw;

        // 44100 does not fit a signed 16-bit number, so it shows whether the rate is read unsigned.
        static readonly int[] Rates = { 44100, 22050 };

        static void Put(byte[] b, int at, string s) => Encoding.ASCII.GetBytes(s).CopyTo(b, at);
        static void Put(byte[] b, int at, int v) => BitConverter.GetBytes(v).CopyTo(b, at);
        static int Int(byte[] b, int at) => BitConverter.ToInt32(b, at);
        static int BigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        /// <summary>The bank's header file: record i sits at 0x50 + 16 + 4n + 8i.</summary>
        static byte[] Bank(int[] sizes, int[] rates, bool[] loops)
        {
            int n = sizes.Length;
            var b = new byte[0x50 + 16 + n * 12];
            Put(b, 0, "IECSsreV"); Put(b, 8, 0x10);
            Put(b, 0x10, "IECSdaeH"); Put(b, 0x20, sizes.Sum()); Put(b, 0x30, 0x50);
            Put(b, 0x50, "IECSigaV"); Put(b, 0x5C, n - 1);
            for (int i = 0, pos = 0; i < n; pos += sizes[i], i++)
            {
                int rec = 16 + n * 4 + i * 8;
                Put(b, 0x50 + 16 + i * 4, rec);
                Put(b, 0x50 + rec, pos);
                b[0x50 + rec + 4] = (byte)rates[i]; b[0x50 + rec + 5] = (byte)(rates[i] >> 8);
                b[0x50 + rec + 6] = (byte)(loops[i] ? 1 : 0);
            }
            return b;
        }

        /// <summary>
        /// Writes the bank and its raw data into a new folder and opens the bank. The program takes
        /// the raw data from the first file Directory.GetFiles lists in that folder, which on Linux
        /// is the file system's order, so the raw file is written under new names until it is
        /// listed first.
        /// </summary>
        void OpenBank(byte[] header, byte[] body)
        {
            dir = Harness.TempDir();
            snd = Path.Combine(dir, "bank.snd");
            File.WriteAllBytes(snd, header);
            for (int k = 0; raw == null || Directory.GetFiles(dir)[0] != raw; k++)
            {
                if (raw != null) File.Delete(raw);
                raw = Path.Combine(dir, k + ".raw");
                File.WriteAllBytes(raw, body);
            }
            Harness.Open(m, snd);
        }

        void OpenTwoSounds() => OpenBank(Bank(new[] { 32, 48 }, Rates, new[] { false, true }), Sound0.Concat(Sound1).ToArray());

        T Control<T>(string name) => Harness.Get<T>(m, name);

        void Select(int i) => Harness.OnUI(() => Control<ListBox>("AudioSelector").SelectedIndex = i);

        /// <summary>A .vag as the page writes it: 48-byte header, big-endian rate at 16, data.</summary>
        static byte[] Vag(int rate, byte[] data)
        {
            var v = new byte[48 + data.Length];
            Put(v, 0, "VAGp");
            v[16] = (byte)(rate >> 24); v[17] = (byte)(rate >> 16); v[18] = (byte)(rate >> 8); v[19] = (byte)rate;
            data.CopyTo(v, 48);
            return v;
        }

        static short[] Samples(string wav)
        {
            byte[] w = File.ReadAllBytes(wav);
            return Enumerable.Range(0, (w.Length - 44) / 2).Select(i => BitConverter.ToInt16(w, 44 + i * 2)).ToArray();
        }

        [Fact]
        public void OpenListsEverySoundWithItsRateLoopAndLength()
        {
            OpenTwoSounds();
            Assert.Equal(new[] { "000. 0. Audio1", "001. 1. Audio2" }, Control<ListBox>("AudioSelector").Items.Cast<string>());
            foreach (int i in new[] { 1, 0 })
            {
                Select(i);
                Assert.Equal(Rates[i].ToString(), Control<TextBox>("AudioFQBox").Text);
                Assert.Equal(i == 1, Control<CheckBox>("AudioLoop").Checked);
                Assert.Equal((i == 0 ? 32 : 48).ToString(), Control<TextBox>("AudioLengthBox").Text);
            }
        }

        [Fact]
        public void BankOf57SoundsTakesTheClipNamesFromTheResource()
        {
            var ones = Enumerable.Repeat(16, 57).ToArray();
            OpenBank(Bank(ones, Enumerable.Repeat(22050, 57).ToArray(), new bool[57]), new byte[57 * 16]);
            Assert.Equal("056. clip_56", Control<ListBox>("AudioSelector").Items[56]);
        }

        [Theory]
        [InlineData(0, "SCEIVers Identifier not found")]
        [InlineData(0x10, "SCEIHead Identifier not found")]
        [InlineData(0x50, "SCEIVagi Identifier not found")]
        public void BankWithoutAMagicIsRefused(int magicAt, string message)
        {
            byte[] header = Bank(new[] { 32, 48 }, Rates, new[] { false, true });
            header[magicAt] = (byte)'X';
            OpenBank(header, Sound0.Concat(Sound1).ToArray());
            Assert.Contains(message, Harness.Messages);
            Assert.Empty(Control<ListBox>("AudioSelector").Items);
        }

        [Fact]
        public void ExtractWritesTheSelectedSoundAsVag()
        {
            OpenTwoSounds();
            Select(1);
            string vag = Path.Combine(Harness.TempDir(), "one.vag");
            Harness.AnswerNextDialog(vag);
            Harness.Call(m, "ExtractAudio", null, EventArgs.Empty);
            byte[] v = File.ReadAllBytes(vag);
            Assert.Equal("VAGp", Encoding.ASCII.GetString(v, 0, 4));
            Assert.Equal(48 - 16, BigEndian(v, 12));
            Assert.Equal(22050, BigEndian(v, 16));
            Assert.Equal(Sound1, v.Skip(48));
        }

        [Fact]
        public void ExtractAllAndConvertAllFillTheADPCMAudioFolder()
        {
            OpenTwoSounds();
            Harness.Call(m, "ExtractAllAudios", null, EventArgs.Empty);
            // A second run finds the .wav files of the first and replaces them.
            Harness.Call(m, "ConvertAll2Wav", null, EventArgs.Empty);
            Harness.Call(m, "ConvertAll2Wav", null, EventArgs.Empty);
            string outDir = Path.Combine(dir, "ADPCM Audio");
            Assert.Equal(Sound0, File.ReadAllBytes(Path.Combine(outDir, "000.vag")).Skip(48));
            Assert.Equal(44100, BigEndian(File.ReadAllBytes(Path.Combine(outDir, "000.vag")), 16));
            Assert.Equal(Sound1, File.ReadAllBytes(Path.Combine(outDir, "001.vag")).Skip(48));
            Assert.Equal(22050, Int(File.ReadAllBytes(Path.Combine(outDir, "001.wav")), 24));
            Assert.Equal(3 * 28, Samples(Path.Combine(outDir, "001.wav")).Length);
        }

        /// <summary>
        /// P on the sound page extracts the selection, has tools/vag2wav.exe decode it and hands the
        /// .wav to the player. This machine may have no sound device; the player is reached anyway.
        /// </summary>
        [Fact]
        public void PlayDecodesTheSelectedSoundIntoPcm()
        {
            OpenTwoSounds();
            Harness.Call(m, "ProcessCmdKey", new Message(), Keys.P);
            string wav = Path.GetTempPath() + "bt3vag.wav";
            Assert.Equal(wav, Harness.Get<System.Media.SoundPlayer>(m, "splayer").SoundLocation);
            Assert.Equal(44100, Int(File.ReadAllBytes(wav), 24));
            short[] s = Samples(wav);
            Assert.Equal(new short[] { 4096, 28672, -4096, -32768, 0 }, s.Take(5));
            Assert.Equal(new short[] { 0, 4096, 3840, 3600, 3375 }, s.Skip(26).Take(5));
        }

        /// <summary>
        /// Importing over sound 0 a longer, same-size or shorter sound: the raw data is spliced,
        /// sound 1's record and the body total move by the difference, and Save keeps both files.
        /// </summary>
        [Theory]
        [InlineData(48)]
        [InlineData(32)]
        [InlineData(16)]
        public void ImportReplacesTheSoundAndSurvivesSave(int size)
        {
            OpenTwoSounds();
            byte[] data = Enumerable.Range(0, size).Select(i => (byte)(i + 1)).ToArray();
            string vag = Path.Combine(Harness.TempDir(), "new.vag");
            File.WriteAllBytes(vag, Vag(24000, data));
            Select(0);
            Harness.AnswerNextDialog(vag);
            Harness.Call(m, "ImportAudio", null, EventArgs.Empty);
            Assert.Equal("24000", Control<TextBox>("AudioFQBox").Text);
            Assert.Equal(size.ToString(), Control<TextBox>("AudioLengthBox").Text);
            Harness.Call(m, "QuickSaveFile", null, EventArgs.Empty);
            byte[] h = File.ReadAllBytes(snd);
            Assert.Equal(data.Concat(Sound1), File.ReadAllBytes(raw));
            Assert.Equal(24000, BitConverter.ToUInt16(h, 0x50 + 24 + 4));
            Assert.Equal(size, Int(h, 0x50 + 32));
            Assert.Equal(size + 48, Int(h, 0x20));
        }

        [Fact]
        public void ImportAllTakesEachNumberedVagFromTheFolder()
        {
            OpenTwoSounds();
            string folder = Harness.TempDir();
            File.WriteAllBytes(Path.Combine(folder, "001.vag"), Vag(22050, Sound0));
            Harness.AnswerNextDialog(folder);
            Harness.Call(m, "ImportAllAudios", null, EventArgs.Empty);
            Assert.Contains("Sound Files Imported Successfully", Harness.Messages);
            Assert.Equal(Sound0.Concat(Sound0), File.ReadAllBytes(Path.GetTempPath() + "VAGTemp.bt3"));
        }

        /// <summary>The loop box writes the record's loop byte; Save As asks for both files.</summary>
        [Fact]
        public void LoopChangeIsKeptBySaveAs()
        {
            OpenTwoSounds();
            Select(1);
            Harness.OnUI(() => Control<CheckBox>("AudioLoop").Checked = false);
            string to = Harness.TempDir(), newSnd = Path.Combine(to, "copy.snd"), newRaw = Path.Combine(to, "copy.raw");
            Harness.AnswerNextDialog(newSnd);
            Harness.AnswerNextDialog(newRaw);
            Harness.Call(m, "SaveNewFile", null, EventArgs.Empty);
            Assert.Equal(0, File.ReadAllBytes(newSnd)[0x50 + 32 + 6]);
            Assert.Equal(Sound0.Concat(Sound1), File.ReadAllBytes(newRaw));
        }
    }
}
