using System;

namespace Packing_Tool
{
    /// <summary>
    /// Byte pair encoding, the codec of the .cpak, .cdbt and .canm files (quickbms.comprimir and
    /// descomprimir write and read the 8-byte header around it). The data is cut into blocks, and
    /// each block is a pair table, a big-endian 16-bit count of coded bytes and those bytes. A code
    /// stands for its own byte value, or for a pair of two other codes when the table gives it one.
    /// Both callers pass false for the last argument, and this coding has no variant for it to
    /// choose, so it is not read.
    /// </summary>
    static class BPE
    {
        // At most 5000 bytes and 200 distinct byte values go into one block, so at least 56 codes
        // are free for pairs. A pair gets a code only when it occurs 3 times or more.
        const int BlockSize = 5000;
        const int MaxChars = 200;
        const int MinCount = 3;

        /// <summary>
        /// Returns the packed bytes, trimmed to their length. Data that doesn't shrink comes back
        /// a little longer than inLen, in a new array, since outBuf only holds inLen bytes.
        /// </summary>
        public static byte[] compress(byte[] input, int inLen, byte[] outBuf, int outLen, bool flag)
        {
            byte[] left = new byte[256], right = new byte[256], block = new byte[BlockSize];
            bool[] used = new bool[256];
            int[] count = new int[65536];
            int ip = 0, op = 0;
            void Put(int b)
            {
                if (op == outBuf.Length)
                {
                    Array.Resize(ref outBuf, outBuf.Length * 2 + 16);
                }
                outBuf[op++] = (byte)b;
            }
            void PutCode(int c)
            {
                Put(left[c]);
                if (left[c] != c)
                {
                    Put(right[c]);
                }
            }

            while (ip < inLen)
            {
                int size = 0, chars = 0;
                Array.Clear(used, 0, 256);
                while (size < BlockSize && ip < inLen && (chars < MaxChars || used[input[ip]]))
                {
                    if (!used[input[ip]])
                    {
                        used[input[ip]] = true;
                        chars++;
                    }
                    block[size++] = input[ip++];
                }
                for (int c = 0; c < 256; c++)
                {
                    left[c] = (byte)c;
                }

                // Each byte value the block doesn't use, from the top down, takes the most frequent
                // pair and replaces it in the block, until no pair is frequent enough.
                for (int code = 255; code >= 0; code--)
                {
                    if (used[code])
                    {
                        continue;
                    }
                    int best = 0, pair = 0;
                    for (int i = 0; i + 1 < size; i++)
                    {
                        int p = block[i] << 8 | block[i + 1];
                        if (++count[p] > best)
                        {
                            best = count[p];
                            pair = p;
                        }
                    }
                    for (int i = 0; i + 1 < size; i++)
                    {
                        count[block[i] << 8 | block[i + 1]] = 0;
                    }
                    if (best < MinCount)
                    {
                        break;
                    }
                    left[code] = (byte)(pair >> 8);
                    right[code] = (byte)pair;
                    int n = 0;
                    for (int i = 0; i < size; i++)
                    {
                        if (i + 1 < size && (block[i] << 8 | block[i + 1]) == pair)
                        {
                            block[n++] = (byte)code;
                            i++;
                        }
                        else
                        {
                            block[n++] = block[i];
                        }
                    }
                    size = n;
                }

                // Pair table: a byte over 127 skips (byte - 127) codes that stand for themselves and
                // is followed by the entry of the next code; a byte up to 127 is followed by the
                // entries of (byte + 1) codes. An entry is the left code, and the right code only
                // when the left one differs from the code itself.
                for (int c = 0; c < 256;)
                {
                    int run = 0;
                    while (c + run < 256 && run < 128 && left[c + run] == c + run)
                    {
                        run++;
                    }
                    if (run > 0)
                    {
                        Put(run + 127);
                        c += run;
                        if (c < 256)
                        {
                            PutCode(c++);
                        }
                        continue;
                    }
                    while (c + run < 256 && run < 128 && left[c + run] != c + run)
                    {
                        run++;
                    }
                    Put(run - 1);
                    for (; run > 0; run--)
                    {
                        PutCode(c++);
                    }
                }
                Put(size >> 8);
                Put(size & 0xFF);
                for (int i = 0; i < size; i++)
                {
                    Put(block[i]);
                }
            }

            byte[] packed = new byte[op];
            Array.Copy(outBuf, packed, op);
            return packed;
        }

        /// <summary>
        /// Expands inLen packed bytes into outBuf and returns it when it comes out exactly outLen
        /// bytes long. Anything that isn't such a stream gives null.
        /// </summary>
        public static byte[] decompress(byte[] input, int inLen, byte[] outBuf, int outLen, bool flag)
        {
            byte[] left = new byte[256], right = new byte[256];
            // A valid table nests at most 256 codes deep; a deeper stack means a loop in the table.
            byte[] stack = new byte[512];
            int ip = 0, op = 0;
            if (inLen > input.Length)
            {
                return null;
            }
            int Next() => ip < inLen ? input[ip++] : -1;

            while (ip < inLen)
            {
                for (int c = 0; c < 256; c++)
                {
                    left[c] = (byte)c;
                }
                for (int c = 0; c < 256;)
                {
                    int count = Next();
                    if (count < 0)
                    {
                        return null;
                    }
                    if (count > 127)
                    {
                        c += count - 127;
                        count = 0;
                        if (c == 256)
                        {
                            break;
                        }
                    }
                    for (; count >= 0; count--, c++)
                    {
                        int l = Next();
                        if (c >= 256 || l < 0)
                        {
                            return null;
                        }
                        left[c] = (byte)l;
                        if (l != c)
                        {
                            int r = Next();
                            if (r < 0)
                            {
                                return null;
                            }
                            right[c] = (byte)r;
                        }
                    }
                }

                int hi = Next(), lo = Next();
                if (lo < 0 || (hi << 8 | lo) > inLen - ip)
                {
                    return null;
                }
                int end = ip + (hi << 8 | lo), sp = 0;
                while (sp > 0 || ip < end)
                {
                    int c = sp > 0 ? stack[--sp] : input[ip++];
                    if (left[c] == c)
                    {
                        if (op == outLen)
                        {
                            return null;
                        }
                        outBuf[op++] = (byte)c;
                    }
                    else
                    {
                        if (sp + 2 > stack.Length)
                        {
                            return null;
                        }
                        stack[sp++] = right[c];
                        stack[sp++] = left[c];
                    }
                }
            }
            return op == outLen ? outBuf : null;
        }
    }
}
