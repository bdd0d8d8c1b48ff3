// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): the T-SQL engine. Each database is one SQLite
// file <name>.sqlite in the data folder; T-SQL is parsed with ScriptDom and run statement by statement on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public sealed class Engine : IEngine
    {
        internal readonly string Dir;

        public Engine(string dataDirectory)
        {
            Dir = Path.GetFullPath(dataDirectory);
            Directory.CreateDirectory(Dir);
            if (FindFile("master") == null) CreateDatabase("master");
        }

        public ISession Open(string database, string user)
        {
            if (string.IsNullOrEmpty(database)) database = "master";
            if (FindFile(database) == null)
                throw new SqlError(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.", 11);
            return new Session(this, database, user);
        }

        /// <summary>The file of a database (names match case-insensitively), or null.</summary>
        internal string FindFile(string name)
        {
            foreach (var f in Directory.GetFiles(Dir, "*.sqlite"))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        internal string[] DatabaseNames()
        {
            return Directory.GetFiles(Dir, "*.sqlite").Select(Path.GetFileNameWithoutExtension)
                .OrderBy(n => n.ToLowerInvariant() == "master" ? 0 : 1).ThenBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>database_id as sys.databases shows it: master 1, tempdb 2, the others by name; 0 when unknown.</summary>
        internal int DatabaseId(string name)
        {
            if (name.Equals("tempdb", StringComparison.OrdinalIgnoreCase)) return 2;
            int i = Array.FindIndex(DatabaseNames(), n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
            // Only master and tempdb get SQL Server's fixed ids. Any other database is numbered by
            // its place in name order, so the first one after master gets 3, and its id shifts
            // when a database that sorts before it is added. SQL Server instead keeps the id each
            // database was given when it was created.
            return i < 0 ? 0 : i == 0 ? 1 : i + 2;
        }

        internal void CreateDatabase(string name)
        {
            if (FindFile(name) != null)
                throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(Dir, name + ".sqlite")))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = Schema;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // Objects SQLite lacks: stored procedures and functions (text), creation dates, and the catalog views read by the code.
        const string Schema = @"PRAGMA journal_mode = WAL;
CREATE TABLE IF NOT EXISTS __objects(name NVARCHAR(128) PRIMARY KEY COLLATE NOCASE, type NVARCHAR(2), created DATETIME, modified DATETIME, body NVARCHAR(-1));
CREATE VIEW IF NOT EXISTS __sys_objects AS SELECT rowid AS object_id, name, type, created AS create_date, created AS modify_date FROM __objects;
CREATE VIEW IF NOT EXISTS __sys_tables AS SELECT rowid AS object_id, name, type, created AS create_date, created AS modify_date FROM __objects WHERE type='U';
CREATE VIEW IF NOT EXISTS __sys_views AS SELECT rowid AS object_id, name, type, created AS create_date FROM __objects WHERE type='V';
CREATE VIEW IF NOT EXISTS __sys_procedures AS SELECT rowid AS object_id, name, type, created AS create_date FROM __objects WHERE type='P';
CREATE VIEW IF NOT EXISTS __sys_columns AS SELECT o.rowid AS object_id, c.name AS name, c.cid + 1 AS column_id, c.""notnull"" = 0 AS is_nullable FROM __objects o, pragma_table_info(o.name) c WHERE o.type IN ('U','V');
CREATE VIEW IF NOT EXISTS __sys_default_constraints AS SELECT o.rowid AS parent_object_id, c.cid + 1 AS parent_column_id, '(' || c.dflt_value || ')' AS definition FROM __objects o, pragma_table_info(o.name) c WHERE o.type = 'U' AND c.dflt_value IS NOT NULL;
CREATE VIEW IF NOT EXISTS __sys_indexes AS SELECT o.rowid AS object_id, substr(m.name, length(m.tbl_name) + 2) AS name, m.sql LIKE 'CREATE UNIQUE%' AS is_unique FROM sqlite_master m JOIN __objects o ON o.name = m.tbl_name WHERE m.type = 'index' AND m.name LIKE m.tbl_name || '.%';
CREATE VIEW IF NOT EXISTS __sys_dm_db_index_usage_stats AS SELECT db_id() AS database_id, rowid AS object_id, modified AS last_user_update, modified AS last_user_seek, modified AS last_user_scan FROM __objects WHERE type = 'U' AND modified IS NOT NULL;
CREATE VIEW IF NOT EXISTS __information_schema_tables AS SELECT 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'V' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM __objects WHERE type IN ('U','V');
CREATE VIEW IF NOT EXISTS __information_schema_columns AS SELECT 'dbo' AS TABLE_SCHEMA, o.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.cid + 1 AS ORDINAL_POSITION, lower(CASE WHEN instr(c.type, '(') > 0 THEN substr(c.type, 1, instr(c.type, '(') - 1) ELSE c.type END) AS DATA_TYPE, CASE c.""notnull"" WHEN 1 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE FROM __objects o, pragma_table_info(o.name) c WHERE o.type IN ('U','V');";

        /// <summary>A stable id for a database name (database_id, service_broker_guid).</summary>
        internal static Guid NameGuid(string name)
        {
            using (var md5 = MD5.Create()) return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant())));
        }

        // ---- SQL Server types ----

        internal static SqlType TypeOf(string name, out int size)
        {
            size = -1;
            if (string.IsNullOrEmpty(name)) return SqlType.NVarChar;
            string n = name.Trim().ToLowerInvariant();
            int p = n.IndexOf('(');
            if (p > 0)
            {
                string arg = n.Substring(p + 1).TrimEnd(')').Split(',')[0].Trim();
                if (arg != "max") int.TryParse(arg, out size);
                n = n.Substring(0, p).Trim();
            }
            switch (n)
            {
                case "int": case "integer": return SqlType.Int;
                case "bigint": return SqlType.BigInt;
                case "smallint": return SqlType.SmallInt;
                case "tinyint": return SqlType.TinyInt;
                case "bit": return SqlType.Bit;
                case "float": case "double": return SqlType.Float;
                case "real": return SqlType.Real;
                case "decimal": case "numeric": return SqlType.Decimal;
                case "money": case "smallmoney": return SqlType.Money;
                case "varchar": return SqlType.VarChar;
                case "nchar": return SqlType.NChar;
                case "char": return SqlType.Char;
                // xml columns report as ntext here, where SQL Server reports them as xml.
                case "ntext": case "xml": size = -1; return SqlType.NText;
                case "text": size = -1; return SqlType.Text;
                case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": return SqlType.DateTime;
                case "date": return SqlType.Date;
                case "uniqueidentifier": return SqlType.UniqueIdentifier;
                case "varbinary": case "binary": return SqlType.VarBinary;
                case "timestamp": case "rowversion": size = 8; return SqlType.VarBinary;
                case "image": return SqlType.Image;
                // Any type name not listed here, an empty one included, counts as nvarchar,
                // whereas SQL Server rejects a type name it does not know.
                default: return SqlType.NVarChar;
            }
        }

        internal static bool IsText(SqlType t)
        {
            return t == SqlType.NVarChar || t == SqlType.VarChar || t == SqlType.NChar || t == SqlType.Char || t == SqlType.NText || t == SqlType.Text;
        }

        internal static bool IsNumber(SqlType t)
        {
            return t == SqlType.Int || t == SqlType.BigInt || t == SqlType.SmallInt || t == SqlType.TinyInt || t == SqlType.Bit
                || t == SqlType.Float || t == SqlType.Real || t == SqlType.Decimal || t == SqlType.Money;
        }

        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy/MM/dd HH:mm:ss.FFFFFFF",
            "yyyy-MM-dd", "yyyy/MM/dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-dd HH:mm", "yyyy/MM/dd HH:mm",
            "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy", "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss", "M/d/yyyy", "MMM d yyyy h:mmtt", "MMM d yyyy" };

        internal static bool TryDate(object v, out DateTime d)
        {
            d = default(DateTime);
            if (v is DateTime dt) { d = dt; return true; }
            var s = v as string;
            if (s == null) return false;
            s = s.Trim();
            return DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        /// <summary>A CLR value as SQLite stores it.</summary>
        internal static object ToStore(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                // Dates keep only milliseconds, so datetime2 loses its finer digits. Datetime
                // values are also not rounded to the .000, .003 and .007 steps that SQL Server
                // uses.
                case DateTime d: return d.ToString(DateFormat, CultureInfo.InvariantCulture);
                // The offset is dropped and only the clock time is kept, unlike SQL Server's
                // datetimeoffset, which stores the offset too.
                case DateTimeOffset o: return o.DateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
                case Guid g: return g.ToString().ToUpperInvariant();
                case bool b: return b ? 1L : 0L;
                // Decimal and money become a double, so digits past about 15 significant ones are
                // rounded away, unlike SQL Server's exact decimal storage.
                case decimal m: return (double)m;
                case TimeSpan t: return t.ToString();
                case char c: return c.ToString();
                case byte or sbyte or short or ushort or int or uint or long: return Convert.ToInt64(v);
                case float f: return (double)f;
                default: return v;
            }
        }

        /// <summary>A stored value as the CLR value of a SQL Server type; throws FormatException when it does not convert.</summary>
        internal static object ToClr(object v, SqlType t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is double dv && (t == SqlType.Int || t == SqlType.BigInt || t == SqlType.SmallInt || t == SqlType.TinyInt)) v = Math.Truncate(dv);
            switch (t)
            {
                case SqlType.Int: return Convert.ToInt32(Num(v), CultureInfo.InvariantCulture);
                case SqlType.BigInt: return Convert.ToInt64(Num(v), CultureInfo.InvariantCulture);
                case SqlType.SmallInt: return Convert.ToInt16(Num(v), CultureInfo.InvariantCulture);
                case SqlType.TinyInt: return Convert.ToByte(Num(v), CultureInfo.InvariantCulture);
                case SqlType.Bit: return Bit(v) != 0;
                case SqlType.Float: return Convert.ToDouble(Num(v), CultureInfo.InvariantCulture);
                case SqlType.Real: return Convert.ToSingle(Num(v), CultureInfo.InvariantCulture);
                case SqlType.Decimal: case SqlType.Money: return Convert.ToDecimal(Num(v), CultureInfo.InvariantCulture);
                case SqlType.DateTime: case SqlType.Date:
                    if (TryDate(v, out var d)) return t == SqlType.Date ? d.Date : d;
                    throw new FormatException();
                case SqlType.UniqueIdentifier: return v is Guid ? v : Guid.Parse(v is byte[] b16 && b16.Length == 16 ? new Guid(b16).ToString() : Convert.ToString(v, CultureInfo.InvariantCulture));
                case SqlType.VarBinary: case SqlType.Image:
                    if (v is long l) { var b8 = BitConverter.GetBytes(l); Array.Reverse(b8); return b8; }
                    return v is byte[] ? v : Encoding.UTF8.GetBytes(Text(v));
                default: return Text(v);
            }
        }

        static object Num(object v)
        {
            if (v is string s)
            {
                s = s.Trim();
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
                return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (v is byte[] b) return BlobInt(b);
            return v;
        }

        internal static long BlobInt(byte[] b)
        {
            long r = 0;
            for (int i = Math.Max(0, b.Length - 8); i < b.Length; i++) r = (r << 8) | b[i];
            return r;
        }

        internal static long Bit(object v)
        {
            if (v is string s)
            {
                s = s.Trim();
                if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
                if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
                return Convert.ToDouble(Num(s), CultureInfo.InvariantCulture) != 0 ? 1 : 0;
            }
            if (v is bool bo) return bo ? 1 : 0;
            return Convert.ToDouble(Num(v), CultureInfo.InvariantCulture) != 0 ? 1 : 0;
        }

        /// <summary>A value as SQL Server turns it into text.</summary>
        internal static string Text(object v)
        {
            switch (v)
            {
                case double d: return d.ToString("0.###############", CultureInfo.InvariantCulture);
                case byte[] b: return Encoding.UTF8.GetString(b);
                case DateTime dt: return dt.ToString(DateFormat, CultureInfo.InvariantCulture);
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }
    }
}
