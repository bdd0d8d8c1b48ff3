// Stand-in for the SMS Provider's WQL engine: SELECT [DISTINCT] */columns FROM class [AS alias]
// [[INNER|LEFT] JOIN class [AS alias] ON a = b] [WHERE ...], names matched case-insensitively.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    /// <summary>
    /// Parses a WQL string into a tree of delegates and evaluates it in memory, over copies of
    /// instances supplied by a row delegate for each class name, rather than sending the query to
    /// the SMS Provider. Joins, WHERE filters, IN subqueries and DISTINCT are all computed locally.
    /// A query or object path key that does not parse throws SmsQueryException.
    /// </summary>
    internal static class Wql
    {
        private enum Kind { Name, Text, Number, Symbol, End }

        private sealed class Token
        {
            public Kind Kind;
            public string Text;
            public object Value;
            public bool Is(string word) { return (Kind == Kind.Name || Kind == Kind.Symbol) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
        }

        internal sealed class Source
        {
            public string Class, Alias, OnLeft, OnRight;
            public bool Outer;
        }

        /// <summary>A parsed query; rows maps a class name to copies of its instances.</summary>
        internal sealed class Select
        {
            public bool Distinct;
            public List<string> Columns;
            public readonly List<Source> Sources = new List<Source>();
            public Func<Dictionary<string, WqlResultObject>, bool> Where = r => true;
            public Func<string, List<WqlResultObject>> Rows;
            private Func<string, List<WqlResultObject>> valuesFor;
            private List<object> values;

            /// <summary>The first column of every result, as a subquery in IN (SELECT ...) gives it.</summary>
            public List<object> FirstColumn(Func<string, List<WqlResultObject>> rows)
            {
                if (valuesFor != rows) values = Run(rows, null).Select(o => ((WqlResultObject)o).Values.Values.FirstOrDefault()).ToList();
                valuesFor = rows;
                return values;
            }

            public List<IResultObject> Run(Func<string, List<WqlResultObject>> rows, WqlConnectionManager connection)
            {
                Rows = rows;
                IEnumerable<Dictionary<string, WqlResultObject>> set = rows(Sources[0].Class)
                    .Select(o => new Dictionary<string, WqlResultObject>(StringComparer.OrdinalIgnoreCase) { { Sources[0].Alias, o } });
                foreach (Source s in Sources.Skip(1))
                {
                    List<WqlResultObject> right = rows(s.Class);
                    Source src = s;
                    set = set.SelectMany(r =>
                    {
                        List<Dictionary<string, WqlResultObject>> joined = right.Select(o => new Dictionary<string, WqlResultObject>(r, StringComparer.OrdinalIgnoreCase) { { src.Alias, o } })
                            .Where(j => Equal(Resolve(j, src.OnLeft), Resolve(j, src.OnRight))).ToList();
                        if (joined.Count == 0 && src.Outer) joined.Add(new Dictionary<string, WqlResultObject>(r, StringComparer.OrdinalIgnoreCase));
                        return joined;
                    });
                }
                List<IResultObject> result = new List<IResultObject>();
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (Dictionary<string, WqlResultObject> r in set.Where(Where))
                {
                    WqlResultObject o = Shape(r, connection);
                    if (!Distinct || seen.Add(string.Join("\u0001", o.Values.Values.Select(ResultObjectBase.ToText)))) result.Add(o);
                }
                return result;
            }

            private WqlResultObject Shape(Dictionary<string, WqlResultObject> r, WqlConnectionManager connection)
            {
                WqlResultObject first = r[Sources[0].Alias];
                if (Columns == null && Sources.Count == 1) return first;
                WqlResultObject o = new WqlResultObject(connection, first.ClassName, false);
                if (Columns == null)
                {
                    foreach (KeyValuePair<string, WqlResultObject> p in r) o.Values[p.Key] = p.Value;
                    return o;
                }
                foreach (string c in Columns)
                {
                    int dot = c.LastIndexOf('.');
                    o.Values[dot < 0 ? c : c.Substring(dot + 1)] = Resolve(r, c);
                }
                return o;
            }
        }

        internal static Select Parse(string wql)
        {
            if (string.IsNullOrWhiteSpace(wql)) throw new SmsQueryException("Empty query");
            Parser p = new Parser(Tokenize(wql));
            try
            {
                return p.Query();
            }
            catch (FormatException e)
            {
                throw new SmsQueryException("Invalid query: " + wql + " (" + e.Message + ")", e);
            }
        }

        /// <summary>Reads the key part of an object path: Key='value',Key2=12.</summary>
        internal static Dictionary<string, object> ParseKeys(string keys)
        {
            Dictionary<string, object> result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<Token> t = Tokenize(keys);
            for (int i = 0; t[i].Kind != Kind.End; i++)
            {
                if (t[i].Kind != Kind.Name || !t[i + 1].Is("=") || t[i + 2].Kind == Kind.End) throw new SmsQueryException("Invalid object path key: " + keys);
                result[t[i].Text] = t[i + 2].Value;
                i += 2;
                if (t[i + 1].Is(",")) i++;
            }
            return result;
        }

        private static object Resolve(Dictionary<string, WqlResultObject> row, string name)
        {
            int dot = name.IndexOf('.');
            WqlResultObject o;
            object v = null;
            if (dot > 0 && row.TryGetValue(name.Substring(0, dot), out o))
            {
                o.Values.TryGetValue(name.Substring(dot + 1), out v);
                return v;
            }
            if (dot > 0)
            {
                o = row.Values.FirstOrDefault(x => string.Equals(x.ClassName, name.Substring(0, dot), StringComparison.OrdinalIgnoreCase));
                if (o != null) o.Values.TryGetValue(name.Substring(dot + 1), out v);
                return v;
            }
            foreach (WqlResultObject x in row.Values)
                if (x.Values.TryGetValue(name, out v)) return v;
            return null;
        }

        private static IEnumerable<object> Items(object v)
        {
            if (v == null || v is string || v is byte[] || !(v is IEnumerable)) return new[] { v };
            return ((IEnumerable)v).Cast<object>();
        }

        internal static bool Equal(object a, object b) { return Items(a).Any(x => Compare(x, b) == 0); }

        /// <summary>Orders two WQL values; null when either is null. Quoted numbers compare as numbers.</summary>
        private static int? Compare(object a, object b)
        {
            if (a == null || b == null) return null;
            if (a is bool || b is bool) return ResultObjectBase.ToBool(a).CompareTo(ResultObjectBase.ToBool(b));
            if (a is DateTime || b is DateTime)
            {
                try
                {
                    return (a is DateTime ? (DateTime)a : ResultObjectBase.ParseDate(a.ToString())).CompareTo(b is DateTime ? (DateTime)b : ResultObjectBase.ParseDate(b.ToString()));
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            decimal x, y;
            if (Number(a, out x) && Number(b, out y)) return x.CompareTo(y);
            return string.Compare(ResultObjectBase.ToText(a), ResultObjectBase.ToText(b), StringComparison.OrdinalIgnoreCase);
        }

        private static bool Number(object v, out decimal d)
        {
            if (v is string) return decimal.TryParse(((string)v).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            if (v is IConvertible && !(v is DateTime) && !(v is char))
            {
                d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                return true;
            }
            d = 0;
            return false;
        }

        private static bool Like(object v, object pattern)
        {
            if (v == null || pattern == null) return false;
            StringBuilder re = new StringBuilder("^");
            string p = pattern.ToString();
            for (int i = 0; i < p.Length; i++)
            {
                char c = p[i];
                if (c == '%') re.Append(".*");
                else if (c == '_') re.Append('.');
                else if (c == '[')
                {
                    int end = p.IndexOf(']', i + 1);
                    if (end < 0) { re.Append(@"\["); continue; }
                    string set = p.Substring(i + 1, end - i - 1);
                    re.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                    i = end;
                }
                else re.Append(Regex.Escape(c.ToString()));
            }
            return Regex.IsMatch(ResultObjectBase.ToText(v), re.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static List<Token> Tokenize(string s)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '\'' || c == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    int j = i + 1;
                    for (; j < s.Length && s[j] != c; j++)
                    {
                        if (s[j] == '\\' && j + 1 < s.Length) j++;
                        sb.Append(s[j]);
                    }
                    if (j >= s.Length) throw new SmsQueryException("Unterminated string in: " + s);
                    tokens.Add(new Token { Kind = Kind.Text, Text = sb.ToString(), Value = sb.ToString() });
                    i = j + 1;
                }
                else if (char.IsDigit(c) || (c == '-' && i + 1 < s.Length && char.IsDigit(s[i + 1]) && (tokens.Count == 0 || tokens[tokens.Count - 1].Kind == Kind.Symbol)))
                {
                    int j = i + 1;
                    while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    string n = s.Substring(i, j - i);
                    long l;
                    tokens.Add(new Token { Kind = Kind.Number, Text = n, Value = long.TryParse(n, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l) ? (object)l : decimal.Parse(n, CultureInfo.InvariantCulture) });
                    i = j;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int j = i + 1;
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '.')) j++;
                    string n = s.Substring(i, j - i);
                    tokens.Add(new Token { Kind = Kind.Name, Text = n, Value = n });
                    i = j;
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                    string op = two == "<>" || two == "!=" || two == "<=" || two == ">=" ? two : c.ToString();
                    if ("=<>!(),*".IndexOf(op[0]) < 0) throw new SmsQueryException("Unexpected '" + c + "' in: " + s);
                    tokens.Add(new Token { Kind = Kind.Symbol, Text = op });
                    i += op.Length;
                }
            }
            tokens.Add(new Token { Kind = Kind.End, Text = string.Empty });
            return tokens;
        }

        private sealed class Parser
        {
            private readonly List<Token> t;
            private int pos;
            private Select current;

            public Parser(List<Token> tokens) { t = tokens; }

            private Token Next() { return t[pos++]; }

            private bool Accept(string word)
            {
                if (!t[pos].Is(word)) return false;
                pos++;
                return true;
            }

            private void Expect(string word)
            {
                if (!Accept(word)) throw new FormatException("expected " + word + " near '" + t[pos].Text + "'");
            }

            private string Name()
            {
                Token n = Next();
                if (n.Kind != Kind.Name) throw new FormatException("expected a name near '" + n.Text + "'");
                return n.Text;
            }

            public Select Query()
            {
                Select q = new Select(), enclosing = current;
                current = q;
                Expect("SELECT");
                q.Distinct = Accept("DISTINCT");
                if (!Accept("*"))
                {
                    q.Columns = new List<string> { Name() };
                    while (Accept(",")) q.Columns.Add(Name());
                }
                Expect("FROM");
                q.Sources.Add(SourceClass());
                while (true)
                {
                    bool outer = false;
                    if (Accept("LEFT")) { outer = true; Accept("OUTER"); }
                    else Accept("INNER");
                    if (!Accept("JOIN")) { if (outer) throw new FormatException("expected JOIN"); break; }
                    Source s = SourceClass();
                    s.Outer = outer;
                    Expect("ON");
                    s.OnLeft = Name();
                    Expect("=");
                    s.OnRight = Name();
                    q.Sources.Add(s);
                }
                if (Accept("WHERE")) q.Where = Or();
                current = enclosing;
                if (t[pos].Kind != Kind.End && (enclosing == null || !t[pos].Is(")"))) throw new FormatException("unexpected '" + t[pos].Text + "'");
                return q;
            }

            private Source SourceClass()
            {
                Source s = new Source { Class = Name() };
                s.Alias = s.Class;
                if (Accept("AS")) s.Alias = Name();
                else if (t[pos].Kind == Kind.Name && !new[] { "WHERE", "JOIN", "INNER", "LEFT", "ON" }.Any(w => t[pos].Is(w))) s.Alias = Name();
                return s;
            }

            private Func<Dictionary<string, WqlResultObject>, bool> Or()
            {
                var left = And();
                while (Accept("OR")) { var l = left; var r = And(); left = x => l(x) || r(x); }
                return left;
            }

            private Func<Dictionary<string, WqlResultObject>, bool> And()
            {
                var left = Not();
                while (Accept("AND")) { var l = left; var r = Not(); left = x => l(x) && r(x); }
                return left;
            }

            private Func<Dictionary<string, WqlResultObject>, bool> Not()
            {
                if (Accept("NOT")) { var inner = Not(); return x => !inner(x); }
                if (Accept("("))
                {
                    var inner = Or();
                    Expect(")");
                    return inner;
                }
                return Comparison();
            }

            private Func<Dictionary<string, WqlResultObject>, object> Operand()
            {
                Token n = Next();
                if (n.Kind == Kind.Text || n.Kind == Kind.Number) { object v = n.Value; return x => v; }
                if (n.Is("TRUE")) return x => true;
                if (n.Is("FALSE")) return x => false;
                if (n.Is("NULL")) return x => null;
                if (n.Kind != Kind.Name) throw new FormatException("expected a value near '" + n.Text + "'");
                string name = n.Text;
                return x => Resolve(x, name);
            }

            private Func<Dictionary<string, WqlResultObject>, bool> Comparison()
            {
                var left = Operand();
                if (Accept("IS"))
                {
                    bool not = Accept("NOT");
                    Expect("NULL");
                    return x => (left(x) == null) != not;
                }
                bool negate = Accept("NOT");
                if (Accept("LIKE"))
                {
                    var pattern = Operand();
                    return x => Items(left(x)).Any(v => Like(v, pattern(x))) != negate;
                }
                if (Accept("IN"))
                {
                    Expect("(");
                    if (t[pos].Is("SELECT"))
                    {
                        Select sub = Query(), owner = current;
                        if (sub.Columns == null || sub.Columns.Count != 1) throw new FormatException("a subquery must select one property");
                        Expect(")");
                        return x => sub.FirstColumn(owner.Rows).Any(v => Equal(left(x), v)) != negate;
                    }
                    var list = new List<Func<Dictionary<string, WqlResultObject>, object>> { Operand() };
                    while (Accept(",")) list.Add(Operand());
                    Expect(")");
                    return x => list.Any(i => Equal(left(x), i(x))) != negate;
                }
                if (negate) throw new FormatException("expected LIKE or IN after NOT");
                Token op = Next();
                var right = Operand();
                switch (op.Text)
                {
                    case "=": return x => Equal(left(x), right(x));
                    case "<>":
                    case "!=": return x => { object l = left(x), r = right(x); return l != null && r != null && !Equal(l, r); };
                    case "<": return x => Items(left(x)).Any(v => Compare(v, right(x)) < 0);
                    case ">": return x => Items(left(x)).Any(v => Compare(v, right(x)) > 0);
                    case "<=": return x => Items(left(x)).Any(v => Compare(v, right(x)) <= 0);
                    case ">=": return x => Items(left(x)).Any(v => Compare(v, right(x)) >= 0);
                }
                throw new FormatException("unknown operator '" + op.Text + "'");
            }
        }
    }
}
