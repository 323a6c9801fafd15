// Stand-in for SQL Server (not the real product): one client connection speaking TDS 7.4.
// PRELOGIN (no encryption), LOGIN7 (a MariaDB connection with the same user and password),
// SQL batches and sp_executesql RPC calls, answered with COLMETADATA, ROW, DONE and ERROR tokens.
using System.Data;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

public sealed class TdsSession
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12, Reply = 0x04;
    static readonly Encoding Cp1250, Cp1252;

    static TdsSession()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Cp1250 = Encoding.GetEncoding(1250);
        Cp1252 = Encoding.GetEncoding(1252);
    }

    readonly Stream _stream;
    readonly string _mariaHost;
    readonly int _mariaPort;
    MySqlConnection _db;
    int _packetSize = 4096;

    public TdsSession(Stream stream, string mariaHost, int mariaPort)
    {
        _stream = stream;
        _mariaHost = mariaHost;
        _mariaPort = mariaPort;
    }

    public async Task RunAsync()
    {
        try
        {
            while (true)
            {
                var (type, payload) = await ReadMessageAsync();
                var reply = new TokenWriter();
                switch (type)
                {
                    case PreLogin: await SendAsync(PreLoginReply()); continue;
                    case Login7:
                        if (!await LoginAsync(payload, reply)) { await SendAsync(reply.ToArray()); return; }
                        break;
                    case SqlBatch: await BatchAsync(payload, reply); break;
                    case Rpc: await RpcAsync(payload, reply); break;
                    case Attention: reply.Done(0x0020, 0, 0); break;
                    default: throw new InvalidDataException("TDS packet type " + type);
                }
                await SendAsync(reply.ToArray());
            }
        }
        finally
        {
            _db?.Dispose();
        }
    }

    async Task<(byte, byte[])> ReadMessageAsync()
    {
        var message = new MemoryStream();
        byte type;
        byte status;
        var header = new byte[8];
        do
        {
            await _stream.ReadExactlyAsync(header);
            type = header[0];
            status = header[1];
            int length = (header[2] << 8) | header[3];
            var body = new byte[length - 8];
            await _stream.ReadExactlyAsync(body);
            message.Write(body);
        } while ((status & 0x01) == 0);
        return (type, message.ToArray());
    }

    async Task SendAsync(byte[] data)
    {
        int chunk = _packetSize - 8, offset = 0;
        byte packetId = 1;
        do
        {
            int n = Math.Min(chunk, data.Length - offset);
            bool last = offset + n >= data.Length;
            var packet = new byte[n + 8];
            packet[0] = Reply;
            packet[1] = (byte)(last ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = packetId++;
            Buffer.BlockCopy(data, offset, packet, 8, n);
            await _stream.WriteAsync(packet);
            offset += n;
        } while (offset < data.Length);
        await _stream.FlushAsync();
    }

    static byte[] PreLoginReply()
    {
        // VERSION (15.0.2000), ENCRYPTION = not supported, INSTOPT, MARS off.
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] options = { 0x00, 0x01, 0x02, 0x04 };
        var ms = new MemoryStream();
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            ms.WriteByte(options[i]);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte(0); ms.WriteByte((byte)values[i].Length);
            offset += values[i].Length;
        }
        ms.WriteByte(0xFF);
        foreach (var v in values) ms.Write(v);
        return ms.ToArray();
    }

    static string LoginString(byte[] p, int at)
    {
        int offset = BitConverter.ToUInt16(p, at), length = BitConverter.ToUInt16(p, at + 2);
        return Encoding.Unicode.GetString(p, offset, length * 2);
    }

    async Task<bool> LoginAsync(byte[] p, TokenWriter reply)
    {
        _packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
        string user = LoginString(p, 40);
        int pwOffset = BitConverter.ToUInt16(p, 44), pwLength = BitConverter.ToUInt16(p, 46) * 2;
        var pw = new byte[pwLength];
        for (int i = 0; i < pwLength; i++)
        {
            int b = p[pwOffset + i] ^ 0xA5;
            pw[i] = (byte)(((b << 4) | (b >> 4)) & 0xFF);
        }
        string password = Encoding.Unicode.GetString(pw);
        string database = LoginString(p, 68);
        var csb = new MySqlConnectionStringBuilder
        {
            Server = _mariaHost, Port = (uint)_mariaPort, UserID = user, Password = password,
            AllowUserVariables = true, Pooling = false, SslMode = MySqlSslMode.None,
            ConvertZeroDateTime = true, CharacterSet = "utf8mb4"
        };
        if (database != "" && !database.Equals("master", StringComparison.OrdinalIgnoreCase))
            csb.Database = database;
        try
        {
            _db = new MySqlConnection(csb.ConnectionString);
            await _db.OpenAsync();
        }
        catch (MySqlException ex)
        {
            bool badDb = ex.ErrorCode == MySqlErrorCode.UnknownDatabase;
            reply.Error(badDb ? 4060 : 18456, 14, badDb
                ? $"Cannot open database \"{database}\" requested by the login. The login failed. ({ex.Message})"
                : $"Login failed for user '{user}'.");
            reply.Done(0x0002, 0, 0);
            return false;
        }
        reply.EnvChange(1, database == "" ? "master" : database, "master");
        reply.EnvChangeBytes(7, TokenWriter.Collation);
        reply.EnvChange(4, _packetSize.ToString(), _packetSize.ToString());
        reply.LoginAck();
        reply.Done(0, 0, 0);
        return true;
    }

    static int SkipAllHeaders(byte[] p) => BitConverter.ToInt32(p, 0);

    async Task BatchAsync(byte[] p, TokenWriter reply)
    {
        int start = SkipAllHeaders(p);
        string sql = Encoding.Unicode.GetString(p, start, p.Length - start);
        await ExecuteAsync(sql, new List<MySqlParameter>(), reply, false);
    }

    async Task RpcAsync(byte[] p, TokenWriter reply)
    {
        var r = new TdsReader(p, SkipAllHeaders(p));
        int nameLength = r.UInt16();
        if (nameLength == 0xFFFF)
        {
            int procId = r.UInt16();
            // Only sp_executesql is served, whether named or given by id; any other procedure
            // throws and drops the connection, whereas SQL Server runs it or answers with an error
            // token.
            if (procId != 10) throw new InvalidDataException("only sp_executesql is served, not procedure " + procId);
        }
        else
        {
            string name = r.Unicode(nameLength);
            if (!name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("only sp_executesql is served, not " + name);
        }
        r.UInt16(); // option flags
        var values = new List<(string Name, object Value)>();
        while (r.Position < p.Length)
        {
            string name = r.Unicode(r.Byte());
            r.Byte(); // status flags
            values.Add((name, r.Value()));
        }
        string sql = values.Count > 0 ? values[0].Value as string : "";
        var parameters = new List<MySqlParameter>();
        // Arguments from the third on become MariaDB parameters by name. The second argument, the
        // parameter definition list, is skipped, so declared types and OUTPUT parameters have no
        // effect here, unlike in SQL Server.
        for (int i = 2; i < values.Count; i++)
            parameters.Add(new MySqlParameter(values[i].Name.StartsWith("@") ? values[i].Name : "@" + values[i].Name, values[i].Value ?? DBNull.Value));
        await ExecuteAsync(sql, parameters, reply, true);
    }

    async Task ExecuteAsync(string sql, List<MySqlParameter> parameters, TokenWriter reply, bool inProc)
    {
        byte doneToken = inProc ? (byte)0xFF : (byte)0xFD;
        var statements = TSql.Split(sql);
        bool failed = false;
        for (int i = 0; i < statements.Count && !failed; i++)
        {
            // a batch's last DONE ends the reply; in a procedure DONEPROC does
            ushort more = (ushort)(i == statements.Count - 1 && !inProc ? 0 : 1);
            try
            {
                await RunStatementAsync(statements[i], parameters, reply, doneToken, more);
            }
            catch (MySqlException ex)
            {
                // the batch stops at its first error, as its last DONE
                reply.Error(50000 + (int)ex.ErrorCode, 16, ex.Message);
                // The ERROR above carries the MariaDB error code plus 50000 rather than SQL
                // Server's own error numbers, so callers that match particular SQL Server numbers
                // will not find them. SQL Server also goes on with a batch after many
                // statement-level errors, where this stops.
                reply.DoneToken(doneToken, (ushort)(0x0002 | (inProc ? 1 : 0)), 0, 0);
                failed = true;
            }
        }
        if (statements.Count == 0 && !inProc) reply.Done(0, 0, 0);
        if (inProc)
        {
            reply.ReturnStatus(failed ? 1 : 0);
            reply.DoneToken(0xFE, (ushort)(failed ? 0x0002 : 0), 0xE0, 0);
        }
    }

    async Task RunStatementAsync(string statement, List<MySqlParameter> parameters, TokenWriter reply, byte doneToken, ushort more)
    {
        foreach (var step in TSql.Translate(statement))
        {
            if (step.Condition != null)
            {
                using var check = NewCommand(step.Condition, parameters);
                if (Convert.ToInt64(await check.ExecuteScalarAsync()) == 0) break;
                continue;
            }
            using var cmd = NewCommand(step.Sql, parameters);
            using var reader = await cmd.ExecuteReaderAsync();
            if (reader.FieldCount > 0)
            {
                var types = reply.ColMetadata(reader);
                long rows = 0;
                while (await reader.ReadAsync())
                {
                    reply.Row(reader, types);
                    rows++;
                }
                reply.DoneToken(doneToken, (ushort)(0x0010 | more), 0xC1, rows);
            }
            else
            {
                await reader.CloseAsync();
                reply.DoneToken(doneToken, (ushort)(0x0010 | more), 0, Math.Max(0, reader.RecordsAffected));
            }
            return;
        }
        reply.DoneToken(doneToken, more, 0, 0);
    }

    MySqlCommand NewCommand(string sql, List<MySqlParameter> parameters)
    {
        var cmd = new MySqlCommand(sql, _db) { CommandTimeout = 180 };
        foreach (var p in parameters) cmd.Parameters.Add(p.Clone());
        return cmd;
    }

    sealed class TdsReader
    {
        readonly byte[] _p;
        public int Position;
        public TdsReader(byte[] p, int position) { _p = p; Position = position; }
        public byte Byte() => _p[Position++];
        public int UInt16() { int v = BitConverter.ToUInt16(_p, Position); Position += 2; return v; }
        public int Int32() { int v = BitConverter.ToInt32(_p, Position); Position += 4; return v; }
        public byte[] Bytes(int n) { var b = _p.AsSpan(Position, n).ToArray(); Position += n; return b; }
        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(_p, Position);
            Position += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int n; (n = Int32()) != 0;) ms.Write(Bytes(n));
            return ms.ToArray();
        }

        // A parameter's TYPE_INFO and value, as the client writes them.
        public object Value()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                {
                    Byte();
                    int n = Byte();
                    if (n == 0) return null;
                    var b = Bytes(n);
                    return type switch
                    {
                        0x26 => n switch { 1 => (object)(int)b[0], 2 => (int)BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) },
                        0x68 => b[0] != 0,
                        0x6D => n == 4 ? (double)BitConverter.ToSingle(b) : BitConverter.ToDouble(b),
                        _ => n == 4
                            ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                            : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(BitConverter.ToUInt32(b, 4) * 10 / 3.0)
                    };
                }
                case 0x28:
                {
                    int n = Byte();
                    if (n == 0) return null;
                    var b = Bytes(3);
                    return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
                }
                case 0xE7: case 0xA7:
                {
                    int max = UInt16();
                    byte[] collation = Bytes(5);
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else
                    {
                        int n = UInt16();
                        data = n == 0xFFFF ? null : Bytes(n);
                    }
                    if (data == null) return null;
                    if (type == 0xE7) return Encoding.Unicode.GetString(data);
                    int lcid = collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16;
                    // Varchar values are decoded as code page 1250 for the Polish LCID and as 1252
                    // for any other, while SQL Server uses the code page of whatever collation the
                    // client sent.
                    return (lcid == 0x0415 ? Cp1250 : Cp1252).GetString(data);
                }
                default:
                    // Parameter types other than these, such as decimal, varbinary or datetime2,
                    // throw and end the connection, while SQL Server accepts them.
                    throw new InvalidDataException($"parameter type 0x{type:X2} is not served");
            }
        }
    }
}
