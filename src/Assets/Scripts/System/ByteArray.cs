/*
 * Collects bytes in a memory stream through a binary writer. GetAllBytes rewinds the stream and
 * copies everything written so far into a new array.
 */
using System.IO;

public class ByteArray
{
    MemoryStream stream;
    BinaryWriter writer;
    public ByteArray()
    {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
    }

    public void writeByte(byte value)
    {
        writer.Write(value);
    }

    public byte[] GetAllBytes()
    {
        byte[] buff = new byte[stream.Length];
        stream.Position = 0;
        // Reading to the end leaves the position at the end, so later writeByte calls still
        // append.
        stream.Read(buff, 0, buff.Length);
        return buff;
    }
}
