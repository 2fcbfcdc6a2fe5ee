using UnityEngine;
using System;

// 基线 JPEG 编码（JFIF, SOF0, YCbCr 4:4:4, 标准量化表与哈夫曼表）
public class JPGEncoder
{
    public bool isDone = false;

    private BitmapData image;
    private int quality;
    private ByteArray byteout = new ByteArray();

    // 当前正在写的字节和剩余位置（高位先写）
    private int bytenew = 0;
    private int bytepos = 7;

    private int[] YTable = new int[64];
    private int[] UVTable = new int[64];
    private BitString[] YDC_HT;
    private BitString[] UVDC_HT;
    private BitString[] YAC_HT;
    private BitString[] UVAC_HT;

    // 自然顺序 -> zigzag 顺序
    private static readonly int[] ZigZag = {
         0,  1,  5,  6, 14, 15, 27, 28,
         2,  4,  7, 13, 16, 26, 29, 42,
         3,  8, 12, 17, 25, 30, 41, 43,
         9, 11, 18, 24, 31, 40, 44, 53,
        10, 19, 23, 32, 39, 45, 52, 54,
        20, 22, 33, 38, 46, 51, 55, 60,
        21, 34, 37, 47, 50, 56, 59, 61,
        35, 36, 48, 49, 57, 58, 62, 63
    };

    private static readonly int[] YQT = {
        16, 11, 10, 16, 24, 40, 51, 61,
        12, 12, 14, 19, 26, 58, 60, 55,
        14, 13, 16, 24, 40, 57, 69, 56,
        14, 17, 22, 29, 51, 87, 80, 62,
        18, 22, 37, 56, 68, 109, 103, 77,
        24, 35, 55, 64, 81, 104, 113, 92,
        49, 64, 78, 87, 103, 121, 120, 101,
        72, 92, 95, 98, 112, 100, 103, 99
    };

    private static readonly int[] UVQT = {
        17, 18, 24, 47, 99, 99, 99, 99,
        18, 21, 26, 66, 99, 99, 99, 99,
        24, 26, 56, 99, 99, 99, 99, 99,
        47, 66, 99, 99, 99, 99, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99
    };

    // 标准哈夫曼表：每种码长的个数 + 符号
    private static readonly byte[] std_dc_luminance_nrcodes = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
    private static readonly byte[] std_dc_luminance_values = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
    private static readonly byte[] std_ac_luminance_nrcodes = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
    private static readonly byte[] std_ac_luminance_values = {
        0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
        0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
        0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
        0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
        0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
        0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
        0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
        0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
        0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
        0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
        0xf9, 0xfa
    };
    private static readonly byte[] std_dc_chrominance_nrcodes = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
    private static readonly byte[] std_dc_chrominance_values = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
    private static readonly byte[] std_ac_chrominance_nrcodes = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
    private static readonly byte[] std_ac_chrominance_values = {
        0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
        0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
        0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
        0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
        0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
        0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
        0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
        0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
        0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
        0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
        0xf9, 0xfa
    };

    // DCT 余弦表 cos((2x+1)uπ/16) * C(u) / 2
    private static readonly float[,] dctCos = MakeDctCos();

    public JPGEncoder(Color[] pixels, int width, int height, int quality)
    {
        image = new BitmapData(pixels, width, height);
        this.quality = quality;
    }

    public void doEncoding()
    {
        InitQuantTables();
        YDC_HT = ComputeHuffmanTable(std_dc_luminance_nrcodes, std_dc_luminance_values);
        UVDC_HT = ComputeHuffmanTable(std_dc_chrominance_nrcodes, std_dc_chrominance_values);
        YAC_HT = ComputeHuffmanTable(std_ac_luminance_nrcodes, std_ac_luminance_values);
        UVAC_HT = ComputeHuffmanTable(std_ac_chrominance_nrcodes, std_ac_chrominance_values);

        writeWord(0xFFD8); // SOI
        writeAPP0();
        writeDQT();
        writeSOF0(image.width, image.height);
        writeDHT();
        writeSOS();

        float[] YDU = new float[64];
        float[] UDU = new float[64];
        float[] VDU = new float[64];
        int DCY = 0, DCU = 0, DCV = 0;
        for (int ypos = 0; ypos < image.height; ypos += 8)
        {
            for (int xpos = 0; xpos < image.width; xpos += 8)
            {
                RGB2YUV(xpos, ypos, YDU, UDU, VDU);
                DCY = processDU(YDU, YTable, DCY, YDC_HT, YAC_HT);
                DCU = processDU(UDU, UVTable, DCU, UVDC_HT, UVAC_HT);
                DCV = processDU(VDU, UVTable, DCV, UVDC_HT, UVAC_HT);
            }
        }

        // 最后一个字节用 1 补齐
        if (bytepos < 7)
        {
            BitString fill = new BitString();
            fill.len = bytepos + 1;
            fill.val = (1 << (bytepos + 1)) - 1;
            writeBits(fill);
        }
        writeWord(0xFFD9); // EOI
        isDone = true;
    }

