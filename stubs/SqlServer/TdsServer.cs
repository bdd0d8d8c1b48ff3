// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): the TDS 7.4 protocol layer that SqlClient
// logs into; it hands SQL batches, RPC calls and transaction requests to the T-SQL engine (IEngine/ISession).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServer
{
    /// <summary>Listens on 127.0.0.1 and serves each client connection on its own thread.</summary>
    public sealed class TdsServer
    {
        readonly IEngine engine;
        readonly TcpListener listener;
        int spid = 50;

        public TdsServer(IEngine engine, int port)
        {
            this.engine = engine;
            // The listener is bound to the loopback address only, so clients on other machines
            // cannot connect, whereas SQL Server can listen on any network interface it is
            // configured for.
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start() => listener.Start();

        public void Run()
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var connection = new TdsConnection(engine, client.Client, (ushort)Interlocked.Increment(ref spid));
                new Thread(connection.Run) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One client connection: reads request messages and writes token streams back in packets.</summary>
    sealed class TdsConnection
    {
        /// <summary>
        /// Every string column, string return value and the login's collation change report this
        /// one collation, whereas SQL Server reports each database's and column's own collation.
        /// </summary>
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        static readonly byte[] None = new byte[0];
        static readonly Encoding Ansi;

        static TdsConnection()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1252);
        }

        readonly IEngine engine;
        readonly Socket socket;
        readonly NetworkStream stream;
        readonly ushort spid;
        readonly MemoryStream output = new MemoryStream();
        readonly BinaryWriter w;
        int packetSize = 4096;
        byte packetId;
        bool attention;
        ISession session;
        string loginDatabase, user, database;
        long transaction, transactions;

        public TdsConnection(IEngine engine, Socket socket, ushort spid)
        {
            this.engine = engine;
            this.socket = socket;
            this.spid = spid;
            stream = new NetworkStream(socket, true);
            w = new BinaryWriter(output);
        }

        public void Run()
        {
            try
            {
                byte[] message;
                while ((message = ReadMessage(out byte type, out byte status)) != null)
                {
                    attention = false;
                    packetId = 1;
                    if ((status & 0x08) != 0 && session != null)
                        Reset();
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(message); break;
                        case 0x01: Batch(message); break;
                        case 0x03: Rpc(message); break;
                        case 0x0E: TransactionRequest(message); break;
                        case 0x06: Done(0xFD, 0x20, 0); Send(true); break;
                    }
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally
            {
                session?.Dispose();
                stream.Dispose();
            }
        }

        // ---- packets ----

        byte[] ReadMessage(out byte type, out byte status)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (!ReadExactly(header))
                    return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                var data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(data))
                    return null;
                body.Write(data);
                if ((header[1] & 1) != 0)
                    return body.ToArray();
            }
        }

        bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        /// <summary>Sends the full packets written so far (all of it, ending the message, when last), and
        /// notices an attention packet that the client sent meanwhile.</summary>
        void Send(bool last)
        {
            int payload = packetSize - 8, length = (int)output.Length, offset = 0;
            byte[] data = output.GetBuffer();
            for (; length - offset > payload || last; offset += payload)
            {
                int n = Math.Min(payload, length - offset);
                bool end = last && offset + n == length;
                var packet = new byte[n + 8];
                packet[0] = 4;
                packet[1] = (byte)(end ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                if (end)
                {
                    offset = length;
                    break;
                }
            }
            var rest = data.AsSpan(offset, length - offset).ToArray();
            output.SetLength(0);
            output.Write(rest);
            while (!last && !attention && socket.Available >= 8)
                attention = ReadMessage(out byte type, out _) == null || type == 6;
        }

        // ---- login ----

        void PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off), terminator, then the data.
            byte[] options = { 0, 1, 2, 3, 4 };
            byte[][] values = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write(options[i]);
                w.Write((byte)(offset >> 8));
                w.Write((byte)offset);
                w.Write((byte)0);
                w.Write((byte)values[i].Length);
                offset += values[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var value in values)
                w.Write(value);
            Send(true);
        }

        void Login(byte[] m)
        {
            string Field(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), 2 * BitConverter.ToUInt16(m, at + 2));
            // The password field is never read, and integrated security runs no SSPI exchange: the
            // user becomes the login's host name field joined to the account this process runs as.
            // SQL Server instead checks the password, or authenticates the Windows account through
            // SSPI.
            bool integrated = (m[25] & 0x80) != 0;
            user = integrated ? Field(36) + "\\" + Environment.UserName : Field(40);
            loginDatabase = Field(68);
            if (loginDatabase.Length == 0)
                loginDatabase = "master";
            try
            {
                session = engine.Open(loginDatabase, user);
            }
            catch (SqlError e)
            {
                Error(e, "");
                Error(new SqlError(18456, "Login failed for user '" + user + "'.", 14, 1), "");
                Done(0xFD, 2, 0);
                Send(true);
                return;
            }
            database = session.Database;
            EnvChange(1, database, "master");
            Error(new SqlError(5701, "Changed database context to '" + database + "'.", 0, 2), "");
            EnvChange(7, Collation, None);
            const string program = "Microsoft SQL Server";
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + 2 * program.Length));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0, 0, 4 });
            BVarChar(program);
            w.Write(new byte[] { 16, 0, 0x03, 0xE8 });
            int size = BitConverter.ToInt32(m, 8);
            size = size < 512 ? 4096 : Math.Min(size, 32767);
            EnvChange(4, size.ToString(CultureInfo.InvariantCulture), "4096");
            // When the client sends a feature extension block, only the terminator is written
            // back, so none of the requested features are acknowledged, whereas SQL Server
            // acknowledges those it supports.
            if ((m[27] & 0x10) != 0)
            {
                w.Write((byte)0xAE);
                w.Write((byte)0xFF);
            }
            Done(0xFD, 0, 0);
            Send(true);
            packetSize = size;
        }

        /// <summary>Resets the session to its state after login, as the pool asks before it hands a connection out again.</summary>
        void Reset()
        {
            session.Dispose();
            session = null;
            transaction = 0;
            session = engine.Open(loginDatabase, user);
            EnvChange(18, None, None);
            DatabaseChanged();
        }

        // ---- requests ----

        void Batch(byte[] m)
        {
            int start = BitConverter.ToInt32(m, 0);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            bool ok = Execute(() => session.ExecuteBatch(sql), 0xFD, null, "");
            Done(0xFD, attention ? 0x20 : ok ? 0 : 2, 0);
            Send(true);
        }

        void Rpc(byte[] m)
        {
            var r = new Reader(m, BitConverter.ToInt32(m, 0));
            while (!attention && r.Pos < m.Length)
            {
                int nameLength = r.U16();
                string procedure = nameLength != 0xFFFF ? r.Chars(nameLength) : r.U16() is var id && id == 10 ? "sp_executesql" : "sp_procid" + id;
                r.U16();
                var parameters = new List<Parameter>();
                while (r.Pos < m.Length && m[r.Pos] != 0xFF)
                    parameters.Add(ReadParameter(r));
                bool more = ++r.Pos < m.Length;
                bool ok = Execute(() => session.ExecuteRpc(procedure, parameters), 0xFF, parameters, procedure);
                if (!attention)
                    Done(0xFE, (more ? 1 : 0) | (ok ? 0 : 2), 0);
            }
            if (attention)
                Done(0xFD, 0x20, 0);
            Send(true);
        }

        void TransactionRequest(byte[] m)
        {
            var r = new Reader(m, BitConverter.ToInt32(m, 0));
            int request = r.U16();
            string sql = request switch
            {
                5 => "BEGIN TRANSACTION",
                7 => "COMMIT TRANSACTION",
                8 => "ROLLBACK TRANSACTION",
                9 => "SAVE TRANSACTION",
                _ => null
            }, name = "";
            bool ok = true;
            if (sql != null)
            {
                // The isolation level byte of a begin request is read and dropped, so it never
                // changes the session's isolation level, whereas SQL Server applies a nonzero
                // level when it begins the transaction.
                if (request == 5)
                    r.U8(); // isolation level
                name = r.Chars(r.U8());
                if (name.Length > 0)
                    sql += " [" + name.Replace("]", "]]") + "]";
                ok = Execute(() => session.ExecuteBatch(sql), 0xFD, null, "");
            }
            // A transaction descriptor ENVCHANGE is written only for transaction manager requests,
            // so BEGIN, COMMIT or ROLLBACK run inside a SQL batch or RPC leave the client's
            // descriptor as it was, whereas SQL Server reports those transaction changes as well.
            if (ok && request == 5)
                EnvChange(8, BitConverter.GetBytes(transaction = ++transactions), None);
            else if (ok && transaction != 0 && (request == 7 || request == 8 && name.Length == 0))
            {
                EnvChange((byte)(request == 7 ? 9 : 10), None, BitConverter.GetBytes(transaction));
                transaction = 0;
            }
            Done(0xFD, ok ? 0 : 2, 0);
            Send(true);
        }

        /// <summary>Writes the results of a batch or RPC call as they come; false when it ended with an error.</summary>
        bool Execute(Func<IEnumerable<Result>> run, byte done, List<Parameter> request, string procedure)
        {
            try
            {
                using (var results = run().GetEnumerator())
                    while (!attention && results.MoveNext())
                    {
                        switch (results.Current)
                        {
                            case RowSet set:
                                WriteRowSet(set);
                                Done(done, 0x11, 0xC1, set.Rows.Count);
                                break;
                            case RowCount count:
                                Done(done, 0x11, 0, count.Count);
                                break;
                            case ReturnStatus status:
                                w.Write((byte)0x79);
                                w.Write(status.Value);
                                break;
                            case OutputParameters outputs:
                                foreach (var p in outputs.Parameters)
                                    ReturnValue(p, request);
                                break;
                        }
                        DatabaseChanged();
                        Send(false);
                    }
                DatabaseChanged();
                return true;
            }
            catch (SqlError e)
            {
                DatabaseChanged();
                Error(e, request == null ? "" : procedure);
            }
            catch (Exception e) when (!(e is IOException))
            {
                Console.Error.WriteLine(e);
                Error(new SqlError(50000, e.Message), "");
            }
            return false;
        }

        void DatabaseChanged()
        {
            string now = session.Database;
            if (now == database)
                return;
            EnvChange(1, now, database);
            Error(new SqlError(5701, "Changed database context to '" + now + "'.", 0, 1), "");
            database = now;
        }

        // ---- tokens ----

        void Done(byte token, int status, int command, long count = 0)
        {
            w.Write(token);
            w.Write((ushort)status);
            w.Write((ushort)command);
            w.Write(count);
        }

        void EnvChange(byte type, string now, string before)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + 2 * (now.Length + before.Length)));
            w.Write(type);
            BVarChar(now);
            BVarChar(before);
        }

        void EnvChange(byte type, byte[] now, byte[] before)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + now.Length + before.Length));
            w.Write(type);
            w.Write((byte)now.Length);
            w.Write(now);
            w.Write((byte)before.Length);
            w.Write(before);
        }

        /// <summary>An ERROR token, or INFO for a message of class 10 or less.</summary>
        void Error(SqlError e, string procedure)
        {
            string message = e.Message, server = Environment.MachineName;
            if (message.Length > 4000)
                message = message.Substring(0, 4000);
            w.Write((byte)(e.Class > 10 ? 0xAA : 0xAB));
            w.Write((ushort)(14 + 2 * (message.Length + server.Length + procedure.Length)));
            w.Write(e.Number);
            w.Write(e.State);
            w.Write(e.Class);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            BVarChar(procedure);
            w.Write(e.LineNumber);
        }

        void BVarChar(string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        void WriteRowSet(RowSet set)
        {
            w.Write((byte)0x81);
            w.Write((ushort)set.Columns.Count);
            foreach (var c in set.Columns)
            {
                w.Write(0);
                w.Write((ushort)(c.Nullable ? 1 : 0));
                TypeInfo(c.Type, c.Size, c.Precision, c.Scale);
                if (c.Type == SqlType.Text || c.Type == SqlType.NText || c.Type == SqlType.Image)
                    w.Write((byte)0); // no table name parts
                BVarChar(c.Name ?? "");
            }
            foreach (var row in set.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < set.Columns.Count; i++)
                    Value(set.Columns[i].Type, set.Columns[i].Size, set.Columns[i].Scale, row[i]);
                if (output.Length >= packetSize)
                    Send(false);
                if (attention)
                    return;
            }
        }

        void ReturnValue(Parameter p, List<Parameter> request)
        {
            string name = p.Name.StartsWith("@") ? p.Name : "@" + p.Name;
            int ordinal = request.FindIndex(q => string.Equals(q.Name, name, StringComparison.OrdinalIgnoreCase));
            w.Write((byte)0xAC);
            w.Write((ushort)Math.Max(ordinal, 0));
            BVarChar(name);
            w.Write((byte)1);
            w.Write(0);
            w.Write((ushort)1);
            TypeInfo(p.Type, p.Size, p.Precision, p.Scale);
            Value(p.Type, p.Size, p.Scale, p.Value);
        }

        static bool Unicode(SqlType t) => t == SqlType.NVarChar || t == SqlType.NChar || t == SqlType.NText;

        static bool IsMax(SqlType t, int size) => size <= 0 || size > (Unicode(t) ? 4000 : 8000);

        static int IntSize(SqlType t) => t switch { SqlType.TinyInt => 1, SqlType.SmallInt => 2, SqlType.Int => 4, _ => 8 };

        void TypeInfo(SqlType t, int size, byte precision, byte scale)
        {
            switch (t)
            {
                case SqlType.TinyInt: case SqlType.SmallInt: case SqlType.Int: case SqlType.BigInt:
                    w.Write((byte)0x26); w.Write((byte)IntSize(t)); break;
                case SqlType.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case SqlType.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                case SqlType.Real: w.Write((byte)0x6D); w.Write((byte)4); break;
                case SqlType.Money: w.Write((byte)0x6E); w.Write((byte)8); break;
                case SqlType.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                case SqlType.Date: w.Write((byte)0x28); break;
                case SqlType.UniqueIdentifier: w.Write((byte)0x24); w.Write((byte)16); break;
                case SqlType.Decimal:
                    w.Write((byte)0x6A); w.Write((byte)17); w.Write(precision == 0 ? (byte)18 : precision); w.Write(scale); break;
                case SqlType.NVarChar: case SqlType.NChar: case SqlType.VarChar: case SqlType.Char:
                    bool max = IsMax(t, size), wide = Unicode(t);
                    w.Write((byte)(max || t == SqlType.NVarChar || t == SqlType.VarChar ? (wide ? 0xE7 : 0xA7) : (wide ? 0xEF : 0xAF)));
                    w.Write((ushort)(max ? 0xFFFF : wide ? 2 * size : size));
                    w.Write(Collation);
                    break;
                case SqlType.VarBinary:
                    w.Write((byte)0xA5); w.Write((ushort)(IsMax(t, size) ? 0xFFFF : size)); break;
                case SqlType.NText: w.Write((byte)0x63); w.Write(0x7FFFFFFE); w.Write(Collation); break;
                case SqlType.Text: w.Write((byte)0x23); w.Write(0x7FFFFFFF); w.Write(Collation); break;
                case SqlType.Image: w.Write((byte)0x22); w.Write(0x7FFFFFFF); break;
            }
        }

        void Value(SqlType t, int size, byte scale, object v)
        {
            bool isNull = v == null || v is DBNull;
            var culture = CultureInfo.InvariantCulture;
            switch (t)
            {
                case SqlType.TinyInt: case SqlType.SmallInt: case SqlType.Int: case SqlType.BigInt:
                    if (isNull) { w.Write((byte)0); break; }
                    w.Write((byte)IntSize(t));
                    if (t == SqlType.TinyInt) w.Write(Convert.ToByte(v, culture));
                    else if (t == SqlType.SmallInt) w.Write(Convert.ToInt16(v, culture));
                    else if (t == SqlType.Int) w.Write(Convert.ToInt32(v, culture));
                    else w.Write(Convert.ToInt64(v, culture));
                    break;
                case SqlType.Bit:
                    if (isNull) w.Write((byte)0);
                    else { w.Write((byte)1); w.Write(Convert.ToBoolean(v, culture)); }
                    break;
                case SqlType.Float:
                    if (isNull) w.Write((byte)0);
                    else { w.Write((byte)8); w.Write(Convert.ToDouble(v, culture)); }
                    break;
                case SqlType.Real:
                    if (isNull) w.Write((byte)0);
                    else { w.Write((byte)4); w.Write(Convert.ToSingle(v, culture)); }
                    break;
                case SqlType.Money:
                    if (isNull) { w.Write((byte)0); break; }
                    long money = (long)Math.Round(Convert.ToDecimal(v, culture) * 10000m);
                    w.Write((byte)8); w.Write((int)(money >> 32)); w.Write((int)money);
                    break;
                case SqlType.DateTime:
                    if (isNull) { w.Write((byte)0); break; }
                    var d = Convert.ToDateTime(v, culture);
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    w.Write((byte)8); w.Write(days); w.Write((uint)ticks);
                    break;
                case SqlType.Date:
                    if (isNull) { w.Write((byte)0); break; }
                    int day = (int)(Convert.ToDateTime(v, culture).Ticks / TimeSpan.TicksPerDay);
                    w.Write((byte)3); w.Write((byte)day); w.Write((byte)(day >> 8)); w.Write((byte)(day >> 16));
                    break;
                case SqlType.UniqueIdentifier:
                    if (isNull) { w.Write((byte)0); break; }
                    w.Write((byte)16); w.Write((v is Guid g ? g : v is byte[] b ? new Guid(b) : Guid.Parse(Convert.ToString(v, culture))).ToByteArray());
                    break;
                case SqlType.Decimal:
                    if (isNull) { w.Write((byte)0); break; }
                    var value = Math.Round(Convert.ToDecimal(v, culture), Math.Min((int)scale, 28));
                    int[] bits = decimal.GetBits(value);
                    var magnitude = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0])
                        * BigInteger.Pow(10, scale - (bits[3] >> 16 & 0xFF));
                    var bytes = new byte[16];
                    magnitude.ToByteArray(true).CopyTo(bytes, 0);
                    w.Write((byte)17); w.Write((byte)(value < 0 ? 0 : 1)); w.Write(bytes);
                    break;
                default:
                    byte[] data = isNull ? null
                        : t == SqlType.VarBinary || t == SqlType.Image ? (v is Guid id ? id.ToByteArray() : (byte[])v)
                        : (Unicode(t) ? Encoding.Unicode : Ansi).GetBytes(Convert.ToString(v, culture));
                    if (t == SqlType.Text || t == SqlType.NText || t == SqlType.Image)
                    {
                        if (data == null) { w.Write((byte)0); break; }
                        w.Write((byte)16); w.Write(new byte[24]); w.Write(data.Length); w.Write(data);
                    }
                    else if (IsMax(t, size))
                    {
                        if (data == null) { w.Write(ulong.MaxValue); break; }
                        w.Write((ulong)data.Length);
                        if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                        w.Write(0);
                    }
                    else if (data == null)
                        w.Write((ushort)0xFFFF);
                    else
                    {
                        w.Write((ushort)data.Length); w.Write(data);
                    }
                    break;
            }
        }

        // ---- RPC parameters ----

        Parameter ReadParameter(Reader r)
        {
            var p = new Parameter { Name = r.Chars(r.U8()) };
            p.IsOutput = (r.U8() & 1) != 0;
            byte type = r.U8();
            int length;
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    length = r.U8();
                    Fixed(p, type, length, r.U8(), r);
                    break;
                case 0x6A: case 0x6C:
                    r.U8();
                    p.Type = SqlType.Decimal;
                    p.Precision = r.U8();
                    p.Scale = r.U8();
                    if ((length = r.U8()) > 0)
                    {
                        bool positive = r.U8() == 1;
                        var m = new BigInteger(r.Bytes(length - 1), true);
                        var bytes = new byte[12];
                        m.ToByteArray(true).CopyTo(bytes, 0);
                        p.Value = new decimal(BitConverter.ToInt32(bytes, 0), BitConverter.ToInt32(bytes, 4), BitConverter.ToInt32(bytes, 8), !positive, p.Scale);
                    }
                    break;
                case 0x28:
                    p.Type = SqlType.Date;
                    if (r.U8() > 0)
                        p.Value = new DateTime(Date(r) * TimeSpan.TicksPerDay);
                    break;
                // Parameters of time, datetime2 and datetimeoffset lose their types here. Time
                // becomes an NVarChar string such as "12:30:00". Datetime2 becomes a DateTime
                // parameter. Datetimeoffset becomes a DateTime shifted by its offset in minutes,
                // and the offset itself is dropped. SQL Server keeps all three types as sent.
                case 0x29: case 0x2A: case 0x2B:
                    byte scale = r.U8();
                    p.Type = type == 0x29 ? SqlType.NVarChar : SqlType.DateTime;
                    if ((length = r.U8()) == 0)
                        break;
                    var time = new byte[8];
                    r.Bytes(type == 0x29 ? length : type == 0x2A ? length - 3 : length - 5).CopyTo(time, 0);
                    long ticks = BitConverter.ToInt64(time, 0) * (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29)
                        p.Value = new TimeSpan(ticks).ToString("c");
                    else
                        p.Value = new DateTime(Date(r) * TimeSpan.TicksPerDay + ticks).AddMinutes(type == 0x2B ? (short)r.U16() : 0);
                    break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    int max = r.U16();
                    bool wide = type == 0xE7 || type == 0xEF, binary = type == 0xA5 || type == 0xAD;
                    if (!binary)
                        r.Pos += 5;
                    p.Type = binary ? SqlType.VarBinary : type == 0xE7 ? SqlType.NVarChar : type == 0xEF ? SqlType.NChar : type == 0xA7 ? SqlType.VarChar : SqlType.Char;
                    p.Size = max == 0xFFFF ? -1 : wide ? max / 2 : max;
                    Data(p, max == 0xFFFF ? Plp(r) : (length = r.U16()) == 0xFFFF ? null : r.Bytes(length));
                    break;
                case 0x23: case 0x63: case 0x22:
                    r.I32();
                    if (type != 0x22)
                        r.Pos += 5;
                    p.Type = type == 0x23 ? SqlType.Text : type == 0x63 ? SqlType.NText : SqlType.Image;
                    Data(p, (length = r.I32()) == -1 ? null : r.Bytes(length));
                    break;
                // An xml parameter skips any schema collection names and reaches the engine as
                // NVarChar text with a leading byte order mark removed, whereas SQL Server types
                // it as xml and checks that it is well formed.
                case 0xF1:
                    if (r.U8() != 0)
                    {
                        r.Chars(r.U8());
                        r.Chars(r.U8());
                        r.Chars(r.U16());
                    }
                    p.Type = SqlType.NText;
                    Data(p, Plp(r));
                    p.Type = SqlType.NVarChar;
                    p.Value = (p.Value as string)?.TrimStart('\uFEFF') ?? p.Value;
                    break;
                // Table-valued, sql_variant, UDT and any other type codes not handled above end
                // the whole RPC request with error 8009, whereas SQL Server accepts those
                // parameter types.
                default:
                    throw new SqlError(8009, "The incoming RPC request has an unsupported parameter type 0x" + type.ToString("X2") + ".");
            }
            return p;
        }

        static int Date(Reader r) => r.U8() | r.U8() << 8 | r.U8() << 16;

        /// <summary>Reads a value of a nullable fixed-size type (INTN, BITN, FLTN, MONEYN, DATETIMN, GUID) that holds n bytes.</summary>
        static void Fixed(Parameter p, int kind, int declared, int n, Reader r)
        {
            p.Type = kind switch
            {
                0x26 => declared == 1 ? SqlType.TinyInt : declared == 2 ? SqlType.SmallInt : declared == 4 ? SqlType.Int : SqlType.BigInt,
                0x68 => SqlType.Bit,
                0x6D => declared == 4 ? SqlType.Real : SqlType.Float,
                0x6E => SqlType.Money,
                0x6F => SqlType.DateTime,
                _ => SqlType.UniqueIdentifier
            };
            if (n == 0)
                return;
            var b = r.Bytes(n);
            if (kind == 0x26)
                p.Value = n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : (object)BitConverter.ToInt64(b);
            else if (kind == 0x68)
                p.Value = b[0] != 0;
            else if (kind == 0x6D)
                p.Value = n == 4 ? BitConverter.ToSingle(b) : (object)BitConverter.ToDouble(b);
            else if (kind == 0x6E)
                p.Value = (n == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
            else if (kind == 0x6F)
                p.Value = n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
            else
                p.Value = new Guid(b);
        }

        static void Data(Parameter p, byte[] data)
        {
            if (data == null)
                return;
            p.Value = p.Type == SqlType.VarBinary || p.Type == SqlType.Image ? data
                : (Unicode(p.Type) ? Encoding.Unicode : Ansi).GetString(data);
        }

        static byte[] Plp(Reader r)
        {
            if (r.I64() == -1)
                return null;
            var data = new MemoryStream();
            for (int n; (n = r.I32()) > 0; )
                data.Write(r.Bytes(n));
            return data.ToArray();
        }

        sealed class Reader
        {
            readonly byte[] m;
            public int Pos;
            public Reader(byte[] m, int pos) { this.m = m; Pos = pos; }
            public byte U8() => m[Pos++];
            public int U16() { Pos += 2; return BitConverter.ToUInt16(m, Pos - 2); }
            public int I32() { Pos += 4; return BitConverter.ToInt32(m, Pos - 4); }
            public long I64() { Pos += 8; return BitConverter.ToInt64(m, Pos - 8); }
            public byte[] Bytes(int n) { Pos += n; return m.AsSpan(Pos - n, n).ToArray(); }
            public string Chars(int n) { Pos += 2 * n; return Encoding.Unicode.GetString(m, Pos - 2 * n, 2 * n); }
        }
    }
}
