using System;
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
    //在消息体末尾留出n字节（不够时扩容），返回其起点；扩容换掉 body，先取起点再用 body
    int Reserve(int n)
    {
        if (writePos + n > body.Length)
        {
            Array.Resize(ref body, Math.Max(body.Length * 2, writePos + n));
        }
        int pos = writePos;
        writePos += n;
        return pos;
    }

    //小端序写入n字节
    void WriteLittle(long val, int n)
    {
        int pos = Reserve(n);
        for (int i = 0; i < n; i++)
        {
            body[pos + i] = (byte)(val >> (8 * i));
        }
    }

    public void WriteDate(sbyte val)
    {
        WriteLittle(val, 1);
    }
    public void WriteDate(byte val)
    {
        WriteLittle(val, 1);
    }
    public void WriteDate(short val)
    {
        WriteLittle(val, 2);
    }
    public void WriteDate(int val)
    {
        WriteLittle(val, 4);
    }
    public void WriteDate(long val)
    {
        WriteLittle(val, 8);
    }
    public void WriteDate(byte[] val)
    {
        int pos = Reserve(val.Length);
        Array.Copy(val, 0, body, pos, val.Length);
    }
    //定长字符串：UTF-8，不足补0，超长截断
    public void WriteDate(string val, int len)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(val ?? string.Empty);
        int pos = Reserve(len);
        Array.Clear(body, pos, len);
        Array.Copy(bytes, 0, body, pos, Math.Min(bytes.Length, len));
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
    //读出n字节，返回其起点（超出已写长度时抛异常）
    int Take(int n)
    {
        if (n < 0 || readPos + n > writePos)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        int pos = readPos;
        readPos += n;
        return pos;
    }

    //小端序读出n字节
    long ReadLittle(int n)
    {
        int pos = Take(n);
        long val = 0;
        for (int i = 0; i < n; i++)
        {
            val |= (long)body[pos + i] << (8 * i);
        }
        return val;
    }

    public sbyte ReadSByte()
    {
        return (sbyte)body[Take(1)];
    }
    public byte ReadByte()
    {
        return body[Take(1)];
    }
    public short ReadInt16()
    {
        return (short)ReadLittle(2);
    }
    public int ReadInt32()
    {
        return (int)ReadLittle(4);
    }
    public long ReadInt64()
    {
        return ReadLittle(8);
    }
    //读满整个数组
    public void ReadDate(ref byte[] val)
    {
        Array.Copy(body, Take(val.Length), val, 0, val.Length);
    }
    //定长字符串，去掉末尾的0
    public string ReadString(int len, Encoding encoding)
    {
        return encoding.GetString(body, Take(len), len).TrimEnd('\0');
    }
    public string ReadUTf8String(int len)
    {
        return ReadString(len, Encoding.UTF8);
    }
    #endregion

    #region 收发：消息头 + 消息体
    //小端序的 i32
    static int ToInt32(byte[] buffer, int pos)
    {
        return buffer[pos] | (buffer[pos + 1] << 8) | (buffer[pos + 2] << 16) | (buffer[pos + 3] << 24);
    }

    public byte[] ToBytes()
    {
        //整条消息写进一个正好大小的 MessageDate
        MessageDate whole = new MessageDate();
        whole.InitMessageHead(cmd, scmd, HeadSize + writePos, uid, token);
        whole.WriteLittle(cmd, 2);
        whole.WriteLittle(scmd, 2);
        whole.WriteDate(writePos);
        whole.WriteDate(uid);
        whole.WriteDate(token);
        Array.Copy(body, 0, whole.body, HeadSize, writePos);
        return whole.body;
    }

    //从缓冲区前count字节中取出一条完整消息；不完整时返回null。used：消息占用的字节数
    public static MessageDate TryParse(byte[] buffer, int count, out int used)
    {
        used = 0;
        if (count < HeadSize)
        {
            return null;
        }
        int size = ToInt32(buffer, 4);
        if (count < HeadSize + size)
        {
            return null;
        }
        MessageDate msg = new MessageDate();
        msg.InitMessageHead((ushort)(buffer[0] | (buffer[1] << 8)), (ushort)(buffer[2] | (buffer[3] << 8)),
            size, ToInt32(buffer, 8), ToInt32(buffer, 12));
        Array.Copy(buffer, HeadSize, msg.body, 0, size);
        msg.writePos = size;
        used = HeadSize + size;
        return msg;
    }
    #endregion

    //MD5（UTF-8），小写十六进制
    public static string JalrevexPwdMd5(string str)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
