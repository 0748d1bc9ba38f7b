// Stand-in for the image encoders and decoders inside Unity (EncodeToPNG, EncodeToJPG, LoadImage):
// a real PNG writer and reader (zlib through System.IO.Compression) and a real baseline JPEG writer.
// Pixels are Color32 rows from the bottom up, as Unity keeps them; files store rows top down.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class ImageCodecs
    {
        static readonly uint[] crcTable = MakeCrcTable();
        static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        static uint Crc(byte[] data, int start, int count)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, buf, 4, data.Length);
            WriteBE(s, (uint)data.Length);
            s.Write(buf, 0, buf.Length);
            WriteBE(s, Crc(buf, 0, buf.Length));
        }

        public static byte[] EncodePng(Color32[] px, int w, int h, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * bpp];
                for (int y = h - 1; y >= 0; y--)
                {
                    int o = 1;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = px[y * w + x];
                        row[o++] = c.r; row[o++] = c.g; row[o++] = c.b;
                        if (alpha) row[o++] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var ms = new MemoryStream();
            ms.Write(pngSignature, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            WriteChunk(ms, "IHDR", ihdr.ToArray());
            WriteChunk(ms, "IDAT", raw.ToArray());
            WriteChunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        static int ReadBE(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

        // Reads a non-interlaced PNG of any colour type at 8 bits (and palette/grey at 1-8 bits).
        public static bool DecodePng(byte[] d, out Color32[] px, out int w, out int h, out bool alpha)
        {
            px = null; w = h = 0; alpha = false;
            if (d == null || d.Length < 33) return false;
            for (int i = 0; i < 8; i++) if (d[i] != pngSignature[i]) return false;
            int depth = 0, type = 0, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            int p = 8;
            while (p + 8 <= d.Length)
            {
                int len = ReadBE(d, p);
                string t = System.Text.Encoding.ASCII.GetString(d, p + 4, 4);
                int s = p + 8;
                if (len < 0 || s + len > d.Length) return false;
                if (t == "IHDR") { w = ReadBE(d, s); h = ReadBE(d, s + 4); depth = d[s + 8]; type = d[s + 9]; interlace = d[s + 12]; }
                else if (t == "PLTE") { palette = new byte[len]; Buffer.BlockCopy(d, s, palette, 0, len); }
                else if (t == "tRNS") { trns = new byte[len]; Buffer.BlockCopy(d, s, trns, 0, len); }
                else if (t == "IDAT") idat.Write(d, s, len);
                else if (t == "IEND") break;
                p = s + len + 4;
            }
            // Interlaced files are refused here, while Unity's LoadImage reads them.
            if (w <= 0 || h <= 0 || interlace != 0) return false;
            int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (channels == 0 || (depth != 8 && !(channels == 1 && depth < 8)) || (type == 3 && palette == null)) return false;
            int bitsPerPixel = channels * depth;
            int stride = (w * bitsPerPixel + 7) / 8;
            int bpp = Math.Max(1, bitsPerPixel / 8);
            byte[] data;
            try
            {
                idat.Position = 0;
                using (var z = new ZLibStream(idat, CompressionMode.Decompress))
                using (var outS = new MemoryStream()) { z.CopyTo(outS); data = outS.ToArray(); }
            }
            catch (InvalidDataException) { return false; }
            if (data.Length < (stride + 1) * h) return false;
            var prev = new byte[stride];
            var cur = new byte[stride];
            px = new Color32[w * h];
            alpha = type == 4 || type == 6 || trns != null;
            for (int y = 0; y < h; y++)
            {
                int f = data[y * (stride + 1)];
                Buffer.BlockCopy(data, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                int row = (h - 1 - y) * w;
                for (int x = 0; x < w; x++)
                {
                    int v = depth == 8 ? cur[x * channels] : (cur[x * depth / 8] >> (8 - depth - (x * depth % 8))) & ((1 << depth) - 1);
                    Color32 o;
                    if (type == 3)
                    {
                        byte al = trns != null && v < trns.Length ? trns[v] : (byte)255;
                        o = 3 * v + 2 < palette.Length ? new Color32(palette[3 * v], palette[3 * v + 1], palette[3 * v + 2], al) : new Color32(0, 0, 0, al);
                    }
                    else if (type == 0 || type == 4)
                    {
                        byte g = depth == 8 ? (byte)v : (byte)(v * 255 / ((1 << depth) - 1));
                        byte al = type == 4 ? cur[x * 2 + 1] : trns != null && trns.Length >= 2 && ((trns[0] << 8) | trns[1]) == v ? (byte)0 : (byte)255;
                        o = new Color32(g, g, g, al);
                    }
                    else
                    {
                        int q = x * channels;
                        byte al = type == 6 ? cur[q + 3] : (byte)255;
                        if (type == 2 && trns != null && trns.Length >= 6 && trns[1] == cur[q] && trns[3] == cur[q + 1] && trns[5] == cur[q + 2]) al = 0;
                        o = new Color32(cur[q], cur[q + 1], cur[q + 2], al);
                    }
                    px[row + x] = o;
                }
                var tmp = prev; prev = cur; cur = tmp;
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        // ---- baseline JPEG (4:4:4, standard tables of ITU T.81 Annex K) ----

        static readonly byte[] zigzag = {
            0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
        static readonly byte[] lumaQ = {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
        static readonly byte[] chromaQ = {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
        static readonly byte[] dcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        static readonly byte[] dcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        static readonly byte[] dcVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        static readonly byte[] acLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        static readonly byte[] acLumaVals = {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
            0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
            0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
            0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };
        static readonly byte[] acChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        static readonly byte[] acChromaVals = {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
            0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
            0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
            0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

        sealed class Huff
        {
            public readonly int[] code = new int[256], size = new int[256];
            public Huff(byte[] bits, byte[] vals)
            {
                int c = 0, k = 0;
                for (int len = 1; len <= 16; len++)
                {
                    for (int i = 0; i < bits[len - 1]; i++) { code[vals[k]] = c++; size[vals[k++]] = len; }
                    c <<= 1;
                }
            }
        }

        sealed class BitWriter
        {
            public readonly MemoryStream s = new MemoryStream();
            int acc, n;
            public void Put(int value, int bits)
            {
                for (int i = bits - 1; i >= 0; i--)
                {
                    acc = (acc << 1) | ((value >> i) & 1);
                    if (++n == 8)
                    {
                        s.WriteByte((byte)acc);
                        if (acc == 0xFF) s.WriteByte(0);
                        acc = n = 0;
                    }
                }
            }
            public void Flush() { while (n != 0) Put(1, 1); }
        }

        static readonly float[,] cosTable = MakeCos();

        static float[,] MakeCos()
        {
            var t = new float[8, 8];
            for (int u = 0; u < 8; u++)
                for (int x = 0; x < 8; x++)
                    t[u, x] = (float)((u == 0 ? Math.Sqrt(0.125) : 0.5) * Math.Cos((2 * x + 1) * u * Math.PI / 16));
            return t;
        }

        static byte[] ScaleTable(byte[] q, int quality)
        {
            quality = Math.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            var r = new byte[64];
            for (int i = 0; i < 64; i++) r[i] = (byte)Math.Clamp((q[i] * scale + 50) / 100, 1, 255);
            return r;
        }

        static void Segment(Stream s, int marker, byte[] body)
        {
            s.WriteByte(0xFF); s.WriteByte((byte)marker);
            s.WriteByte((byte)((body.Length + 2) >> 8)); s.WriteByte((byte)(body.Length + 2));
            s.Write(body, 0, body.Length);
        }

        public static byte[] EncodeJpg(Color32[] px, int w, int h, int quality)
        {
            byte[] qy = ScaleTable(lumaQ, quality), qc = ScaleTable(chromaQ, quality);
            var ms = new MemoryStream();
            ms.WriteByte(0xFF); ms.WriteByte(0xD8);
            Segment(ms, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            var dqt = new byte[130];
            dqt[0] = 0; dqt[65] = 1;
            for (int i = 0; i < 64; i++) { dqt[1 + i] = qy[zigzag[i]]; dqt[66 + i] = qc[zigzag[i]]; }
            Segment(ms, 0xDB, dqt);
            Segment(ms, 0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            var dht = new MemoryStream();
            void Table(int id, byte[] bits, byte[] vals) { dht.WriteByte((byte)id); dht.Write(bits, 0, 16); dht.Write(vals, 0, vals.Length); }
            Table(0x00, dcLumaBits, dcVals); Table(0x10, acLumaBits, acLumaVals);
            Table(0x01, dcChromaBits, dcVals); Table(0x11, acChromaBits, acChromaVals);
            Segment(ms, 0xC4, dht.ToArray());
            Segment(ms, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

            Huff dcY = new Huff(dcLumaBits, dcVals), acY = new Huff(acLumaBits, acLumaVals);
            Huff dcC = new Huff(dcChromaBits, dcVals), acC = new Huff(acChromaBits, acChromaVals);
            var bw = new BitWriter();
            var blocks = new float[3][] { new float[64], new float[64], new float[64] };
            int[] pred = new int[3];
            for (int by = 0; by < h; by += 8)
                for (int bx = 0; bx < w; bx += 8)
                {
                    for (int j = 0; j < 8; j++)
                        for (int i = 0; i < 8; i++)
                        {
                            int x = Math.Min(bx + i, w - 1), yTop = Math.Min(by + j, h - 1);
                            Color32 c = px[(h - 1 - yTop) * w + x];
                            float r = c.r, g = c.g, b = c.b;
                            blocks[0][j * 8 + i] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
                            blocks[1][j * 8 + i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
                            blocks[2][j * 8 + i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
                        }
                    for (int k = 0; k < 3; k++)
                        EncodeBlock(bw, blocks[k], k == 0 ? qy : qc, k == 0 ? dcY : dcC, k == 0 ? acY : acC, ref pred[k]);
                }
            bw.Flush();
            bw.s.WriteTo(ms);
            ms.WriteByte(0xFF); ms.WriteByte(0xD9);
            return ms.ToArray();
        }

        static void EncodeBlock(BitWriter bw, float[] blk, byte[] q, Huff dc, Huff ac, ref int pred)
        {
            var tmp = new float[64];
            for (int y = 0; y < 8; y++)
                for (int u = 0; u < 8; u++)
                {
                    float s = 0;
                    for (int x = 0; x < 8; x++) s += cosTable[u, x] * blk[y * 8 + x];
                    tmp[y * 8 + u] = s;
                }
            var coef = new int[64];
            for (int u = 0; u < 8; u++)
                for (int v = 0; v < 8; v++)
                {
                    float s = 0;
                    for (int y = 0; y < 8; y++) s += cosTable[v, y] * tmp[y * 8 + u];
                    coef[v * 8 + u] = (int)Math.Round(s / q[v * 8 + u]);
                }
            int diff = coef[0] - pred;
            pred = coef[0];
            int cat = Category(diff);
            bw.Put(dc.code[cat], dc.size[cat]);
            if (cat > 0) bw.Put(diff < 0 ? diff + (1 << cat) - 1 : diff, cat);
            int run = 0;
            for (int k = 1; k < 64; k++)
            {
                int v = coef[zigzag[k]];
                if (v == 0) { run++; continue; }
                while (run > 15) { bw.Put(ac.code[0xF0], ac.size[0xF0]); run -= 16; }
                cat = Category(v);
                int sym = (run << 4) | cat;
                bw.Put(ac.code[sym], ac.size[sym]);
                bw.Put(v < 0 ? v + (1 << cat) - 1 : v, cat);
                run = 0;
            }
            if (run > 0) bw.Put(ac.code[0], ac.size[0]);
        }

        static int Category(int v)
        {
            v = Math.Abs(v);
            int n = 0;
            while (v > 0) { n++; v >>= 1; }
            return n;
        }
    }
}
