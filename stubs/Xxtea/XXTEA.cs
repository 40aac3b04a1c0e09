/* Stand-in for the Xxtea byte-array wrapper: the XXTEA block cipher (Corrected Block TEA,
 * Wheeler & Needham) written from its published description. Data is read as little-endian
 * 32-bit words; Encrypt appends a word holding the plaintext length and Decrypt checks and strips
 * it (null when it does not fit). The key is padded with zeros or cut to 16 bytes. */
using System;

namespace Xxtea
{
    public static class XXTEA
    {
        private const uint Delta = 0x9E3779B9;

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            if (data == null || data.Length == 0) return data;
            uint[] v = ToWords(data, true);
            uint[] k = ToWords(FixKey(key), false);
            EncryptWords(v, k);
            return ToBytes(v, false);
        }

        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            if (data == null || data.Length == 0) return data;
            uint[] v = ToWords(data, false);
            uint[] k = ToWords(FixKey(key), false);
            DecryptWords(v, k);
            return ToBytes(v, true);
        }

        private static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ (int)e] ^ z));
        }

        private static void EncryptWords(uint[] v, uint[] k)
        {
            int n = v.Length;
            if (n < 2) return;
            int rounds = 6 + 52 / n;
            uint sum = 0;
            uint z = v[n - 1];
            uint y;
            while (rounds-- > 0)
            {
                sum += Delta;
                uint e = (sum >> 2) & 3;
                int p;
                for (p = 0; p < n - 1; p++)
                {
                    y = v[p + 1];
                    z = v[p] += MX(sum, y, z, p, e, k);
                }
                y = v[0];
                z = v[n - 1] += MX(sum, y, z, p, e, k);
            }
        }

        private static void DecryptWords(uint[] v, uint[] k)
        {
            int n = v.Length;
            if (n < 2) return;
            int rounds = 6 + 52 / n;
            uint sum = unchecked((uint)rounds * Delta);
            uint y = v[0];
            uint z;
            while (rounds-- > 0)
            {
                uint e = (sum >> 2) & 3;
                int p;
                for (p = n - 1; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] -= MX(sum, y, z, p, e, k);
                }
                z = v[n - 1];
                y = v[0] -= MX(sum, y, z, p, e, k);
                sum -= Delta;
            }
        }

        private static byte[] FixKey(byte[] key)
        {
            if (key != null && key.Length == 16) return key;
            var fixedKey = new byte[16];
            if (key != null) Array.Copy(key, fixedKey, Math.Min(key.Length, 16));
            return fixedKey;
        }

        /// <summary>Little-endian words, the last one padded with zeros; optionally one more word holding the byte length.</summary>
        private static uint[] ToWords(byte[] data, bool includeLength)
        {
            int n = (data.Length + 3) / 4;
            uint[] words = new uint[includeLength ? n + 1 : n];
            for (int i = 0; i < data.Length; i++)
            {
                words[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            }
            if (includeLength) words[n] = (uint)data.Length;
            return words;
        }

        /// <summary>Bytes of the words; with includeLength the last word gives the byte count, or null if it cannot be right.</summary>
        private static byte[] ToBytes(uint[] words, bool includeLength)
        {
            int n = words.Length << 2;
            if (includeLength)
            {
                if (words.Length == 0) return null;
                long m = words[words.Length - 1];
                n -= 4;
                if (m < n - 3 || m > n) return null;
                n = (int)m;
            }
            var bytes = new byte[n];
            for (int i = 0; i < n; i++)
            {
                bytes[i] = (byte)(words[i >> 2] >> ((i & 3) << 3));
            }
            return bytes;
        }
    }
}