    public byte[] GetBytes()
    {
        if (!isDone)
        {
            Debug.LogError("JPEGEncoder not complete, cannot get bytes!");
            return null;
        }
        return byteout.GetAllBytes();
    }

    // 按质量缩放标准量化表（IJG 规则），存为自然顺序
    private void InitQuantTables()
    {
        int q = Math.Min(Math.Max(quality, 1), 100);
        int scale = q < 50 ? 5000 / q : 200 - q * 2;
        for (int i = 0; i < 64; i++)
        {
            YTable[i] = Math.Min(Math.Max((YQT[i] * scale + 50) / 100, 1), 255);
            UVTable[i] = Math.Min(Math.Max((UVQT[i] * scale + 50) / 100, 1), 255);
        }
    }

    private static float[,] MakeDctCos()
    {
        float[,] c = new float[8, 8];
        for (int u = 0; u < 8; u++)
        {
            double cu = u == 0 ? Math.Sqrt(0.5) : 1.0;
            for (int x = 0; x < 8; x++)
            {
                c[u, x] = (float)(cu / 2 * Math.Cos((2 * x + 1) * u * Math.PI / 16));
            }
        }
        return c;
    }

    private BitString[] ComputeHuffmanTable(byte[] nrcodes, byte[] std_table)
    {
        BitString[] HT = new BitString[256];
        int codevalue = 0;
        int pos_in_table = 0;
        for (int k = 1; k <= 16; k++)
        {
            for (int j = 0; j < nrcodes[k - 1]; j++)
            {
                BitString bs = new BitString();
                bs.val = codevalue;
                bs.len = k;
                HT[std_table[pos_in_table]] = bs;
                pos_in_table++;
                codevalue++;
            }
            codevalue *= 2;
        }
        return HT;
    }

    // 取 8x8 块的像素（JPEG 第 y 行是 Unity 的第 height-1-y 行），转成 YCbCr 并减去 128
    private void RGB2YUV(int xpos, int ypos, float[] YDU, float[] UDU, float[] VDU)
    {
        int pos = 0;
        for (int y = 0; y < 8; y++)
        {
            for (int x = 0; x < 8; x++)
            {
                Color c = image.getPixelColor(xpos + x, image.height - 1 - (ypos + y));
                float R = c.r * 255f;
                float G = c.g * 255f;
                float B = c.b * 255f;
                YDU[pos] = 0.29900f * R + 0.58700f * G + 0.11400f * B - 128f;
                UDU[pos] = -0.16874f * R - 0.33126f * G + 0.50000f * B;
                VDU[pos] = 0.50000f * R - 0.41869f * G - 0.08131f * B;
                pos++;
            }
        }
    }

    // DCT + 量化，结果按 zigzag 顺序
    private int[] fDCTQuant(float[] data, int[] qtable)
    {
        float[] tmp = new float[64];
        for (int y = 0; y < 8; y++)
        {
            for (int u = 0; u < 8; u++)
            {
                float s = 0;
                for (int x = 0; x < 8; x++)
                    s += dctCos[u, x] * data[y * 8 + x];
                tmp[y * 8 + u] = s;
            }
        }
        int[] outputDU = new int[64];
        for (int v = 0; v < 8; v++)
        {
            for (int u = 0; u < 8; u++)
            {
                float s = 0;
                for (int y = 0; y < 8; y++)
                    s += dctCos[v, y] * tmp[y * 8 + u];
                int i = v * 8 + u;
                outputDU[ZigZag[i]] = (int)Math.Round(s / qtable[i]);
            }
        }
        return outputDU;
    }

    private int processDU(float[] CDU, int[] qtable, int DC, BitString[] HTDC, BitString[] HTAC)
    {
        int[] DU = fDCTQuant(CDU, qtable);

        // DC 差值
        int Diff = DU[0] - DC;
        BitString dcBits = numberBits(Diff);
        writeBits(HTDC[dcBits.len]);
        if (dcBits.len > 0)
            writeBits(dcBits);

        // AC 游程编码
        int end0pos = 63;
        while (end0pos > 0 && DU[end0pos] == 0)
            end0pos--;
        if (end0pos == 0)
        {
            writeBits(HTAC[0x00]); // EOB
            return DU[0];
        }
        int i = 1;
        while (i <= end0pos)
        {
            int startpos = i;
            while (DU[i] == 0 && i <= end0pos)
                i++;
            int nrzeroes = i - startpos;
            while (nrzeroes >= 16)
            {
                writeBits(HTAC[0xF0]); // 16 个 0
                nrzeroes -= 16;
            }
            BitString acBits = numberBits(DU[i]);
            writeBits(HTAC[(nrzeroes << 4) + acBits.len]);
            writeBits(acBits);
            i++;
        }
        if (end0pos != 63)
            writeBits(HTAC[0x00]); // EOB
        return DU[0];
    }

