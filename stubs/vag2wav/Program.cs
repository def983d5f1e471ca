// Stand-in for the outside vag2wav tool, which cannot be had. Usage: vag2wav in.vag out.wav
// It reads a .vag (48-byte header, sample rate big-endian at 16, PS-ADPCM data from 48 on) and
// decodes the PS-ADPCM (Sony VAG) blocks into a mono 16-bit PCM .wav at that rate.
using System;
using System.IO;

namespace vag2wav
{
    static class Program
    {
        // Predictor coefficients of PS-ADPCM, in 64ths.
        static readonly int[,] Filter = { { 0, 0 }, { 60, 0 }, { 115, -52 }, { 98, -55 }, { 122, -60 } };

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: vag2wav in.vag out.wav");
                return 1;
            }
            byte[] vag = File.ReadAllBytes(args[0]);
            int rate = (vag[16] << 24) | (vag[17] << 16) | (vag[18] << 8) | vag[19];

            // Every 16-byte block: predictor and shift, flags, then 28 samples as 4-bit nibbles,
            // low nibble first. Flags 7 marks the end of the sound.
            MemoryStream pcm = new MemoryStream();
            int s1 = 0, s2 = 0;
            for (int b = 48; b + 16 <= vag.Length; b += 16)
            {
                int predictor = vag[b] >> 4;
                int shift = vag[b] & 0x0F;
                if (vag[b + 1] == 7) break;
                if (predictor > 4) predictor = 0;
                for (int i = 0; i < 28; i++)
                {
                    int nibble = (vag[b + 2 + i / 2] >> ((i & 1) * 4)) & 0x0F;
                    int sample = ((short)(nibble << 12)) >> shift;
                    sample += (s1 * Filter[predictor, 0] + s2 * Filter[predictor, 1] + 32) >> 6;
                    if (sample > short.MaxValue) sample = short.MaxValue;
                    if (sample < short.MinValue) sample = short.MinValue;
                    s2 = s1;
                    s1 = sample;
                    pcm.WriteByte((byte)sample);
                    pcm.WriteByte((byte)(sample >> 8));
                }
            }

            using (BinaryWriter wav = new BinaryWriter(File.Create(args[1])))
            {
                wav.Write(new[] { 'R', 'I', 'F', 'F' });
                wav.Write((int)(36 + pcm.Length));
                wav.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                wav.Write(16);
                wav.Write((short)1);        // PCM
                wav.Write((short)1);        // mono
                wav.Write(rate);
                wav.Write(rate * 2);        // bytes per second
                wav.Write((short)2);        // block align
                wav.Write((short)16);       // bits per sample
                wav.Write(new[] { 'd', 'a', 't', 'a' });
                wav.Write((int)pcm.Length);
                pcm.WriteTo(wav.BaseStream);
            }
            return 0;
        }
    }
}
