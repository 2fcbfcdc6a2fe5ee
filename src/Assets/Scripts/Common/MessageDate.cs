using System;
using System.Buffers.Binary;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 网络消息：消息头 + 消息体，全部小端序
/// 消息头16字节：u16 cmd; u16 scmd; i32 消息体长度; i32 uid; i32 token
/// 写游标与读游标分开：可以先写入再读出（重连、回放）
/// </summary>
public class MessageDate
{
    const int HeadSize = 16;

    ushort cmd;
    ushort scmd;
    int uid;
    int token;
    byte[] body = new byte[0];
    int writePos = 0;
    int readPos = 0;

    public ushort MessageCmd
    {
        get { return cmd; }
    }
    public ushort MessageSCmd
    {
        get { return scmd; }
    }
    //消息体长度
    public int MessageSize
    {
        get { return writePos; }
    }

    public void InitMessageHead(ushort cmd, ushort scmd, int capacity, int uid, int token)
    {
        this.cmd = cmd;
        this.scmd = scmd;
        this.uid = uid;
        this.token = token;
        body = new byte[capacity];
        writePos = 0;
        readPos = 0;
    }

    #region 写
    //在消息体末尾留出n字节（不够时扩容）
    Span<byte> Reserve(int n)
    {
        if (writePos + n > body.Length)
        {
            Array.Resize(ref body, Math.Max(body.Length * 2, writePos + n));
        }
        Span<byte> span = body.AsSpan(writePos, n);
        writePos += n;
        return span;
    }

    public void WriteDate(sbyte val)
    {
        Reserve(1)[0] = (byte)val;
    }
    public void WriteDate(byte val)
    {
        Reserve(1)[0] = val;
    }
    public void WriteDate(short val)
    {
        BinaryPrimitives.WriteInt16LittleEndian(Reserve(2), val);
    }
    public void WriteDate(int val)
    {
        BinaryPrimitives.WriteInt32LittleEndian(Reserve(4), val);
    }
    public void WriteDate(long val)
    {
        BinaryPrimitives.WriteInt64LittleEndian(Reserve(8), val);
    }
    public void WriteDate(byte[] val)
    {
        val.CopyTo(Reserve(val.Length));
    }
    //定长字符串：UTF-8，不足补0，超长截断
    public void WriteDate(string val, int len)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(val ?? string.Empty);
        Span<byte> span = Reserve(len);
        span.Clear();
        bytes.AsSpan(0, Math.Min(bytes.Length, len)).CopyTo(span);
    }
    //变长字符串：i16长度 + UTF-8
    public void WriteStringLen(string val)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(val ?? string.Empty);
        WriteDate((short)bytes.Length);
        WriteDate(bytes);
    }
    #endregion

    #region 读
    //读出n字节（超出已写长度时抛异常）
    ReadOnlySpan<byte> Take(int n)
    {
        ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(body, 0, writePos).Slice(readPos, n);
        readPos += n;
        return span;
    }

    public sbyte ReadSByte()
    {
        return (sbyte)Take(1)[0];
    }
    public byte ReadByte()
    {
        return Take(1)[0];
    }
    public short ReadInt16()
    {
        return BinaryPrimitives.ReadInt16LittleEndian(Take(2));
    }
    public int ReadInt32()
    {
        return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
    }
    public long ReadInt64()
    {
        return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
    }
    //读满整个数组
    public void ReadDate(ref byte[] val)
    {
        Take(val.Length).CopyTo(val);
    }
    //定长字符串，去掉末尾的0
    public string ReadString(int len, Encoding encoding)
    {
        return encoding.GetString(Take(len)).TrimEnd('\0');
    }
    public string ReadUTf8String(int len)
    {
        return ReadString(len, Encoding.UTF8);
    }
    #endregion

    #region 收发：消息头 + 消息体
    public byte[] ToBytes()
    {
        byte[] bytes = new byte[HeadSize + writePos];
        Span<byte> span = bytes;
        BinaryPrimitives.WriteUInt16LittleEndian(span, cmd);
        BinaryPrimitives.WriteUInt16LittleEndian(span.Slice(2), scmd);
        BinaryPrimitives.WriteInt32LittleEndian(span.Slice(4), writePos);
        BinaryPrimitives.WriteInt32LittleEndian(span.Slice(8), uid);
        BinaryPrimitives.WriteInt32LittleEndian(span.Slice(12), token);
        Array.Copy(body, 0, bytes, HeadSize, writePos);
        return bytes;
    }

    //从缓冲区前count字节中取出一条完整消息；不完整时返回null。used：消息占用的字节数
    public static MessageDate TryParse(byte[] buffer, int count, out int used)
    {
        used = 0;
        if (count < HeadSize)
        {
            return null;
        }
        ReadOnlySpan<byte> span = buffer;
        int size = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(4));
        if (count < HeadSize + size)
        {
            return null;
        }
        MessageDate msg = new MessageDate();
        msg.InitMessageHead(BinaryPrimitives.ReadUInt16LittleEndian(span), BinaryPrimitives.ReadUInt16LittleEndian(span.Slice(2)),
            size, BinaryPrimitives.ReadInt32LittleEndian(span.Slice(8)), BinaryPrimitives.ReadInt32LittleEndian(span.Slice(12)));
        msg.WriteDate(span.Slice(HeadSize, size).ToArray());
        used = HeadSize + size;
        return msg;
    }
    #endregion

    //MD5（UTF-8），小写十六进制
    public static string JalrevexPwdMd5(string str)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(str)));
    }
}
