// Stand-in for the body-scanning web service: writes the ".tgs" model file, the exact inverse of
// the reader in src/Tgscoverter.cs.
// File: "tgs0", UInt16 version 1, Int32 header length (34), Int32 data length (zlib length + 32),
// 20 reserved bytes, IV1 (offset 34), IV2 (offset 50), then the zlib stream in chunks of 128
// bytes, each chunk encrypted on its own with AES-128-CBC without padding (even chunks key 1 and
// IV1, odd chunks key 2 and IV2), its first byte stored XOR 0xDA and its second XOR the stored
// first byte. The reader writes out all of a chunk while (k+1)*128 < data length, and of the
// last chunk data length - 128k - 32 bytes, so the last chunk must carry 0..96 zlib bytes.
// The zlib payload: records of 00 00 3D 02, a type byte ('v' or 'f'), UInt32 n, a base item
// (3 floats or 3 Int32) that is itself the first item, then n items as Int16 deltas from the
// base (in 1/100 for 'v'); anything after the last record that does not start with the marker
// ends the reading.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace ScanService
{
    public static class TgsWriter
    {
        static readonly byte[] Key1 = Encoding.ASCII.GetBytes("KEY1_PLACEHOLDER");
        static readonly byte[] Key2 = Encoding.ASCII.GetBytes("KEY2_PLACEHOLDER");
        const int Chunk = 128, HeaderLength = 34;

        public static byte[] Write(IList<double[]> vertices, IList<int[]> faces)
        {
            var v = new List<long[]>();
            foreach (var p in vertices) v.Add(new[] { (long)Math.Round(p[0] * 100), (long)Math.Round(p[1] * 100), (long)Math.Round(p[2] * 100) });
            var f = new List<long[]>();
            foreach (var t in faces) f.Add(new long[] { t[0], t[1], t[2] });
            // A zlib length whose last chunk would hold 97..127 bytes cannot be written, so a few
            // trailing bytes that the reader skips are added until it fits.
            for (int pad = 0; ; pad = pad == 0 ? 4 : pad + 1)
            {
                byte[] z = Zlib(Payload(v, f, pad));
                if (z.Length % Chunk <= 96) return Encrypt(z);
            }
        }

        static byte[] Payload(List<long[]> v, List<long[]> f, int pad)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            Records(w, 'v', v);
            Records(w, 'f', f);
            for (int i = 0; i < pad; i++) w.Write((byte)(i == 0 ? 0xFF : (i * 167 + 13) & 0xFF));
            w.Flush();
            return ms.ToArray();
        }

        static void Records(BinaryWriter w, char type, List<long[]> items)
        {
            for (int i = 0; i < items.Count;)
            {
                long[] b = items[i];
                int n = 1;
                while (i + n < items.Count && Fits(items[i + n], b)) n++;
                w.Write(new byte[] { 0x00, 0x00, 0x3D, 0x02 });
                w.Write((byte)type);
                w.Write((uint)(n - 1));
                foreach (long c in b)
                {
                    if (type == 'v') w.Write((float)(c / 100.0));
                    else w.Write((int)c);
                }
                for (int j = 1; j < n; j++)
                    for (int m = 0; m < 3; m++) w.Write((short)(items[i + j][m] - b[m]));
                i += n;
            }
        }

        static bool Fits(long[] item, long[] b)
        {
            for (int m = 0; m < 3; m++)
                if (Math.Abs(item[m] - b[m]) > short.MaxValue) return false;
            return true;
        }

        static byte[] Zlib(byte[] data)
        {
            var ms = new MemoryStream();
            using (var z = new ZLibStream(ms, CompressionLevel.Optimal)) z.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        static byte[] Encrypt(byte[] z)
        {
            int p = z.Length;
            // Whole 16-byte blocks; when the zlib data ends on a chunk boundary one empty block follows.
            int total = p % Chunk == 0 ? p + 16 : (p + 15) / 16 * 16;
            var plain = new byte[total];
            Array.Copy(z, plain, p);
            byte[] iv1 = RandomNumberGenerator.GetBytes(16), iv2 = RandomNumberGenerator.GetBytes(16);

            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("tgs0"));
            w.Write((ushort)1);
            w.Write(HeaderLength);
            w.Write(p + 32);
            w.Write(new byte[HeaderLength - 14]);
            w.Write(iv1);
            w.Write(iv2);
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                for (int k = 0, off = 0; off < total; k++, off += Chunk)
                {
                    int len = Math.Min(Chunk, total - off);
                    byte[] e;
                    using (var enc = k % 2 == 0 ? aes.CreateEncryptor(Key1, iv1) : aes.CreateEncryptor(Key2, iv2))
                        e = enc.TransformFinalBlock(plain, off, len);
                    byte s0 = (byte)(e[0] ^ 0xDA);
                    e[1] = (byte)(e[1] ^ s0);
                    e[0] = s0;
                    w.Write(e);
                }
            }
            w.Flush();
            return ms.ToArray();
        }
    }
}
