using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Packing_Tool.Tests
{
    /// <summary>
    /// quickbms.comprimir / descomprimir over the BPE codec: the back end of every .cpak, .cdbt
    /// and .canm open and save.
    /// </summary>
    public class CompressionTests
    {
        [Fact]
        public void CompressedFileComesBackByteForByte()
        {
            string dir = TempDir();
            var q = new quickbms();
            // Text that packs well, over several 5000-byte blocks, and random bytes that grow when
            // packed (the codec then outgrows the buffer comprimir gives it).
            byte[] text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 900).Select(i => "Entry " + i % 37 + " = " + i * 7 + ";\r\n")));
            byte[] noise = new byte[3001];
            new Random(5).NextBytes(noise);
            foreach (var (name, data) in new[] { ("x.pak", text), ("y.dbt", noise) })
            {
                string plain = Path.Combine(dir, name);
                File.WriteAllBytes(plain, data);
                Assert.True(q.comprimir(plain));
                string packedFile = Path.Combine(dir, name.Replace(".", ".c"));
                byte[] file = File.ReadAllBytes(packedFile);
                int packed = BitConverter.ToInt32(file, 4);
                Assert.Equal(data.Length, BitConverter.ToInt32(file, 0));
                Assert.Equal(data == text, packed < data.Length);
                Assert.Equal((8 + packed + 15) / 16 * 16, file.Length);
                Assert.All(file.Skip(8 + packed), b => Assert.Equal(0, b));

                File.Delete(plain);
                Assert.True(q.descomprimir(packedFile, dir));
                Assert.Equal(data, File.ReadAllBytes(plain));
            }
        }

        [Fact]
        public void InvalidStreamMakesDescomprimirReturnFalse()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "x.cpak");
            var q = new quickbms();
            // A valid stream of "abababab", then the same with a wrong unpacked size, cut short, and
            // with codes 0 and 1 defined as pairs of each other (an endless expansion).
            byte[] good = { 0x00, 0x61, 0x62, 0xFF, 0x81, 0xFD, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00 };
            Write(file, 8, good);
            Assert.True(q.descomprimir(file, dir));
            Assert.Equal("abababab", File.ReadAllText(Path.Combine(dir, "x.pak")));
            File.Delete(Path.Combine(dir, "x.pak"));

            Write(file, 9, good);
            Assert.False(q.descomprimir(file, dir));
            Write(file, 8, good.Take(7).ToArray());
            Assert.False(q.descomprimir(file, dir));
            Write(file, 8, new byte[] { 0x01, 0x01, 0x00, 0x00, 0x01, 0xFF, 0x82, 0xFC, 0x00, 0x01, 0x00 });
            Assert.False(q.descomprimir(file, dir));
            Assert.False(File.Exists(Path.Combine(dir, "x.pak")));
        }

        static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pt-tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        // Header as comprimir writes it with _WiiMode off: unpacked size, packed size, payload.
        static void Write(string file, int unpacked, byte[] payload)
        {
            File.WriteAllBytes(file, BitConverter.GetBytes(unpacked).Concat(BitConverter.GetBytes(payload.Length)).Concat(payload).ToArray());
        }
    }
}
