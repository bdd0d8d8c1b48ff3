// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): T-SQL built-in functions that SQLite lacks,
// registered on each connection of a session (date parts, CONVERT styles, + on strings, LEN, CHARINDEX, STUFF...).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Registers T-SQL built-in functions on a SQLite connection as C# delegates that close over
    /// the session s, which supplies variables, DATEFIRST, the database name and the user. Date
    /// arguments are read through Engine.TryDate, and computed dates come back as text in
    /// Engine.DateFormat. Errors are stored in Session.FunctionError by Raise before the caller
    /// throws them.
    /// </summary>
    internal static class EngineFunctions
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void Register(SqliteConnection c, Session s)
        {
            c.CreateFunction("len", (object v) => v is DBNull || v == null ? (object)DBNull.Value : (long)Engine.Text(v).TrimEnd(' ').Length, false);
            // For every text value this counts two bytes per character, unlike SQL Server, which
            // counts one byte per character for char and varchar.
            c.CreateFunction("datalength", (object v) => v is DBNull || v == null ? (object)DBNull.Value : (long)(v is byte[] b ? b.Length : Engine.Text(v).Length * 2), false);
            c.CreateFunction("charindex", (object a, object b) => CharIndex(a, b, 1), false);
            c.CreateFunction("charindex", (object a, object b, object st) => CharIndex(a, b, Convert.ToInt32(st ?? 1)), false);
            c.CreateFunction("getdate", () => DateTime.Now.ToString(Engine.DateFormat, Inv), false);
            c.CreateFunction("sysdatetime", () => DateTime.Now.ToString(Engine.DateFormat, Inv), false);
            c.CreateFunction("getutcdate", () => DateTime.UtcNow.ToString(Engine.DateFormat, Inv), false);
            c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            c.CreateFunction("stuff", (object v, long st, long len, object rep) => Stuff(v, st, len, rep), false);
            c.CreateFunction("__right", (object v, long n) => v is DBNull || v == null ? (object)DBNull.Value : Right(Engine.Text(v), n), false);
            c.CreateFunction("reverse", (object v) => v is DBNull || v == null ? (object)DBNull.Value : new string(Engine.Text(v).Reverse().ToArray()), false);
            c.CreateFunction("replicate", (object v, long n) => v is DBNull || v == null ? (object)DBNull.Value : string.Concat(Enumerable.Repeat(Engine.Text(v), (int)Math.Max(0, n))), false);
            c.CreateFunction("space", (long n) => new string(' ', (int)Math.Max(0, n)), false);
            c.CreateFunction("isnumeric", (object v) => v is long || v is double ? 1L : v is string t && double.TryParse(t, NumberStyles.Any, Inv, out _) ? 1L : 0L, false);
            c.CreateFunction("ceiling", (double v) => Math.Ceiling(v), false);
            c.CreateFunction("__floor", (double v) => Math.Floor(v), false);
            c.CreateFunction("year", (object v) => Part("year", v, s), false);
            c.CreateFunction("month", (object v) => Part("month", v, s), false);
            c.CreateFunction("day", (object v) => Part("day", v, s), false);
            c.CreateFunction("datepart", (string p, object v) => Part(p, v, s), false);
            c.CreateFunction("datename", (string p, object v) => Name(p, v, s), false);
            c.CreateFunction("dateadd", (string p, object n, object v) => Add(p, n, v), false);
            c.CreateFunction("datediff", (string p, object a, object b) => Diff(p, a, b), false);
            c.CreateFunction("object_id", (string n) => s.ObjectId(n), false);
            // This stub ignores the type argument, unlike SQL Server, where OBJECT_ID returns NULL
            // when the object is not of that type.
            c.CreateFunction("object_id", (string n, string type) => s.ObjectId(n), false);
            // This stub has no length check, unlike SQL Server, which returns NULL when the input
            // is longer than 128 characters.
            c.CreateFunction("quotename", (object v) => v is DBNull || v == null ? (object)DBNull.Value : "[" + Engine.Text(v).Replace("]", "]]") + "]", false);
            c.CreateFunction("col_length", (string t, string col) => s.ColLength(t, col), false);
            c.CreateFunction("__var", (string n) => s.GetVar(n), false);
            c.CreateFunction("__set", (string n, object v) => s.SetVar(n, v), false);
            c.CreateFunction("__add", (object a, object b) => Plus(a, b), false);
            c.CreateFunction("__conv", (object v, string type, object style) => Conv(v, type, style), false);
            c.CreateFunction("__dt", (object v) => Engine.TryDate(v, out var d) ? d.ToString(Engine.DateFormat, Inv) : v, false);
            c.CreateFunction("__xml", (object v) => v is DBNull || v == null ? (object)DBNull.Value : Engine.Text(v).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), false);
            c.CreateFunction("db_name", () => s.Database, false);
            c.CreateFunction("db_id", () => (long)s.Engine.DatabaseId(s.Database), false);
            c.CreateFunction("db_id", (string n) => s.Engine.DatabaseId(n) is int i && i > 0 ? (object)(long)i : DBNull.Value, false);
            // This stub always returns 'dbo', whereas SQL Server returns the database user name of
            // the current context.
            c.CreateFunction("user_name", () => "dbo", false);
            c.CreateFunction("suser_sname", () => s.User, false);
            c.CreateFunction("suser_name", () => s.User, false);
            c.CreateFunction("host_name", () => Environment.MachineName, false);
            c.CreateFunction("app_name", () => "", false);
        }

        static object CharIndex(object find, object v, int start)
        {
            if (find is DBNull || v is DBNull || find == null || v == null) return DBNull.Value;
            string f = Engine.Text(find), t = Engine.Text(v);
            if (start < 1) start = 1;
            if (start > t.Length) return 0L;
            return (long)(t.IndexOf(f, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }

        static object Stuff(object v, long st, long len, object rep)
        {
            if (v is DBNull || v == null) return DBNull.Value;
            string t = Engine.Text(v);
            if (st < 1 || st > t.Length || len < 0) return DBNull.Value;
            int end = (int)Math.Min(t.Length, st - 1 + len);
            return t.Substring(0, (int)st - 1) + (rep is DBNull || rep == null ? "" : Engine.Text(rep)) + t.Substring(end);
        }

        static string Right(string t, long n) { return n >= t.Length ? t : t.Substring(t.Length - (int)Math.Max(0, n)); }

        static string Unit(string p)
        {
            switch (p.ToLowerInvariant().Trim('\'', '"', '[', ']'))
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "dd": case "d": case "day": return "day";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                case "isowk": case "isoww": case "iso_week": return "iso_week";
                default: throw Raise(new SqlError(155, "'" + p + "' is not a recognized datepart option.", 15));
            }
        }

        static object Part(string p, object v, Session s)
        {
            if (!Engine.TryDate(v, out var d)) return DBNull.Value;
            switch (Unit(p))
            {
                case "year": return (long)d.Year;
                case "quarter": return (long)((d.Month - 1) / 3 + 1);
                case "month": return (long)d.Month;
                case "dayofyear": return (long)d.DayOfYear;
                case "day": return (long)d.Day;
                case "week":
                    var jan1 = new DateTime(d.Year, 1, 1);
                    int off = (WeekDay(jan1, s.DateFirst) - 1);
                    return (long)((d.DayOfYear - 1 + off) / 7 + 1);
                case "weekday": return (long)WeekDay(d, s.DateFirst);
                case "hour": return (long)d.Hour;
                case "minute": return (long)d.Minute;
                case "second": return (long)d.Second;
                case "millisecond": return (long)d.Millisecond;
                default: return (long)ISOWeek.GetWeekOfYear(d);
            }
        }

        static int WeekDay(DateTime d, int dateFirst) { return ((int)d.DayOfWeek - (dateFirst % 7) + 7) % 7 + 1; }

        static object Name(string p, object v, Session s)
        {
            if (!Engine.TryDate(v, out var d)) return DBNull.Value;
            string u = Unit(p);
            if (u == "month") return d.ToString("MMMM", Inv);
            if (u == "weekday") return d.ToString("dddd", Inv);
            return Engine.Text(Part(p, v, s));
        }

        static object Add(string p, object n, object v)
        {
            if (n is DBNull || n == null || !Engine.TryDate(v, out var d)) return DBNull.Value;
            double k = Convert.ToDouble(n is string ns ? double.Parse(ns, Inv) : n, Inv);
            int i = (int)k;
            switch (Unit(p))
            {
                case "year": d = d.AddYears(i); break;
                case "quarter": d = d.AddMonths(3 * i); break;
                case "month": d = d.AddMonths(i); break;
                case "dayofyear": case "day": case "weekday": d = d.AddDays(i); break;
                case "week": case "iso_week": d = d.AddDays(7 * i); break;
                case "hour": d = d.AddHours(i); break;
                case "minute": d = d.AddMinutes(i); break;
                case "second": d = d.AddSeconds(i); break;
                default: d = d.AddMilliseconds(i); break;
            }
            return d.ToString(Engine.DateFormat, Inv);
        }

        static object Diff(string p, object a, object b)
        {
            if (!Engine.TryDate(a, out var x) || !Engine.TryDate(b, out var y)) return DBNull.Value;
            switch (Unit(p))
            {
                case "year": return (long)(y.Year - x.Year);
                case "quarter": return (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3);
                case "month": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                case "week": case "iso_week": return (long)((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7);
                case "hour": return (long)Math.Floor((Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)) / (double)TimeSpan.TicksPerHour);
                case "minute": return (long)Math.Floor((Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)) / (double)TimeSpan.TicksPerMinute);
                case "second": return (long)Math.Floor((Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)) / (double)TimeSpan.TicksPerSecond);
                case "millisecond": return (long)(y - x).TotalMilliseconds;
                default: return (long)(y.Date - x.Date).TotalDays;
            }
        }

        static long Trunc(DateTime d, long unit) { return d.Ticks / unit * unit; }

        /// <summary>T-SQL +: strings join, numbers add, NULL stays NULL.</summary>
        internal static object Plus(object a, object b)
        {
            if (a == null || b == null || a is DBNull || b is DBNull) return DBNull.Value;
            if (a is string sa && b is string sb) return sa + sb;
            if (a is byte[] ba && b is byte[] bb) return ba.Concat(bb).ToArray();
            object na = Numeric(a), nb = Numeric(b);
            if (na == null || nb == null)
            {
                if (Engine.TryDate(a, out var d) && nb != null) return d.AddDays(Convert.ToDouble(nb, Inv)).ToString(Engine.DateFormat, Inv);
                if (a is string || b is string) return Engine.Text(a) + Engine.Text(b);
                throw Raise(new SqlError(245, "Conversion failed when converting the value to data type int."));
            }
            if (na is long la && nb is long lb) return la + lb;
            return Convert.ToDouble(na, Inv) + Convert.ToDouble(nb, Inv);
        }

        static object Numeric(object v)
        {
            if (v is long || v is double) return v;
            if (v is byte[] b) return Engine.BlobInt(b.Length > 4 ? b.Skip(b.Length - 4).ToArray() : b);
            var s = ((string)v).Trim();
            if (long.TryParse(s, NumberStyles.Integer, Inv, out var l)) return l;
            if (double.TryParse(s, NumberStyles.Float, Inv, out var d)) return d;
            return null;
        }

        static readonly System.Collections.Generic.Dictionary<int, string> Styles = new System.Collections.Generic.Dictionary<int, string>
        {
            { 0, "MMM d yyyy h:mmtt" }, { 100, "MMM d yyyy h:mmtt" }, { 1, "MM/dd/yy" }, { 101, "MM/dd/yyyy" }, { 2, "yy.MM.dd" }, { 102, "yyyy.MM.dd" },
            { 3, "dd/MM/yy" }, { 103, "dd/MM/yyyy" }, { 4, "dd.MM.yy" }, { 104, "dd.MM.yyyy" }, { 5, "dd-MM-yy" }, { 105, "dd-MM-yyyy" },
            { 6, "dd MMM yy" }, { 106, "dd MMM yyyy" }, { 7, "MMM dd, yy" }, { 107, "MMM dd, yyyy" }, { 8, "HH:mm:ss" }, { 108, "HH:mm:ss" },
            { 10, "MM-dd-yy" }, { 110, "MM-dd-yyyy" }, { 11, "yy/MM/dd" }, { 111, "yyyy/MM/dd" }, { 12, "yyMMdd" }, { 112, "yyyyMMdd" },
            { 20, "yyyy-MM-dd HH:mm:ss" }, { 120, "yyyy-MM-dd HH:mm:ss" }, { 21, "yyyy-MM-dd HH:mm:ss.fff" }, { 121, "yyyy-MM-dd HH:mm:ss.fff" },
            { 23, "yyyy-MM-dd" }, { 126, "yyyy-MM-ddTHH:mm:ss.fff" }, { 127, "yyyy-MM-ddTHH:mm:ss.fff" }, { 114, "HH:mm:ss:fff" }
        };

        /// <summary>CAST/CONVERT to a SQL Server type (type name as written, with its length), with CONVERT's style.</summary>
        internal static object Conv(object v, string type, object style)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            var t = Engine.TypeOf(type, out int size);
            int st = style is long l ? (int)l : style is string ss && int.TryParse(ss, out var si) ? si : -1;
            try
            {
                if (Engine.IsText(t))
                {
                    string r;
                    if (v is byte[] b) r = st == 1 ? "0x" + Convert.ToHexString(b) : st == 2 ? Convert.ToHexString(b) : Encoding.UTF8.GetString(b);
                    else if ((st == 0 || st == 100) && v is string && Engine.TryDate(v, out var d0))
                        r = d0.ToString("MMM", Inv) + " " + d0.Day.ToString(Inv).PadLeft(2) + " " + d0.Year + " " + (d0.Hour % 12 == 0 ? 12 : d0.Hour % 12).ToString(Inv).PadLeft(2) + ":" + d0.ToString("mmtt", Inv);
                    else if (st >= 0 && Styles.ContainsKey(st) && v is string && Engine.TryDate(v, out var d)) r = d.ToString(Styles[st], Inv);
                    else r = Engine.Text(v);
                    if (size > 0 && r.Length > size) r = r.Substring(0, size);
                    return r;
                }
                switch (t)
                {
                    case SqlType.VarBinary: case SqlType.Image:
                        if (v is byte[]) return v;
                        if (v is long lv) return BitConverter.GetBytes((int)lv).Reverse().ToArray();
                        string s = Engine.Text(v);
                        if (st == 1 || st == 2) return Convert.FromHexString(s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? s.Substring(2) : s);
                        return Encoding.ASCII.GetBytes(s);
                    case SqlType.DateTime: return Engine.TryDate(v, out var dt) ? dt.ToString(Engine.DateFormat, Inv) : throw Fail(v, type);
                    case SqlType.Date: return Engine.TryDate(v, out var dd) ? dd.ToString("yyyy-MM-dd", Inv) : throw Fail(v, type);
                    case SqlType.UniqueIdentifier: return Guid.Parse(Engine.Text(v)).ToString().ToUpperInvariant();
                    case SqlType.Bit: return Engine.Bit(v);
                    case SqlType.Float: case SqlType.Real: case SqlType.Decimal: case SqlType.Money:
                        return Convert.ToDouble(Engine.ToClr(v, SqlType.Float), Inv);
                    default:
                        var o = Engine.ToClr(v is double dv ? Math.Truncate(dv) : v is string sv && sv.Contains('.') && double.TryParse(sv, NumberStyles.Float, Inv, out var pd) ? Math.Truncate(pd) : v, SqlType.BigInt);
                        return o;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw Fail(v, type);
            }
        }

        static SqlError Raise(SqlError e) { Session.FunctionError = e; return e; }

        static SqlError Fail(object v, string type)
        {
            return Raise(new SqlError(245, "Conversion failed when converting the value '" + Engine.Text(v) + "' to data type " + type.ToLowerInvariant() + "."));
        }
    }
}