    // 数值的类别（位数）和附加位
    private BitString numberBits(int value)
    {
        BitString bs = new BitString();
        int abs = Math.Abs(value);
        while (abs > 0)
        {
            bs.len++;
            abs >>= 1;
        }
        bs.val = value >= 0 ? value : value + (1 << bs.len) - 1;
        return bs;
    }

    private void writeBits(BitString bs)
    {
        int value = bs.val;
        int posval = bs.len - 1;
        while (posval >= 0)
        {
            if ((value & (1 << posval)) != 0)
                bytenew |= 1 << bytepos;
            posval--;
            bytepos--;
            if (bytepos < 0)
            {
                if (bytenew == 0xFF)
                {
                    writeByte(0xFF);
                    writeByte(0);
                }
                else
                {
                    writeByte((byte)bytenew);
                }
                bytepos = 7;
                bytenew = 0;
            }
        }
    }

    private void writeByte(byte value)
    {
        byteout.writeByte(value);
    }

    private void writeWord(int value)
    {
        writeByte((byte)((value >> 8) & 0xFF));
        writeByte((byte)(value & 0xFF));
    }

    private void writeAPP0()
    {
        writeWord(0xFFE0);
        writeWord(16);
        writeByte(0x4A); // J
        writeByte(0x46); // F
        writeByte(0x49); // I
        writeByte(0x46); // F
        writeByte(0);
        writeByte(1); // 版本 1.1
        writeByte(1);
        writeByte(0); // 无单位，像素比 1:1
        writeWord(1);
        writeWord(1);
        writeByte(0); // 无缩略图
        writeByte(0);
    }

    private void writeDQT()
    {
        writeWord(0xFFDB);
        writeWord(132);
        writeByte(0);
        writeQuantTable(YTable);
        writeByte(1);
        writeQuantTable(UVTable);
    }

    private void writeQuantTable(int[] table)
    {
        byte[] zz = new byte[64];
        for (int i = 0; i < 64; i++)
            zz[ZigZag[i]] = (byte)table[i];
        for (int i = 0; i < 64; i++)
            writeByte(zz[i]);
    }

    private void writeSOF0(int width, int height)
    {
        writeWord(0xFFC0);
        writeWord(17);
        writeByte(8); // 精度
        writeWord(height);
        writeWord(width);
        writeByte(3);
        writeByte(1); // Y
        writeByte(0x11);
        writeByte(0);
        writeByte(2); // Cb
        writeByte(0x11);
        writeByte(1);
        writeByte(3); // Cr
        writeByte(0x11);
        writeByte(1);
    }

    private void writeDHT()
    {
        writeWord(0xFFC4);
        writeWord(2 + 4 * 17 + std_dc_luminance_values.Length + std_ac_luminance_values.Length
            + std_dc_chrominance_values.Length + std_ac_chrominance_values.Length);
        writeHuffmanTable(0x00, std_dc_luminance_nrcodes, std_dc_luminance_values);
        writeHuffmanTable(0x10, std_ac_luminance_nrcodes, std_ac_luminance_values);
        writeHuffmanTable(0x01, std_dc_chrominance_nrcodes, std_dc_chrominance_values);
        writeHuffmanTable(0x11, std_ac_chrominance_nrcodes, std_ac_chrominance_values);
    }

    private void writeHuffmanTable(byte classAndId, byte[] nrcodes, byte[] values)
    {
        writeByte(classAndId);
        for (int i = 0; i < 16; i++)
            writeByte(nrcodes[i]);
        for (int i = 0; i < values.Length; i++)
            writeByte(values[i]);
    }

    private void writeSOS()
    {
        writeWord(0xFFDA);
        writeWord(12);
        writeByte(3);
        writeByte(1); // Y
        writeByte(0);
        writeByte(2); // Cb
        writeByte(0x11);
        writeByte(3); // Cr
        writeByte(0x11);
        writeByte(0); // Ss
        writeByte(0x3f); // Se
        writeByte(0); // Ah/Al
    }
}
