// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): turns one parsed T-SQL statement or expression
// into SQLite SQL. The statement's own tokens are copied, and the nodes SQLite reads differently are rewritten:
// TOP, WITH (NOLOCK), [names], N'', three-part names, ISNULL, CAST/CONVERT, + on strings, FOR XML PATH, OUTER APPLY...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer
{
    /// <summary>
    /// Translates a parsed T-SQL fragment into SQLite text through the tree's token stream. The
    /// constructor runs Collector over the whole tree first. It indexes every fragment by its first
    /// token, records the APPLY aliases, the parts of UNIONs and every named table, and the later
    /// steps read all of these. Render and Range copy tokens one by one. At each position, Range
    /// replaces the longest fragment that IsSpecial accepts and that ends within the range with
    /// Special's text. Special's per-node methods call Render again for their children. Translation
    /// also fills Vars, Types and Names as side effects. Infer uses the recorded tables and Session
    /// column declarations to choose the types that the + operator, comparisons and CONVERT styles
    /// depend on.
    /// </summary>
    internal sealed class Translator
    {
        sealed class TableRef { public string Alias, Prefix, Name; }

        readonly Session s;
        readonly IList<TSqlParserToken> toks;
        readonly Dictionary<int, List<TSqlFragment>> starts = new Dictionary<int, List<TSqlFragment>>();
        readonly Dictionary<string, QuerySpecification> applies = new Dictionary<string, QuerySpecification>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<QuerySpecification> unionParts = new HashSet<QuerySpecification>();
        readonly List<TableRef> tables = new List<TableRef>();
        readonly Dictionary<string, string> subst;
        int exprNo;

        /// <summary>Variables the SQL binds (lower-case names without '@').</summary>
        internal readonly HashSet<string> Vars = new HashSet<string>();
        /// <summary>Result column name -> type inferred from the statement.</summary>
        internal readonly Dictionary<string, (SqlType, int)> Types = new Dictionary<string, (SqlType, int)>(StringComparer.OrdinalIgnoreCase);
        /// <summary>SQLite table name (lower) -> name as written, for error messages.</summary>
        internal readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal bool UsesDatabases;

        internal Translator(Session session, TSqlFragment root, Dictionary<string, string> substitutions = null)
        {
            s = session;
            toks = root.ScriptTokenStream;
            subst = substitutions;
            root.Accept(new Collector(this));
        }

        sealed class Collector : TSqlFragmentVisitor
        {
            readonly Translator t;
            public Collector(Translator t) { this.t = t; }
            public override void Visit(TSqlFragment node)
            {
                if (node.FirstTokenIndex < 0) return;
                if (!t.starts.TryGetValue(node.FirstTokenIndex, out var l)) t.starts[node.FirstTokenIndex] = l = new List<TSqlFragment>();
                l.Add(node);
                if (node is UnqualifiedJoin j && (j.UnqualifiedJoinType == UnqualifiedJoinType.OuterApply || j.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply)
                    && j.SecondTableReference is QueryDerivedTable d && d.QueryExpression is QuerySpecification q && d.Alias != null)
                    t.applies[d.Alias.Value] = q;
                if (node is BinaryQueryExpression b)
                {
                    if (b.FirstQueryExpression is QuerySpecification q1) t.unionParts.Add(q1);
                    if (b.SecondQueryExpression is QuerySpecification q2) t.unionParts.Add(q2);
                }
                if (node is NamedTableReference n) t.tables.Add(new TableRef { Alias = n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value, Prefix = t.Prefix(n.SchemaObject), Name = t.BaseName(n.SchemaObject) });
            }
        }

        static string Q(string id) { return "\"" + id.Replace("\"", "\"\"") + "\""; }
        internal static string Lit(string v) { return "'" + v.Replace("'", "''") + "'"; }

        internal static string Literal(object v)
        {
            v = Engine.ToStore(v);
            switch (v)
            {
                case DBNull _: return "NULL";
                case string str: return Lit(str);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case byte[] b: return "X'" + Convert.ToHexString(b) + "'";
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        // ---- names ----

        string Prefix(SchemaObjectName n)
        {
            string db = n.DatabaseIdentifier?.Value;
            if (n.BaseIdentifier.Value.StartsWith("#")) return "temp.";
            if (string.IsNullOrEmpty(db) || db.Equals(s.Database, StringComparison.OrdinalIgnoreCase) || db.Equals("tempdb", StringComparison.OrdinalIgnoreCase)) return "";
            if (s.Engine.FindFile(db) == null) throw new SqlError(208, "Invalid object name '" + string.Join(".", n.Identifiers.Select(i => i.Value)) + "'.");
            return s.Attach(db) + ".";
        }

        string BaseName(SchemaObjectName n)
        {
            string schema = n.SchemaIdentifier?.Value, b = n.BaseIdentifier.Value;
            if (schema != null && schema.Equals("sys", StringComparison.OrdinalIgnoreCase))
            {
                if (b.Equals("databases", StringComparison.OrdinalIgnoreCase)) UsesDatabases = true;
                return "__sys_" + b.ToLowerInvariant();
            }
            if (schema != null && schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)) return "__information_schema_" + b.ToLowerInvariant();
            return b;
        }

        /// <summary>A table, view or procedure name as SQLite reads it ([Db].dbo.X reaches the other file).</summary>
        internal string TableName(SchemaObjectName n)
        {
            string b = BaseName(n);
            Names[b] = string.Join(".", n.Identifiers.Select(i => i.Value));
            return Prefix(n) + Q(b);
        }

        // ---- rendering ----

        internal string Render(TSqlFragment f)
        {
            if (f == null) return "";
            return Special(f, out var r) ? r : Range(f.FirstTokenIndex, f.LastTokenIndex, f, null);
        }

        string Range(int first, int last, TSqlFragment self, Dictionary<int, (int, string)> repl)
        {
            var sb = new StringBuilder();
            for (int i = first; i <= last;)
            {
                if (repl != null && repl.TryGetValue(i, out var rp)) { sb.Append(rp.Item2); i = rp.Item1 + 1; continue; }
                TSqlFragment best = null;
                if (starts.TryGetValue(i, out var l))
                    for (int k = self != null && i == self.FirstTokenIndex ? l.IndexOf(self) + 1 : 0; k < l.Count; k++)
                    {
                        var f = l[k];
                        if (f != self && f.LastTokenIndex <= last && IsSpecial(f) && (best == null || f.LastTokenIndex > best.LastTokenIndex)) best = f;
                    }
                if (best != null && Special(best, out var r)) { sb.Append(r); i = best.LastTokenIndex + 1; continue; }
                sb.Append(Token(toks[i]));
                i++;
            }
            return sb.ToString();
        }

        string Token(TSqlParserToken t)
        {
            switch (t.TokenType)
            {
                case TSqlTokenType.SingleLineComment: case TSqlTokenType.MultilineComment: return " ";
                case TSqlTokenType.QuotedIdentifier: return Q(Unquote(t.Text));
                case TSqlTokenType.UnicodeStringLiteral: return t.Text.Substring(1);
                case TSqlTokenType.Variable: return Var(t.Text);
                case TSqlTokenType.Exists: return "";
                default: return t.Text;
            }
        }

        static string Unquote(string id)
        {
            if (id.StartsWith("[")) return id.Substring(1, id.Length - 2).Replace("]]", "]");
            if (id.StartsWith("\"")) return id.Substring(1, id.Length - 2).Replace("\"\"", "\"");
            return id;
        }

        /// <summary>Variables read through __var() so that a SELECT @v = ... sees each row's new value.</summary>
        internal HashSet<string> Live;

        string Var(string name)
        {
            if (subst != null && subst.TryGetValue(name, out var r)) return r;
            if (Live != null && Live.Contains(name)) return "__var(" + Lit(name) + ")";
            string n = name.TrimStart('@').ToLowerInvariant();
            Vars.Add(n);
            return "@" + n;
        }

        bool IsSpecial(TSqlFragment f)
        {
            switch (f)
            {
                case QuerySpecification q: return q.TopRowFilter != null || q.ForClause != null || q.OffsetClause != null || unionParts.Contains(q);
                case BinaryExpression b: return b.BinaryExpressionType == BinaryExpressionType.Add;
                case UnqualifiedJoin j: return (j.UnqualifiedJoinType == UnqualifiedJoinType.OuterApply || j.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply)
                    && j.SecondTableReference is QueryDerivedTable d && d.QueryExpression is QuerySpecification;
                case Identifier _: case SelectScalarExpression _: case NamedTableReference _: case SchemaObjectFunctionTableReference _:
                case ColumnReferenceExpression _: case FunctionCall _: case LeftFunctionCall _: case RightFunctionCall _: case CastCall _:
                case ConvertCall _: case TryCastCall _: case TryConvertCall _: case IIfCall _: case BooleanComparisonExpression _:
                case GlobalVariableExpression _: case VariableReference _: case InsertSpecification _: case ExistsPredicate _: case DeleteSpecification _:
                case UpdateSpecification _: case AssignmentSetClause _: case WithCtesAndXmlNamespaces _: case VariableTableReference _:
                    return true;
                default: return false;
            }
        }

        bool Special(TSqlFragment f, out string r)
        {
            r = null;
            if (!IsSpecial(f)) return false;
            switch (f)
            {
                case Identifier id: r = id.Value.StartsWith("@") ? Var(id.Value) : Q(id.Value); return true;
                case QuerySpecification q: r = Query(q, null); return true;
                case SelectScalarExpression e: r = SelectElement(e); return true;
                case NamedTableReference n: r = TableName(n.SchemaObject) + (n.Alias != null ? " AS " + Q(n.Alias.Value) : ""); return true;
                case VariableTableReference v: r = "temp." + Q(v.Variable.Name) + (v.Alias != null ? " AS " + Q(v.Alias.Value) : " AS " + Q(v.Variable.Name)); return true;
                case SchemaObjectFunctionTableReference fn: r = FunctionTable(fn); return true;
                case UnqualifiedJoin j:
                    r = Render(j.FirstTableReference);
                    // CROSS APPLY becomes a join on a single row with an EXISTS test, so each
                    // outer row appears at most once. SQL Server returns one row for each row of
                    // the applied query. OUTER APPLY keeps only the first table, and its columns
                    // are read as correlated subqueries in Column. So both forms give one row per
                    // outer row, unlike SQL Server.
                    if (j.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply)
                        r += " INNER JOIN (SELECT 1) AS " + Q("__apply" + (++exprNo)) + " ON EXISTS (" + Query((QuerySpecification)((QueryDerivedTable)j.SecondTableReference).QueryExpression, null) + ")";
                    return true;
                case ColumnReferenceExpression c: r = Column(c); return true;
                case FunctionCall fc: r = Function(fc); return true;
                case LeftFunctionCall lf: r = "substr(" + Render(lf.Parameters[0]) + ", 1, " + Render(lf.Parameters[1]) + ")"; return true;
                case RightFunctionCall rf: r = "__right(" + Render(rf.Parameters[0]) + ", " + Render(rf.Parameters[1]) + ")"; return true;
                case CastCall cc: r = "__conv(" + Render(cc.Parameter) + ", " + Lit(TypeText(cc.DataType)) + ", " + DateStyle(cc.Parameter, null) + ")"; return true;
                case TryCastCall tc: r = "__conv(" + Render(tc.Parameter) + ", " + Lit(TypeText(tc.DataType)) + ", NULL)"; return true;
                case ConvertCall cv: r = "__conv(" + Render(cv.Parameter) + ", " + Lit(TypeText(cv.DataType)) + ", " + DateStyle(cv.Parameter, cv.Style) + ")"; return true;
                case TryConvertCall tv: r = "__conv(" + Render(tv.Parameter) + ", " + Lit(TypeText(tv.DataType)) + ", " + (tv.Style != null ? Render(tv.Style) : "NULL") + ")"; return true;
                case IIfCall ii: r = "(CASE WHEN " + Render(ii.Predicate) + " THEN " + Render(ii.ThenExpression) + " ELSE " + Render(ii.ElseExpression) + " END)"; return true;
                case BinaryExpression b: r = Add(b); return true;
                case BooleanComparisonExpression bc: r = Compare(bc); return true;
                case GlobalVariableExpression g: r = Literal(s.Global(g.Name)); return true;
                case VariableReference vr: r = Var(vr.Name); return true;
                case ExistsPredicate ep: r = "EXISTS " + Render(ep.Subquery); return true;
                case InsertSpecification ins: r = Insert(ins); return true;
                case DeleteSpecification del: r = Delete(del); return true;
                case UpdateSpecification upd: r = Update(upd); return true;
                case AssignmentSetClause a:
                    // A variable assignment such as SET @v = expr inside an UPDATE raises error
                    // 102 here. SQL Server accepts such assignments in an UPDATE's SET list.
                    if (a.Column == null) throw new SqlError(102, "Incorrect syntax near '" + a.Variable?.Name + "'.", 15);
                    r = Q(a.Column.MultiPartIdentifier.Identifiers.Last().Value) + " = " + (a.AssignmentKind == AssignmentKind.Equals ? Render(a.NewValue)
                        : "__add(" + Q(a.Column.MultiPartIdentifier.Identifiers.Last().Value) + ", " + Render(a.NewValue) + ")");
                    return true;
                case WithCtesAndXmlNamespaces w: r = Range(w.FirstTokenIndex, w.LastTokenIndex, w, new Dictionary<int, (int, string)> { { w.FirstTokenIndex, (w.FirstTokenIndex, "WITH RECURSIVE") } }); return true;
            }
            return false;
        }

        /// <summary>CONVERT's style; a datetime turned into text without one takes style 0 as SQL Server does.</summary>
        string DateStyle(ScalarExpression value, ScalarExpression style)
        {
            if (style != null) return Render(style);
            var t = Infer(value);
            return t != null && (t.Value.Item1 == SqlType.DateTime || t.Value.Item1 == SqlType.Date) ? "0" : "NULL";
        }

        internal static string TypeText(DataTypeReference t)
        {
            var sb = new StringBuilder();
            for (int i = t.FirstTokenIndex; i <= t.LastTokenIndex; i++) sb.Append(Unquote(t.ScriptTokenStream[i].Text));
            return sb.ToString();
        }

        /// <summary>A query specification: TOP n becomes LIMIT n; FOR XML PATH becomes group_concat; select list may be replaced.</summary>
        internal string Query(QuerySpecification q, string selectList)
        {
            var repl = new Dictionary<int, (int, string)>();
            if (q.TopRowFilter != null) repl[q.TopRowFilter.FirstTokenIndex] = (q.TopRowFilter.LastTokenIndex, " ");
            int end = q.LastTokenIndex;
            if (q.ForClause != null)
            {
                int forTok = q.ForClause.FirstTokenIndex;
                while (forTok > q.FirstTokenIndex && toks[forTok].TokenType != TSqlTokenType.For) forTok--;
                end = forTok - 1;
                if (q.ForClause is XmlForClause x && selectList == null)
                {
                    var path = x.Options.FirstOrDefault(o => o.OptionKind == XmlForClauseOptions.Path);
                    // FOR XML RAW, AUTO and EXPLICIT raise error 6833 here. SQL Server supports
                    // all three modes as well as PATH.
                    if (path == null) throw new SqlError(6833, "FOR XML is supported only with PATH.");
                    string row = (path.Value as StringLiteral)?.Value ?? "row";
                    var parts = new List<string>();
                    foreach (var el in q.SelectElements)
                    {
                        if (!(el is SelectScalarExpression se)) throw new SqlError(6833, "FOR XML PATH needs named columns.");
                        string tag = se.ColumnName?.Value ?? (se.Expression as ColumnReferenceExpression)?.MultiPartIdentifier.Identifiers.Last().Value;
                        if (tag == "data()" || tag == "text()" || tag == "*") tag = null;
                        string v = "__xml(" + Render(se.Expression) + ")";
                        parts.Add(tag == null ? "ifnull(" + v + ", '')" : "ifnull('<" + tag + ">' || " + v + " || '</" + tag + ">', '')");
                    }
                    string item = string.Join(" || ", parts);
                    if (row != "") item = "'<" + row + ">' || " + item + " || '</" + row + ">'";
                    string order = "";
                    if (q.OrderByClause != null)
                    {
                        order = " " + Render(q.OrderByClause);
                        repl[q.OrderByClause.FirstTokenIndex] = (q.OrderByClause.LastTokenIndex, " ");
                    }
                    selectList = "group_concat(" + item + ", ''" + order + ")";
                }
            }
            if (selectList != null && q.SelectElements.Count > 0)
                repl[q.SelectElements[0].FirstTokenIndex] = (q.SelectElements.Last().LastTokenIndex, selectList);
            if (q.OffsetClause != null) repl[q.OffsetClause.FirstTokenIndex] = (q.OffsetClause.LastTokenIndex, " ");
            string sql = Range(q.FirstTokenIndex, end, q, repl);
            // TOP n PERCENT is accepted only when n is the literal 100, and then no LIMIT is
            // added, so every row is returned. SQL Server accepts any percentage.
            if (q.TopRowFilter != null && !q.TopRowFilter.Percent) sql += " LIMIT " + Render(q.TopRowFilter.Expression);
            else if (q.TopRowFilter != null && !(q.TopRowFilter.Expression is IntegerLiteral hundred && hundred.Value == "100"))
                throw new SqlError(102, "Incorrect syntax near 'PERCENT'.", 15);
            if (q.OffsetClause != null)
                sql += " LIMIT " + (q.OffsetClause.FetchExpression != null ? Render(q.OffsetClause.FetchExpression) : "-1") + " OFFSET " + Render(q.OffsetClause.OffsetExpression);
            if (unionParts.Contains(q) && (q.TopRowFilter != null || q.OrderByClause != null)) sql = "SELECT * FROM (" + sql + ")";
            return sql;
        }

        string SelectElement(SelectScalarExpression e)
        {
            string expr = Render(e.Expression), name;
            if (e.ColumnName != null) name = e.ColumnName.Value;
            else if (e.Expression is ColumnReferenceExpression c && c.ColumnType == ColumnType.Regular)
            {
                name = c.MultiPartIdentifier.Identifiers.Last().Value;
                if (!(c.MultiPartIdentifier.Count >= 2 && applies.ContainsKey(c.MultiPartIdentifier.Identifiers[c.MultiPartIdentifier.Count - 2].Value)))
                {
                    Record(name, e.Expression);
                    return expr;
                }
            }
            else name = "__e" + (++exprNo);
            Record(name, e.Expression);
            return expr + " AS " + Q(name);
        }

        /// <summary>The query whose select list names the result columns (the first of a UNION).</summary>
        internal QuerySpecification Top;

        void Record(string name, ScalarExpression e)
        {
            if (Top != null && !Top.SelectElements.Any(x => x.FirstTokenIndex == e.FirstTokenIndex)) return;
            var t = Infer(e);
            if (t != null) Types[name] = t.Value;
        }

        string Column(ColumnReferenceExpression c)
        {
            if (c.ColumnType == ColumnType.Wildcard) return "*";
            if (c.ColumnType != ColumnType.Regular || c.MultiPartIdentifier == null) return Range(c.FirstTokenIndex, c.LastTokenIndex, c, null);
            var ids = c.MultiPartIdentifier.Identifiers;
            if (ids.Count >= 2 && applies.TryGetValue(ids[ids.Count - 2].Value, out var q))
            {
                var el = ApplyElement(q, ids.Last().Value);
                return "(" + Query(q, el != null ? Render(el) : Q(ids.Last().Value)) + ")";
            }
            if (ids.Count == 1) return Q(ids[0].Value);
            return Q(ids[ids.Count - 2].Value) + "." + Q(ids.Last().Value);
        }

        static ScalarExpression ApplyElement(QuerySpecification q, string col)
        {
            foreach (var el in q.SelectElements.OfType<SelectScalarExpression>())
                if (string.Equals(el.ColumnName?.Value ?? (el.Expression as ColumnReferenceExpression)?.MultiPartIdentifier.Identifiers.Last().Value, col, StringComparison.OrdinalIgnoreCase))
                    return el.Expression;
            return null;
        }

        string FunctionTable(SchemaObjectFunctionTableReference fn)
        {
            string alias = fn.Alias != null ? " AS " + Q(fn.Alias.Value) : " AS " + Q(fn.SchemaObject.BaseIdentifier.Value);
            var def = s.FunctionDefinition(fn.SchemaObject);
            if (def == null) return TableName(fn.SchemaObject) + alias;
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Missing arguments to a table-valued function become NULL here. SQL Server raises an
            // error when a function call supplies fewer arguments than the function declares.
            for (int i = 0; i < def.Parameters.Count; i++)
                map[def.Parameters[i].VariableName.Value] = i < fn.Parameters.Count ? "(" + Render(fn.Parameters[i]) + ")" : "NULL";
            var body = ((SelectFunctionReturnType)def.ReturnType).SelectStatement;
            var t = new Translator(s, body, map);
            string sql = t.Render(body.QueryExpression);
            foreach (var v in t.Vars) Vars.Add(v);
            return "(" + sql + ")" + alias;
        }

        string Function(FunctionCall f)
        {
            string name = f.FunctionName.Value.ToLowerInvariant();
            var repl = new Dictionary<int, (int, string)>();
            int nameTok = f.FunctionName.FirstTokenIndex;
            switch (name)
            {
                case "isnull": repl[nameTok] = (nameTok, "ifnull"); break;
                case "count_big": repl[nameTok] = (nameTok, "count"); break;
                case "floor": repl[nameTok] = (nameTok, "__floor"); break;
                case "getdate": case "sysdatetime": case "current_timestamp": return "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
                case "getutcdate": case "sysutcdatetime": return "strftime('%Y-%m-%d %H:%M:%f','now')";
                case "newid": return "upper(hex(randomblob(4))||'-'||hex(randomblob(2))||'-4'||substr(hex(randomblob(2)),2)||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))";
                case "scope_identity": return Literal(s.Global("SCOPE_IDENTITY"));
                // HAS_PERMS_BY_NAME always yields 1 here, whatever its arguments. SQL Server
                // checks the caller's actual permissions.
                case "has_perms_by_name": return "1";
                case "error_message": case "error_number": case "error_severity": case "error_state": case "error_line": return Literal(s.ErrorInfo(name));
                case "dateadd": case "datediff": case "datepart": case "datename":
                    var p0 = f.Parameters[0];
                    repl[p0.FirstTokenIndex] = (p0.LastTokenIndex, Lit(Range(p0.FirstTokenIndex, p0.LastTokenIndex, p0, null).Trim('"', '\'')));
                    break;
            }
            // Any call that has a call target, such as dbo.f(x), raises error 4121 here. SQL
            // Server runs a schema-qualified user-defined scalar function.
            if (f.CallTarget != null) throw new SqlError(4121, "Cannot find either column \"" + Range(f.CallTarget.FirstTokenIndex, f.CallTarget.LastTokenIndex, f.CallTarget, null) + "\" or the user-defined function or aggregate \"" + f.FunctionName.Value + "\", or the name is ambiguous.");
            if (!repl.ContainsKey(nameTok)) repl[nameTok] = (nameTok, name);
            return Range(f.FirstTokenIndex, f.LastTokenIndex, f, repl);
        }

        string Add(BinaryExpression b)
        {
            string l = Render(b.FirstExpression), r = Render(b.SecondExpression);
            var tl = Infer(b.FirstExpression); var tr = Infer(b.SecondExpression);
            if (tl != null && tr != null)
            {
                if (Engine.IsText(tl.Value.Item1) && Engine.IsText(tr.Value.Item1)) return "(" + l + " || " + r + ")";
                if (Engine.IsNumber(tl.Value.Item1) && Engine.IsNumber(tr.Value.Item1)) return "(" + l + " + " + r + ")";
            }
            return "__add(" + l + ", " + r + ")";
        }

        string Compare(BooleanComparisonExpression bc)
        {
            string l = Render(bc.FirstExpression), r = Render(bc.SecondExpression);
            var tl = bc.FirstExpression is ColumnReferenceExpression ? Infer(bc.FirstExpression) : null;
            var tr = bc.SecondExpression is ColumnReferenceExpression ? Infer(bc.SecondExpression) : null;
            if (tl != null && tr == null) r = Coerce(tl.Value.Item1, bc.SecondExpression, r);
            else if (tr != null && tl == null) l = Coerce(tr.Value.Item1, bc.FirstExpression, l);
            string op = Range(bc.FirstExpression.LastTokenIndex + 1, bc.SecondExpression.FirstTokenIndex - 1, bc, null).Trim();
            if (op == "!<") op = ">="; else if (op == "!>") op = "<=";
            return l + " " + op + " " + r;
        }

        static string Coerce(SqlType t, ScalarExpression other, string text)
        {
            if (t == SqlType.Bit && other is StringLiteral b)
            {
                if (b.Value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)) return "1";
                if (b.Value.Trim().Equals("false", StringComparison.OrdinalIgnoreCase)) return "0";
            }
            if ((t == SqlType.DateTime || t == SqlType.Date) && !(other is NullLiteral)) return "__dt(" + text + ")";
            if (t == SqlType.UniqueIdentifier && other is StringLiteral) return "upper(" + text + ")";
            return text;
        }

        string Insert(InsertSpecification ins)
        {
            var repl = new Dictionary<int, (int, string)>();
            int t = ins.FirstTokenIndex + 1;
            while (toks[t].TokenType == TSqlTokenType.WhiteSpace) t++;
            if (toks[t].TokenType != TSqlTokenType.Into) repl[ins.FirstTokenIndex] = (ins.FirstTokenIndex, "INSERT INTO");
            if (ins.TopRowFilter != null) repl[ins.TopRowFilter.FirstTokenIndex] = (ins.TopRowFilter.LastTokenIndex, "");
            if (ins.Target is NamedTableReference n)
            {
                string name = TableName(n.SchemaObject);
                var view = s.ViewInsertTarget(name, n.SchemaObject.BaseIdentifier.Value, ins.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToList());
                repl[n.FirstTokenIndex] = (n.LastTokenIndex, view == null ? name : view.Value.Table + (ins.Columns.Count == 0 ? " (" + string.Join(", ", view.Value.Columns.Select(Q)) + ")" : ""));
                for (int i = 0; view != null && i < ins.Columns.Count; i++) repl[ins.Columns[i].FirstTokenIndex] = (ins.Columns[i].LastTokenIndex, Q(view.Value.Columns[i]));
            }
            // OUTPUT and OUTPUT INTO clauses, and INSERT ... EXEC, raise error 102 here. SQL
            // Server supports all of them.
            if (ins.OutputClause != null || ins.OutputIntoClause != null || ins.InsertSource is ExecuteInsertSource)
                throw new SqlError(102, "Incorrect syntax near 'OUTPUT'.", 15);
            return Range(ins.FirstTokenIndex, ins.LastTokenIndex, ins, repl);
        }

        string Target(TableReference t, out string name)
        {
            if (t is NamedTableReference n) { name = TableName(n.SchemaObject); return name; }
            name = Render(t);
            return name;
        }

        /// <summary>The FROM clause's table that an UPDATE/DELETE target names (by alias or name), or null.</summary>
        static NamedTableReference FromTarget(TableReference target, FromClause from)
        {
            if (!(target is NamedTableReference t)) return null;
            string n = t.SchemaObject.BaseIdentifier.Value;
            var found = new List<NamedTableReference>();
            from.Accept(new NamedTables(found));
            return found.FirstOrDefault(x => (x.Alias?.Value ?? x.SchemaObject.BaseIdentifier.Value).Equals(n, StringComparison.OrdinalIgnoreCase));
        }

        sealed class NamedTables : TSqlFragmentVisitor
        {
            readonly List<NamedTableReference> list;
            public NamedTables(List<NamedTableReference> list) { this.list = list; }
            public override void Visit(NamedTableReference node) { list.Add(node); }
        }

        string Delete(DeleteSpecification d)
        {
            Target(d.Target, out var name);
            string where = d.WhereClause != null ? " " + Render(d.WhereClause) : "";
            if (d.FromClause != null)
            {
                var m = FromTarget(d.Target, d.FromClause);
                string from = Render(d.FromClause);
                if (m == null) from = "FROM " + name + ", " + from.TrimStart().Substring(4);
                string key = m != null ? Q(m.Alias?.Value ?? m.SchemaObject.BaseIdentifier.Value) : Q(((NamedTableReference)d.Target).SchemaObject.BaseIdentifier.Value);
                return "DELETE FROM " + (m != null ? TableName(m.SchemaObject) : name) + " WHERE rowid IN (SELECT " + key + ".rowid " + from + where + ")";
            }
            if (d.TopRowFilter != null) return "DELETE FROM " + name + " WHERE rowid IN (SELECT rowid FROM " + name + where + " LIMIT " + Render(d.TopRowFilter.Expression) + ")";
            return "DELETE FROM " + name + where;
        }

        string Update(UpdateSpecification u)
        {
            Target(u.Target, out var name);
            string where = u.WhereClause != null ? " " + Render(u.WhereClause) : "";
            var m = u.FromClause != null ? FromTarget(u.Target, u.FromClause) : null;
            if (m != null)
            {
                string from = Render(u.FromClause), key = Q(m.Alias?.Value ?? m.SchemaObject.BaseIdentifier.Value);
                string cond = (u.WhereClause != null ? "(" + Render(u.WhereClause.SearchCondition) + ") AND " : "") + key + ".rowid = \"__u\".rowid";
                var sets = u.SetClauses.OfType<AssignmentSetClause>().Select(a => Q(a.Column.MultiPartIdentifier.Identifiers.Last().Value) + " = (SELECT "
                    + (a.AssignmentKind == AssignmentKind.Equals ? Render(a.NewValue) : "__add(" + Render(a.Column) + ", " + Render(a.NewValue) + ")") + " " + from + " WHERE " + cond + " LIMIT 1)");
                return "UPDATE " + TableName(m.SchemaObject) + " AS \"__u\" SET " + string.Join(", ", sets) + " WHERE \"__u\".rowid IN (SELECT " + key + ".rowid " + from + where + ")";
            }
            string set = string.Join(", ", u.SetClauses.Select(Render));
            if (u.FromClause != null) return "UPDATE " + name + " SET " + set + " " + Render(u.FromClause) + where;
            if (u.TopRowFilter != null) return "UPDATE " + name + " SET " + set + " WHERE rowid IN (SELECT rowid FROM " + name + where + " LIMIT " + Render(u.TopRowFilter.Expression) + ")";
            return "UPDATE " + name + " SET " + set + where;
        }

        // ---- types ----

        internal (SqlType, int)? Infer(ScalarExpression e)
        {
            switch (e)
            {
                case ColumnReferenceExpression c:
                    if (c.ColumnType != ColumnType.Regular) return null;
                    var ids = c.MultiPartIdentifier.Identifiers;
                    if (ids.Count >= 2 && applies.TryGetValue(ids[ids.Count - 2].Value, out var q))
                    {
                        var el = ApplyElement(q, ids.Last().Value);
                        return el != null ? Infer(el) : null;
                    }
                    return TypeOfColumn(ids.Count >= 2 ? ids[ids.Count - 2].Value : null, ids.Last().Value);
                case CastCall cc: return Of(TypeText(cc.DataType));
                case ConvertCall cv: return Of(TypeText(cv.DataType));
                case TryCastCall tc: return Of(TypeText(tc.DataType));
                case TryConvertCall tv: return Of(TypeText(tv.DataType));
                case ParenthesisExpression p: return Infer(p.Expression);
                case UnaryExpression u: return Infer(u.Expression);
                case StringLiteral sl: return (sl.IsNational ? SqlType.NVarChar : SqlType.VarChar, Math.Max(1, sl.Value.Length));
                case IntegerLiteral il: return long.TryParse(il.Value, out var lv) && (lv > int.MaxValue || lv < int.MinValue) ? (SqlType.BigInt, 0) : (SqlType.Int, 0);
                case NumericLiteral _: return (SqlType.Decimal, 0);
                case RealLiteral _: return (SqlType.Float, 0);
                case MoneyLiteral _: return (SqlType.Money, 0);
                case BinaryLiteral _: return (SqlType.VarBinary, -1);
                case VariableReference v: return s.VarType(v.Name);
                case GlobalVariableExpression g:
                    string gn = g.Name.ToUpperInvariant();
                    return gn == "@@IDENTITY" ? (SqlType.Decimal, 0) : gn == "@@VERSION" || gn == "@@SERVERNAME" || gn == "@@SERVICENAME" ? (SqlType.NVarChar, 128) : (SqlType.Int, 0);
                case LeftFunctionCall _: case RightFunctionCall _: return (SqlType.NVarChar, -1);
                case IIfCall ii: return Infer(ii.ThenExpression) ?? Infer(ii.ElseExpression);
                case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).FirstOrDefault(t => t != null) ?? (sc.ElseExpression != null ? Infer(sc.ElseExpression) : null);
                case SimpleCaseExpression sc2: return sc2.WhenClauses.Select(w => Infer(w.ThenExpression)).FirstOrDefault(t => t != null) ?? (sc2.ElseExpression != null ? Infer(sc2.ElseExpression) : null);
                case CoalesceExpression co: return co.Expressions.Select(Infer).FirstOrDefault(t => t != null);
                case NullIfExpression ni: return Infer(ni.FirstExpression);
                case ScalarSubquery sq:
                    if (sq.QueryExpression is QuerySpecification qs && qs.SelectElements.Count == 1 && qs.SelectElements[0] is SelectScalarExpression one)
                        return qs.ForClause != null ? (SqlType.NVarChar, -1) : Infer(one.Expression);
                    return null;
                case BinaryExpression b:
                    var tl = Infer(b.FirstExpression); var tr = Infer(b.SecondExpression);
                    if (tl == null || tr == null) return tl ?? tr;
                    if (b.BinaryExpressionType == BinaryExpressionType.Add && (Engine.IsText(tl.Value.Item1) || Engine.IsText(tr.Value.Item1)))
                        return Engine.IsText(tl.Value.Item1) && Engine.IsText(tr.Value.Item1) ? (SqlType.NVarChar, -1) : (Engine.IsText(tl.Value.Item1) ? tr : tl);
                    if (tl.Value.Item1 == SqlType.DateTime) return tl;
                    foreach (var k in new[] { SqlType.Float, SqlType.Real, SqlType.Decimal, SqlType.Money, SqlType.BigInt })
                        if (tl.Value.Item1 == k || tr.Value.Item1 == k) return (k, 0);
                    return (SqlType.Int, 0);
                case FunctionCall f:
                    switch (f.FunctionName.Value.ToLowerInvariant())
                    {
                        case "isnull": case "max": case "min": case "sum": case "avg": case "abs": case "round": case "ceiling": case "floor":
                        case "coalesce": case "first_value": case "last_value": case "lag": case "lead":
                            return f.Parameters.Count > 0 ? f.Parameters.Select(Infer).FirstOrDefault(t => t != null) : null;
                        case "count": case "len": case "charindex": case "datediff": case "datepart": case "year": case "month": case "day":
                        case "isnumeric": case "object_id": case "has_perms_by_name": case "datalength": case "rank": case "dense_rank": case "ntile":
                        case "db_id": case "col_length": case "error_number": case "error_severity": case "error_state": case "error_line": case "unicode": case "ascii":
                            return (SqlType.Int, 0);
                        case "count_big": case "row_number": return (SqlType.BigInt, 0);
                        case "getdate": case "getutcdate": case "sysdatetime": case "sysutcdatetime": case "dateadd": case "current_timestamp":
                            return (SqlType.DateTime, 0);
                        case "newid": return (SqlType.UniqueIdentifier, 0);
                        case "scope_identity": return (SqlType.Decimal, 0);
                        default: return (SqlType.NVarChar, -1);
                    }
            }
            return null;
        }

        static (SqlType, int) Of(string typeText) { var t = Engine.TypeOf(typeText, out int size); return (t, size); }

        internal (SqlType, int)? TypeOfColumn(string qualifier, string column)
        {
            foreach (var t in tables)
            {
                if (qualifier != null && !t.Alias.Equals(qualifier, StringComparison.OrdinalIgnoreCase) && !t.Name.Equals(qualifier, StringComparison.OrdinalIgnoreCase)) continue;
                var cols = s.Columns(t.Prefix, t.Name);
                if (cols != null && cols.TryGetValue(column, out var decl)) return decl == null ? null : Of(decl);
            }
            return null;
        }
    }
}
