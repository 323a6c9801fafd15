// Stand-in for SQL Server (not the real product): the TDS tokens of one reply message.
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

public sealed class TokenWriter
{
    public enum Kind { Int, BigInt, Real, Float, Bit, DateTime, Text }

    // Polish_CI_AS: the client writes varchar parameters in code page 1250.
    public static readonly byte[] Collation = { 0x15, 0x04, 0xD0, 0x00, 0x00 };

    readonly MemoryStream _ms = new();
    readonly BinaryWriter _w;

    public TokenWriter() { _w = new BinaryWriter(_ms, Encoding.Unicode); }

    public byte[] ToArray() { _w.Flush(); return _ms.ToArray(); }

    void BVarChar(string s) { _w.Write((byte)s.Length); _w.Write(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        _w.Write((byte)0xE3);
        _w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
        _w.Write(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    public void EnvChangeBytes(byte type, byte[] newValue)
    {
        _w.Write((byte)0xE3);
        _w.Write((ushort)(3 + newValue.Length));
        _w.Write(type);
        _w.Write((byte)newValue.Length);
        _w.Write(newValue);
        _w.Write((byte)0);
    }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        _w.Write((byte)0xAD);
        _w.Write((ushort)(1 + 4 + 1 + 2 * prog.Length + 4));
        _w.Write((byte)1);
        // The LOGINACK always reports TDS 7.4 and server version 15.0.2000, whatever MariaDB runs
        // behind it.
        _w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(prog);
        _w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
    }

    public void Error(int number, byte severity, string message)
    {
        const string server = "SqlServerStandIn";
        _w.Write((byte)0xAA);
        _w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
        _w.Write(number);
        _w.Write((byte)1);
        _w.Write(severity);
        _w.Write((ushort)message.Length);
        _w.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(server);
        _w.Write((byte)0);
        _w.Write(1);
    }

    public void Done(ushort status, ushort command, long rows) => DoneToken(0xFD, status, command, rows);

    public void DoneToken(byte token, ushort status, ushort command, long rows)
    {
        _w.Write(token);
        _w.Write(status);
        _w.Write(command);
        _w.Write(rows);
    }

    public void ReturnStatus(int value) { _w.Write((byte)0x79); _w.Write(value); }

    static Kind KindOf(MySqlDataReader reader, int i)
    {
        string name = reader.GetDataTypeName(i).ToUpperInvariant();
        if (name == "BIT" || name == "BOOL" || name == "BOOLEAN") return Kind.Bit;
        Type t = reader.GetFieldType(i);
        if (t == typeof(bool)) return Kind.Bit;
        if (t == typeof(int) || t == typeof(short) || t == typeof(sbyte) || t == typeof(byte) || t == typeof(ushort)) return Kind.Int;
        if (t == typeof(long) || t == typeof(uint) || t == typeof(ulong)) return Kind.BigInt;
        if (t == typeof(float)) return Kind.Real;
        // Decimal columns go out as 8-byte float, so exact decimal values can lose precision,
        // where SQL Server would send its decimal type.
        if (t == typeof(double) || t == typeof(decimal)) return Kind.Float;
        if (t == typeof(DateTime)) return Kind.DateTime;
        return Kind.Text;
    }

    public Kind[] ColMetadata(MySqlDataReader reader)
    {
        var kinds = new Kind[reader.FieldCount];
        _w.Write((byte)0x81);
        _w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            Kind k = kinds[i] = KindOf(reader, i);
            _w.Write(0);               // user type
            _w.Write((ushort)0x0001);  // nullable
            switch (k)
            {
                case Kind.Int: _w.Write((byte)0x26); _w.Write((byte)4); break;
                case Kind.BigInt: _w.Write((byte)0x26); _w.Write((byte)8); break;
                case Kind.Real: _w.Write((byte)0x6D); _w.Write((byte)4); break;
                case Kind.Float: _w.Write((byte)0x6D); _w.Write((byte)8); break;
                case Kind.Bit: _w.Write((byte)0x68); _w.Write((byte)1); break;
                case Kind.DateTime: _w.Write((byte)0x6F); _w.Write((byte)8); break;
                // Every other column, whatever its MariaDB type, becomes nvarchar(max) sent as
                // PLP, where SQL Server sends the declared type and length.
                default:
                    _w.Write((byte)0xE7);
                    _w.Write((ushort)0xFFFF);
                    _w.Write(Collation);
                    break;
            }
            BVarChar(reader.GetName(i));
        }
        return kinds;
    }

    public void Row(MySqlDataReader reader, Kind[] kinds)
    {
        _w.Write((byte)0xD1);
        for (int i = 0; i < kinds.Length; i++)
        {
            Kind k = kinds[i];
            object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
            if (v == null)
            {
                if (k == Kind.Text) _w.Write(ulong.MaxValue);
                else _w.Write((byte)0);
                continue;
            }
            switch (k)
            {
                case Kind.Int: _w.Write((byte)4); _w.Write(Convert.ToInt32(v)); break;
                case Kind.BigInt: _w.Write((byte)8); _w.Write(Convert.ToInt64(v)); break;
                case Kind.Real: _w.Write((byte)4); _w.Write(Convert.ToSingle(v)); break;
                case Kind.Float: _w.Write((byte)8); _w.Write(Convert.ToDouble(v)); break;
                case Kind.Bit: _w.Write((byte)1); _w.Write((byte)(Convert.ToUInt64(v is bool b ? (b ? 1 : 0) : v) != 0 ? 1 : 0)); break;
                case Kind.DateTime:
                {
                    var d = (DateTime)v;
                    var day = d.Date;
                    _w.Write((byte)8);
                    _w.Write((int)(day - new DateTime(1900, 1, 1)).TotalDays);
                    _w.Write((uint)Math.Round((d - day).TotalMilliseconds * 0.3));
                    break;
                }
                default:
                {
                    // Binary values go out as text decoded as UTF-8, not as varbinary as SQL
                    // Server would send them.
                    string s = v is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                    byte[] data = Encoding.Unicode.GetBytes(s);
                    _w.Write((ulong)data.Length);
                    if (data.Length > 0) { _w.Write(data.Length); _w.Write(data); }
                    _w.Write(0);
                    break;
                }
            }
        }
    }
}
