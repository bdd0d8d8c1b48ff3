// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): one login's session. Runs T-SQL batches and
// RPC calls statement by statement (variables, IF/WHILE/BEGIN...END, procedures, sp_executesql, USE, DDL) on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer
{
    internal sealed partial class Session : ISession
    {
        sealed class Var { public SqlType Type; public int Size; public object Value = DBNull.Value; }
        enum Flow { Next, Return, Break, Continue }

        internal readonly Engine Engine;
        internal readonly string User;
        SqliteConnection conn;
        readonly Dictionary<string, string> attached = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Dictionary<string, string>> columns = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, TSqlFragment> parsed = new Dictionary<string, TSqlFragment>();
        Dictionary<string, Var> vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        object identity = DBNull.Value, scopeIdentity = DBNull.Value;
        long rowCount;
        bool noCount;
        int tranCount, returnValue;
        SqlError lastError;
        Translator current;
        internal int DateFirst = 7;

        public string Database { get; private set; }

        internal Session(Engine engine, string database, string user = "sa")
        {
            Engine = engine;
            User = user ?? "sa";
            Connect(database);
        }

        void Connect(string database)
        {
            string file = Engine.FindFile(database) ?? throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
            conn?.Dispose();
            attached.Clear();
            columns.Clear();
            parsed.Clear();
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            conn.Open();
            SQLitePCL.raw.sqlite3_db_config(conn.Handle, 1013, 0, out _);
            SQLitePCL.raw.sqlite3_db_config(conn.Handle, 1014, 0, out _);
            EngineFunctions.Register(conn, this);
            Database = Path.GetFileNameWithoutExtension(file);
            tranCount = 0;
        }

        public void Dispose() { conn?.Dispose(); conn = null; }

        /// <summary>The schema alias under which another database's file is attached.</summary>
        internal string Attach(string db)
        {
            if (attached.TryGetValue(db, out var alias)) return alias;
            string file = Engine.FindFile(db) ?? throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            alias = "\"db_" + Path.GetFileNameWithoutExtension(file).ToLowerInvariant().Replace("\"", "") + "\"";
            Exec("ATTACH DATABASE " + Translator.Lit(file) + " AS " + alias);
            attached[db] = alias;
            return alias;
        }

        /// <summary>Column name -> declared type of a table or view (null when it does not exist).</summary>
        internal Dictionary<string, string> Columns(string prefix, string table)
        {
            string key = prefix + table;
            if (columns.TryGetValue(key, out var cols)) return cols;
            cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "PRAGMA " + prefix + "table_info(" + Translator.Lit(table) + ")";
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) cols[r.GetString(1)] = r.IsDBNull(2) || r.GetString(2) == "" ? null : r.GetString(2);
            }
            if (cols.Count == 0) return null;
            if (cols.Values.Contains(null))
                using (var cmd = conn.CreateCommand())
                {
                    // A view's computed columns take the types recorded when it was created.
                    cmd.CommandText = "SELECT body FROM " + prefix + "__objects WHERE name = @n AND type = 'V'";
                    cmd.Parameters.AddWithValue("@n", table);
                    foreach (string pair in ((cmd.ExecuteScalar() as string) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int eq = pair.LastIndexOf('=');
                        string col = pair.Substring(0, eq);
                        if (cols.ContainsKey(col) && cols[col] == null) cols[col] = pair.Substring(eq + 1);
                    }
                }
            columns[key] = cols;
            return cols;
        }

        internal object Global(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@IDENTITY": return identity;
                case "SCOPE_IDENTITY": return scopeIdentity;
                case "@@ROWCOUNT": return rowCount;
                // @@ERROR always gives 0 in this stub. SQL Server gives the error number raised by
                // the statement just before, or 0 when that statement succeeded.
                case "@@ERROR": return 0L;
                case "@@TRANCOUNT": return (long)tranCount;
                // @@SPID is fixed at 51 for every session here, while SQL Server gives each
                // session its own id.
                case "@@SPID": return 51L;
                case "@@DATEFIRST": return (long)DateFirst;
                case "@@VERSION": return "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64)";
                case "@@SERVERNAME": return Environment.MachineName;
                case "@@SERVICENAME": return "MSSQLSERVER";
                default: return DBNull.Value;
            }
        }

        internal object ErrorInfo(string fn)
        {
            if (lastError == null) return DBNull.Value;
            switch (fn)
            {
                case "error_message": return lastError.Message;
                case "error_number": return (long)lastError.Number;
                case "error_severity": return (long)lastError.Class;
                case "error_state": return (long)lastError.State;
                default: return (long)lastError.LineNumber;
            }
        }

        /// <summary>COL_LENGTH: the column's size in bytes, NULL when the table or column does not exist.</summary>
        internal object ColLength(string table, string column)
        {
            // Only the last part of the name is kept, and the lookup is made in the current
            // database. SQL Server resolves a database and schema given in the table name.
            var cols = Columns("", table.Split('.').Last().Trim('[', ']'));
            if (cols == null || !cols.TryGetValue(column, out var decl)) return DBNull.Value;
            var t = Engine.TypeOf(decl, out int size);
            if (size == -1 && (Engine.IsText(t) || t == SqlType.VarBinary)) return -1L;
            switch (t)
            {
                case SqlType.NVarChar: case SqlType.NChar: return 2L * size;
                case SqlType.VarChar: case SqlType.Char: case SqlType.VarBinary: return (long)size;
                case SqlType.BigInt: case SqlType.Float: case SqlType.DateTime: case SqlType.Money: return 8L;
                case SqlType.Int: case SqlType.Real: return 4L;
                case SqlType.SmallInt: return 2L;
                case SqlType.UniqueIdentifier: return 16L;
                // Decimal is always 9 bytes here, while SQL Server gives 5, 9, 13 or 17 bytes
                // depending on the declared precision.
                case SqlType.Decimal: return 9L;
                default: return 1L;
            }
        }

        /// <summary>OBJECT_ID: the object's id in its database, NULL when there is none.</summary>
        internal object ObjectId(string name)
        {
            var parts = name.Split('.').Select(x => x.Trim('[', ']', '"')).ToArray();
            string b = parts.Last();
            if (b.StartsWith("#")) return Scalar(null, "SELECT rowid FROM temp.sqlite_master WHERE type = 'table' AND name = " + Translator.Lit(b));
            string prefix = parts.Length >= 3 && parts[0] != "" && !parts[0].Equals(Database, StringComparison.OrdinalIgnoreCase) && !parts[0].Equals("tempdb", StringComparison.OrdinalIgnoreCase)
                ? (Engine.FindFile(parts[0]) != null ? Attach(parts[0]) + "." : null) : "";
            return prefix == null ? DBNull.Value : Scalar(null, "SELECT rowid FROM " + prefix + "__objects WHERE name = " + Translator.Lit(b));
        }

        internal object GetVar(string name) { return vars.TryGetValue(name, out var v) ? Engine.ToStore(v.Value) : DBNull.Value; }
        internal object SetVar(string name, object value) { Assign(name, value); return value; }

        internal (SqlType, int)? VarType(string name)
        {
            return vars.TryGetValue(name, out var v) ? (v.Type, v.Size) : ((SqlType, int)?)null;
        }

        // ---- batches and RPC ----

        public IEnumerable<Result> ExecuteBatch(string sql)
        {
            vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            scopeIdentity = DBNull.Value;
            columns.Clear();
            var outp = new List<Result>();
            foreach (var st in Parse(sql))
            {
                outp.Clear();
                var flow = Statement(st, outp);
                foreach (var r in outp) yield return r;
                if (flow == Flow.Return) yield break;
            }
        }

        static IList<TSqlStatement> Parse(string sql)
        {
            var frag = new TSql160Parser(false).Parse(new StringReader(sql), out var errors);
            if (errors.Count > 0)
            {
                var e = errors[0];
                string near = e.Offset < sql.Length ? System.Text.RegularExpressions.Regex.Match(sql.Substring(e.Offset), @"^(\w+|'[^']*'?|\S)").Value : "";
                string msg = e.Message.StartsWith("Incorrect syntax") ? e.Message : near == "" ? "Incorrect syntax near the end of the batch." : "Incorrect syntax near '" + near + "'.";
                throw new SqlError(102, msg, 15, 1, e.Line);
            }
            return ((TSqlScript)frag).Batches.SelectMany(b => b.Statements).ToList();
        }

        public IEnumerable<Result> ExecuteRpc(string procedure, IList<Parameter> parameters)
        {
            foreach (var r in Rpc(procedure, parameters)) yield return r;
        }

        List<Result> Rpc(string procedure, IList<Parameter> parameters)
        {
            var outp = new List<Result>();
            columns.Clear();
            string name = procedure.Split('.').Last().Trim('[', ']');
            var saved = vars;
            vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            int status = 0;
            try
            {
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    scopeIdentity = DBNull.Value;
                    if (parameters.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
                    string stmt = Engine.Text(parameters[0].Value);
                    var defs = parameters.Count > 1 ? ParamDefs(Engine.Text(parameters[1].Value)) : new List<(string, string, bool)>();
                    foreach (var d in defs) Declare(d.Item1, d.Item2, DBNull.Value);
                    for (int i = 2; i < parameters.Count; i++)
                    {
                        var p = parameters[i];
                        string pn = string.IsNullOrEmpty(p.Name) ? (i - 2 < defs.Count ? defs[i - 2].Item1 : null) : p.Name.StartsWith("@") ? p.Name : "@" + p.Name;
                        if (pn == null || !vars.ContainsKey(pn)) throw new SqlError(8145, pn + " is not a parameter for procedure sp_executesql.");
                        Assign(pn, p.Value);
                    }
                    foreach (var st in Parse(stmt)) if (Statement(st, outp) == Flow.Return) break;
                }
                else
                {
                    var args = parameters.Select(p => (string.IsNullOrEmpty(p.Name) || p.Name.StartsWith("@") ? p.Name : "@" + p.Name, p.Value)).ToList();
                    status = CallProcedure(procedure, args, outp, out _);
                }
                var outs = parameters.Where(p => p.IsOutput).ToList();
                if (outs.Count > 0)
                {
                    var op = new OutputParameters();
                    foreach (var p in outs)
                    {
                        var v = vars.TryGetValue(p.Name == null || p.Name.StartsWith("@") ? p.Name ?? "" : "@" + p.Name, out var x) ? x.Value : p.Value;
                        try { v = Engine.ToClr(Engine.ToStore(v), p.Type); }
                        catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { }
                        op.Parameters.Add(new Parameter { Name = p.Name, Type = p.Type, Size = p.Size, Precision = p.Precision, Scale = p.Scale, IsOutput = true, Value = v });
                    }
                    outp.Add(op);
                }
                outp.Add(new ReturnStatus { Value = status });
            }
            catch (SqliteException e) { throw Map(e, current); }
            finally { vars = saved; }
            return outp;
        }

        static List<(string, string, bool)> ParamDefs(string defs)
        {
            var list = new List<(string, string, bool)>();
            int depth = 0, start = 0;
            for (int i = 0; i <= defs.Length; i++)
            {
                if (i < defs.Length && defs[i] == '(') depth++;
                else if (i < defs.Length && defs[i] == ')') depth--;
                else if (i == defs.Length || (defs[i] == ',' && depth == 0))
                {
                    var part = defs.Substring(start, i - start).Trim();
                    start = i + 1;
                    if (part == "") continue;
                    var words = part.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
                    bool output = words.Count > 2 && (words.Last().Equals("output", StringComparison.OrdinalIgnoreCase) || words.Last().Equals("out", StringComparison.OrdinalIgnoreCase));
                    if (output) words.RemoveAt(words.Count - 1);
                    list.Add((words[0], string.Join("", words.Skip(1)), output));
                }
            }
            return list;
        }

        // ---- variables ----

        void Declare(string name, string type, object value)
        {
            var t = Engine.TypeOf(type, out int size);
            vars[name] = new Var { Type = t, Size = size };
            if (!(value is DBNull)) Assign(name, value);
        }

        void Assign(string name, object value)
        {
            if (!vars.TryGetValue(name, out var v)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
            try { v.Value = Engine.ToClr(Engine.ToStore(value), v.Type); }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { throw new SqlError(245, "Conversion failed when converting the value '" + Engine.Text(value) + "' to data type " + v.Type.ToString().ToLowerInvariant() + "."); }
            if (v.Value is string str && v.Size > 0 && str.Length > v.Size) v.Value = str.Substring(0, v.Size);
        }

        // ---- statements ----

        Flow Statements(IEnumerable<TSqlStatement> list, List<Result> outp)
        {
            foreach (var st in list)
            {
                var f = Statement(st, outp);
                if (f != Flow.Next) return f;
            }
            return Flow.Next;
        }

        Flow Statement(TSqlStatement st, List<Result> outp)
        {
            try
            {
                return Do(st, outp);
            }
            catch (SqliteException e) { throw Map(e, current); }
        }

        Flow Do(TSqlStatement st, List<Result> outp)
        {
            switch (st)
            {
                case SelectStatement sel: Select(sel, outp); return Flow.Next;
                case InsertStatement _: case UpdateStatement _: case DeleteStatement _:
                    Dml(st, outp); return Flow.Next;
                case TruncateTableStatement tr:
                    var tt = new Translator(this, tr);
                    string tn = tt.TableName(tr.TableName);
                    Run(tt, "DELETE FROM " + tn, null, false);
                    Exec("DELETE FROM " + (tn.Contains('.') ? tn.Substring(0, tn.IndexOf('.') + 1) : "") + "sqlite_sequence WHERE name = " + Translator.Lit(tr.TableName.BaseIdentifier.Value), true);
                    return Flow.Next;
                case DeclareVariableStatement dv:
                    foreach (var d in dv.Declarations)
                        Declare(d.VariableName.Value, Translator.TypeText(d.DataType), d.Value != null ? Eval(d.Value) : DBNull.Value);
                    return Flow.Next;
                case DeclareTableVariableStatement tv:
                    Exec("DROP TABLE IF EXISTS temp." + Q(tv.Body.VariableName.Value));
                    Exec(CreateTableSql("temp." + Q(tv.Body.VariableName.Value), tv.Body.Definition, tv, out _));
                    return Flow.Next;
                case SetVariableStatement sv:
                    if (sv.Expression == null) throw new SqlError(102, "Incorrect syntax near 'SET'.", 15);
                    var val = Eval(sv.Expression);
                    if (sv.AssignmentKind == AssignmentKind.AddEquals) val = EngineFunctions.Plus(GetVar(sv.Variable.Name), val);
                    Assign(sv.Variable.Name, val);
                    return Flow.Next;
                case IfStatement ifs:
                    if (Test(ifs.Predicate)) return Statement(ifs.ThenStatement, outp);
                    return ifs.ElseStatement != null ? Statement(ifs.ElseStatement, outp) : Flow.Next;
                case WhileStatement ws:
                    while (Test(ws.Predicate))
                    {
                        var f = Statement(ws.Statement, outp);
                        if (f == Flow.Break) break;
                        if (f == Flow.Return) return f;
                    }
                    return Flow.Next;
                case BreakStatement _: return Flow.Break;
                case ContinueStatement _: return Flow.Continue;
                case BeginEndBlockStatement be: return Statements(be.StatementList.Statements, outp);
                // lastError is not cleared when the CATCH block ends. ERROR_MESSAGE, ERROR_NUMBER
                // and the others therefore keep returning the last caught error outside any CATCH
                // block, where SQL Server returns NULL.
                case TryCatchStatement tc:
                    try { return Statements(tc.TryStatements.Statements, outp); }
                    catch (SqlError e) { lastError = e; return Statements(tc.CatchStatements.Statements, outp); }
                case ReturnStatement rs:
                    returnValue = rs.Expression != null ? System.Convert.ToInt32(Engine.ToClr(Eval(rs.Expression), SqlType.Int)) : 0;
                    return Flow.Return;
                case PredicateSetStatement ps:
                    // Of the predicate SET options, only NOCOUNT has an effect here. SQL Server
                    // also applies the others it parses, such as ANSI_NULLS.
                    if ((ps.Options & SetOptions.NoCount) != 0) noCount = ps.IsOn;
                    return Flow.Next;
                case SetCommandStatement sc:
                    // Of the general SET commands, only DATEFIRST is applied. SQL Server also
                    // applies commands such as SET LANGUAGE and SET DATEFORMAT, which are ignored
                    // here.
                    foreach (var c in sc.Commands.OfType<GeneralSetCommand>())
                        if (c.CommandType == GeneralSetCommandType.DateFirst) DateFirst = System.Convert.ToInt32(Engine.ToClr(Eval(c.Parameter), SqlType.Int));
                    return Flow.Next;
                // These statements do nothing in this stub. In SQL Server they set a savepoint,
                // switch constraint checking on or off, allow explicit identity values, set the
                // isolation level, cap the rows affected, change session options and send a
                // message to the client.
                case SaveTransactionStatement _: case AlterTableConstraintModificationStatement _: case SetIdentityInsertStatement _: case SetTransactionIsolationLevelStatement _: case SetRowCountStatement _:
                case SetOnOffStatement _: case PrintStatement _:
                    return Flow.Next;
                case UseStatement us:
                    // USE opens a new connection here and sets @@TRANCOUNT to 0. SQL Server keeps
                    // an open transaction across USE.
                    Connect(us.DatabaseName.Value);
                    return Flow.Next;
                case CreateDatabaseStatement cd: Engine.CreateDatabase(cd.DatabaseName.Value); return Flow.Next;
                case DropDatabaseStatement dd:
                    foreach (var n in dd.Databases)
                    {
                        string f = Engine.FindFile(n.Value);
                        if (f == null) { if (!dd.IsIfExists) throw new SqlError(3701, "Cannot drop the database '" + n.Value + "', because it does not exist or you do not have permission."); continue; }
                        if (f == conn.DataSource || n.Value.Equals(Database, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, "Cannot drop database \"" + n.Value + "\" because it is currently in use.");
                        if (attached.TryGetValue(n.Value, out var al)) { Exec("DETACH DATABASE " + al); attached.Remove(n.Value); }
                        File.Delete(f);
                    }
                    return Flow.Next;
                case BeginTransactionStatement _:
                    // The write lock is taken at BEGIN: a transaction that read first could not write after another session's write.
                    if (tranCount++ == 0) Exec("BEGIN IMMEDIATE");
                    return Flow.Next;
                case CommitTransactionStatement _:
                    if (tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    if (--tranCount == 0) Exec("COMMIT");
                    return Flow.Next;
                case RollbackTransactionStatement _:
                    if (tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    // A rollback that names a savepoint still undoes the whole transaction here.
                    // SQL Server rolls back only to that savepoint and leaves @@TRANCOUNT
                    // unchanged.
                    tranCount = 0; Exec("ROLLBACK");
                    return Flow.Next;
                case RaiseErrorStatement re:
                    // RAISERROR always reads its first argument as message text and raises error
                    // 50000 with the state ignored. SQL Server treats a numeric first argument as
                    // a message id and uses that number. With severity 10 or below, SQL Server
                    // sends an informational message, while here nothing is sent.
                    int sev = System.Convert.ToInt32(Engine.ToClr(Eval(re.SecondParameter), SqlType.Int));
                    string text = Engine.Text(Eval(re.FirstParameter));
                    for (int i = 0; i < re.OptionalParameters.Count; i++)
                    {
                        int k = text.IndexOf('%');
                        while (k >= 0 && k + 1 < text.Length && text[k + 1] == '%') k = text.IndexOf('%', k + 2);
                        if (k < 0) break;
                        int e = k + 1;
                        while (e < text.Length && !char.IsLetter(text[e])) e++;
                        text = text.Substring(0, k) + Engine.Text(Eval(re.OptionalParameters[i])) + text.Substring(Math.Min(text.Length, e + 1));
                    }
                    if (sev > 10) throw new SqlError(50000, text, (byte)Math.Min(sev, 25));
                    return Flow.Next;
                case ThrowStatement th:
                    // A bare THROW rethrows the last caught error even outside a CATCH block, and
                    // error 10704 is raised only when nothing was ever caught. SQL Server raises
                    // that error for any bare THROW outside a CATCH block.
                    if (th.ErrorNumber == null) throw lastError ?? new SqlError(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
                    throw new SqlError(System.Convert.ToInt32(Engine.ToClr(Eval(th.ErrorNumber), SqlType.Int)), Engine.Text(Eval(th.Message)), 16, (byte)System.Convert.ToInt32(Engine.ToClr(Eval(th.State), SqlType.Int)));
                case ExecuteStatement ex: Execute(ex, outp); return Flow.Next;
                default:
                    return Ddl(st, outp) ? Flow.Next : throw new SqlError(102, "Incorrect syntax near '" + FirstWord(st) + "'.", 15, 1, st.StartLine);
            }
        }

        static string FirstWord(TSqlFragment f) { return f.ScriptTokenStream[f.FirstTokenIndex].Text; }
        static string Q(string id) { return "\"" + id.Replace("\"", "\"\"") + "\""; }

        bool Test(BooleanExpression b)
        {
            var t = new Translator(this, b);
            string sql = "SELECT CASE WHEN " + t.Render(b) + " THEN 1 ELSE 0 END";
            return System.Convert.ToInt64(Scalar(t, sql)) == 1;
        }

        object Eval(ScalarExpression e)
        {
            if (e == null) return DBNull.Value;
            var t = new Translator(this, e);
            return Scalar(t, "SELECT " + t.Render(e));
        }

        object Scalar(Translator t, string sql)
        {
            using (var cmd = Command(t, sql))
            {
                var v = cmd.ExecuteScalar();
                return v ?? DBNull.Value;
            }
        }

        SqliteCommand Command(Translator t, string sql)
        {
            if (t != null) current = t;
            if (t != null && t.UsesDatabases) RefreshDatabases();
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            if (t != null)
                foreach (var n in t.Vars)
                {
                    if (!vars.TryGetValue("@" + n, out var v)) throw new SqlError(137, "Must declare the scalar variable \"@" + n + "\".", 15);
                    cmd.Parameters.AddWithValue("@" + n, Engine.ToStore(v.Value));
                }
            return cmd;
        }

        internal void Exec(string sql, bool quiet = false)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                try { cmd.ExecuteNonQuery(); }
                catch (SqliteException) when (quiet) { }
            }
        }

        int Run(Translator t, string sql, List<Result> outp, bool count)
        {
            int n;
            using (var cmd = Command(t, sql)) n = cmd.ExecuteNonQuery();
            rowCount = n;
            if (count && !noCount) outp.Add(new RowCount { Count = n });
            return n;
        }

        void Dml(TSqlStatement st, List<Result> outp)
        {
            var t = new Translator(this, st);
            string sql = t.Render(st);
            int n = Run(t, sql, outp, true);
            var target = (st as InsertStatement)?.InsertSpecification.Target ?? (st as UpdateStatement)?.UpdateSpecification.Target ?? (st as DeleteStatement)?.DeleteSpecification.Target;
            if (n > 0 && target is NamedTableReference tn && !tn.SchemaObject.BaseIdentifier.Value.StartsWith("#"))
            {
                string name = t.TableName(tn.SchemaObject);
                Exec("UPDATE " + PrefixOf(name) + "__objects SET modified = " + Translator.Literal(DateTime.Now) + " WHERE name = " + Translator.Lit(tn.SchemaObject.BaseIdentifier.Value), true);
            }
            if (st is InsertStatement ins && n > 0 && ins.InsertSpecification.Target is NamedTableReference nt && HasIdentity(t, nt.SchemaObject))
                identity = scopeIdentity = Scalar(null, "SELECT last_insert_rowid()");
        }

        bool HasIdentity(Translator t, SchemaObjectName n)
        {
            var v = Scalar(null, "SELECT count(*) FROM " + PrefixOf(t.TableName(n)) + "sqlite_master WHERE type = 'table' AND name = " + Translator.Lit(n.BaseIdentifier.Value) + " AND sql LIKE '%AUTOINCREMENT%'");
            return System.Convert.ToInt64(v) > 0;
        }

        void Select(SelectStatement sel, List<Result> outp)
        {
            var t = new Translator(this, sel);
            var qs = sel.QueryExpression as QuerySpecification;
            var sets = qs?.SelectElements.OfType<SelectSetVariable>().ToList();
            if (sets != null && sets.Count > 0)
            {
                t.Live = new HashSet<string>(sets.Select(v => v.Variable.Name), StringComparer.OrdinalIgnoreCase);
                foreach (var v in sets) if (!vars.ContainsKey(v.Variable.Name)) throw new SqlError(137, "Must declare the scalar variable \"" + v.Variable.Name + "\".", 15);
                string list = string.Join(", ", sets.Select(v => "__set(" + Translator.Lit(v.Variable.Name) + ", " + (v.AssignmentKind == AssignmentKind.Equals ? t.Render(v.Expression)
                    : "__add(" + t.Render(v.Variable) + ", " + t.Render(v.Expression) + ")") + ")"));
                string q = (sel.WithCtesAndXmlNamespaces != null ? t.Render(sel.WithCtesAndXmlNamespaces) + " " : "") + t.Query(qs, list);
                using (var cmd = Command(t, q))
                using (var r = cmd.ExecuteReader())
                {
                    long n = 0;
                    while (r.Read()) n++;
                    rowCount = n;
                }
                return;
            }
            if (sel.Into != null)
            {
                string into = t.TableName(sel.Into);
                string body = t.Render(sel.QueryExpression);
                Run(t, "CREATE " + (into.StartsWith("temp.") ? "TEMP " : "") + "TABLE " + into + " AS " + (sel.WithCtesAndXmlNamespaces != null ? t.Render(sel.WithCtesAndXmlNamespaces) + " " : "") + RemoveInto(body), outp, false);
                rowCount = System.Convert.ToInt64(Scalar(null, "SELECT count(*) FROM " + into));
                if (!noCount) outp.Add(new RowCount { Count = rowCount });
                return;
            }
            var top = sel.QueryExpression;
            while (!(top is QuerySpecification) && top != null)
                top = top is BinaryQueryExpression bq ? bq.FirstQueryExpression : (top as QueryParenthesisExpression)?.QueryExpression;
            t.Top = top as QuerySpecification;
            outp.Add(Read(t, t.Render(sel)));
        }

        static string RemoveInto(string body)
        {
            int k = body.IndexOf(" INTO ", StringComparison.OrdinalIgnoreCase);
            int f = body.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
            if (k < 0) return body;
            return body.Substring(0, k) + (f > k ? body.Substring(f) : "");
        }

        RowSet Read(Translator t, string sql)
        {
            var rs = new RowSet();
            using (var cmd = Command(t, sql))
            using (var r = cmd.ExecuteReader())
            {
                int n = r.FieldCount;
                var decl = new string[n];
                for (int i = 0; i < n; i++)
                {
                    string name = r.GetName(i);
                    rs.Columns.Add(new Column { Name = System.Text.RegularExpressions.Regex.IsMatch(name, "^__e[0-9]+$") ? "" : name });
                    decl[i] = r.GetDataTypeName(i);
                }
                var raw = new List<object[]>();
                while (r.Read())
                {
                    var row = new object[n];
                    r.GetValues(row);
                    raw.Add(row);
                }
                for (int i = 0; i < n; i++)
                {
                    var col = rs.Columns[i];
                    (SqlType, int)? type = null;
                    if (t.Types.TryGetValue(r.GetName(i), out var ty)) type = ty;
                    if (type == null && decl[i] != null && !new[] { "INTEGER", "REAL", "TEXT", "BLOB" }.Contains(decl[i].ToUpperInvariant()))
                        type = (Engine.TypeOf(decl[i], out int size), size);
                    // A computed view column read through SELECT *: the type the view recorded for it.
                    if (type == null) type = t.TypeOfColumn(null, r.GetName(i));
                    bool integer = decl[i] != null && decl[i].ToUpperInvariant() == "INTEGER";
                    if (type == null || (integer && type.Value.Item1 == SqlType.Int)) type = FromValues(raw, i, integer ? SqlType.Int : SqlType.NVarChar);
                    Fill(col, raw, i, type.Value, decl[i]);
                }
                rs.Rows = raw;
            }
            rowCount = rs.Rows.Count;
            return rs;
        }

        static (SqlType, int) FromValues(List<object[]> rows, int i, SqlType empty)
        {
            var v = rows.Select(x => x[i]).FirstOrDefault(x => !(x is DBNull));
            switch (v)
            {
                case null: return (empty, -1);
                case long _:
                    return rows.All(x => x[i] is DBNull || (x[i] is long l && l >= int.MinValue && l <= int.MaxValue)) ? (SqlType.Int, 0) : (SqlType.BigInt, 0);
                case double _: return (SqlType.Float, 0);
                case byte[] _: return (SqlType.VarBinary, -1);
                default: return (SqlType.NVarChar, -1);
            }
        }

        static void Fill(Column col, List<object[]> rows, int i, (SqlType, int) type, string decl)
        {
            col.Type = type.Item1;
            col.Size = Engine.IsText(col.Type) || col.Type == SqlType.VarBinary ? type.Item2 : -1;
            if (col.Type == SqlType.Decimal || col.Type == SqlType.Money)
            {
                col.Precision = 38; col.Scale = 0;
                var m = decl == null ? null : System.Text.RegularExpressions.Regex.Match(decl, @"\((\d+)\s*(?:,\s*(\d+))?\)");
                if (m != null && m.Success) { col.Precision = byte.Parse(m.Groups[1].Value); col.Scale = m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : (byte)0; }
                else if (col.Type == SqlType.Money) { col.Precision = 19; col.Scale = 4; }
                else if (rows.Any(x => x[i] is double)) col.Scale = 10;
            }
            var conv = new object[rows.Count];
            try
            {
                for (int k = 0; k < rows.Count; k++) conv[k] = Engine.ToClr(rows[k][i], col.Type);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                col.Type = SqlType.NVarChar; col.Size = -1;
                for (int k = 0; k < rows.Count; k++) conv[k] = rows[k][i] is DBNull ? DBNull.Value : Engine.Text(rows[k][i]);
            }
            int max = 0;
            for (int k = 0; k < rows.Count; k++)
            {
                rows[k][i] = conv[k];
                if (conv[k] is string str) max = Math.Max(max, str.Length);
                else if (conv[k] is byte[] b) max = Math.Max(max, b.Length);
            }
            if (Engine.IsText(col.Type) || col.Type == SqlType.VarBinary)
            {
                int limit = col.Type == SqlType.VarChar || col.Type == SqlType.Char || col.Type == SqlType.VarBinary ? 8000 : 4000;
                if (col.Size <= 0 && col.Type != SqlType.NText && col.Type != SqlType.Text) col.Size = max <= limit ? limit : -1;
                else if (col.Size > 0 && max > col.Size) col.Size = max <= limit ? limit : -1;
            }
        }

        void RefreshDatabases()
        {
            Exec("CREATE TEMP TABLE IF NOT EXISTS __sys_databases(name TEXT COLLATE NOCASE, database_id INTEGER, create_date DATETIME, owner_sid VARBINARY, service_broker_guid UNIQUEIDENTIFIER, state INTEGER, compatibility_level INTEGER)");
            Exec("DELETE FROM temp.__sys_databases");
            var names = new List<string> { "tempdb" };
            names.InsertRange(0, Engine.DatabaseNames());
            foreach (var n in names)
            {
                using (var cmd = conn.CreateCommand())
                {
                    string f = Engine.FindFile(n);
                    cmd.CommandText = "INSERT INTO temp.__sys_databases VALUES (@n, @i, @d, X'01', @g, 0, 150)";
                    cmd.Parameters.AddWithValue("@n", n);
                    cmd.Parameters.AddWithValue("@i", Engine.DatabaseId(n));
                    cmd.Parameters.AddWithValue("@d", Engine.ToStore(f != null ? File.GetCreationTime(f) : System.Diagnostics.Process.GetCurrentProcess().StartTime));
                    cmd.Parameters.AddWithValue("@g", Engine.ToStore(Engine.NameGuid(n)));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // ---- EXEC and procedures ----

        void Execute(ExecuteStatement ex, List<Result> outp)
        {
            var spec = ex.ExecuteSpecification;
            if (spec.ExecutableEntity is ExecutableStringList sl)
            {
                string text = string.Concat(sl.Strings.Select(x => Engine.Text(Eval(x))));
                var saved = vars;
                vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                try { foreach (var st in Parse(text)) if (Statement(st, outp) == Flow.Return) break; }
                finally { vars = saved; }
                return;
            }
            var pr = (ExecutableProcedureReference)spec.ExecutableEntity;
            if (pr.ProcedureReference.ProcedureVariable != null) throw new SqlError(102, "Incorrect syntax near '" + pr.ProcedureReference.ProcedureVariable.Name + "'.", 15);
            var name = pr.ProcedureReference.ProcedureReference.Name;
            if (name.BaseIdentifier.Value.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var ps = pr.Parameters.Select(p => new Parameter { Name = p.Variable?.Name, Value = Eval(p.ParameterValue), IsOutput = p.IsOutput }).ToList();
                foreach (var p in ps) p.Type = p.Value is long ? SqlType.BigInt : p.Value is double ? SqlType.Float : p.Value is byte[] ? SqlType.VarBinary : SqlType.NVarChar;
                var results = ExecuteRpc("sp_executesql", ps).ToList();
                outp.AddRange(results.Where(r => r is RowSet || r is RowCount));
                var o = results.OfType<OutputParameters>().FirstOrDefault();
                if (o != null)
                    for (int i = 0, k = 0; i < pr.Parameters.Count; i++)
                        if (pr.Parameters[i].IsOutput && pr.Parameters[i].ParameterValue is VariableReference vr) Assign(vr.Name, o.Parameters[k++].Value);
                return;
            }
            var args = pr.Parameters.Select(p => (p.Variable?.Name, p.IsOutput && p.ParameterValue is VariableReference ? vars.TryGetValue(((VariableReference)p.ParameterValue).Name, out var cur) ? cur.Value : DBNull.Value : Eval(p.ParameterValue))).ToList();
            var callerVars = vars;
            Dictionary<string, Var> inner;
            List<string> names;
            int status;
            try
            {
                status = CallProcedure(string.Join(".", name.Identifiers.Select(i => i.Value)), args, outp, out names);
                inner = vars;
            }
            finally { vars = callerVars; }
            for (int i = 0; i < pr.Parameters.Count; i++)
                if (pr.Parameters[i].IsOutput && pr.Parameters[i].ParameterValue is VariableReference vr)
                {
                    string pn = pr.Parameters[i].Variable?.Name ?? (i < names.Count ? names[i] : null);
                    if (pn != null && inner.TryGetValue(pn, out var v)) Assign(vr.Name, v.Value);
                }
            if (ex.ExecuteSpecification.Variable != null) Assign(ex.ExecuteSpecification.Variable.Name, (long)status);
        }

        /// <summary>Runs a stored procedure with (name, value) arguments in a fresh variable scope left in vars; returns its status.</summary>
        int CallProcedure(string fullName, List<(string, object)> args, List<Result> outp, out List<string> names)
        {
            names = new List<string>();
            // This stub's reset restores only NOCOUNT, DATEFIRST and @@IDENTITY. SQL Server's
            // sp_reset_connection also drops the session's temporary tables and resets the other
            // session options.
            if (fullName.EndsWith("sp_reset_connection", StringComparison.OrdinalIgnoreCase))
            {
                noCount = false; DateFirst = 7; identity = DBNull.Value;
                return 0;
            }
            var proc = Procedure(fullName);
            // A missing procedure whose name ends in extendedproperty succeeds here without
            // storing anything, while SQL Server records or changes the extended property.
            if (proc == null && fullName.EndsWith("extendedproperty", StringComparison.OrdinalIgnoreCase)) return 0;
            if (proc == null) throw new SqlError(2812, "Could not find stored procedure '" + fullName + "'.");
            vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            var ps = proc.Parameters;
            names = ps.Select(p => p.VariableName.Value).ToList();
            var given = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Count; i++)
            {
                string n = args[i].Item1;
                if (string.IsNullOrEmpty(n)) n = i < ps.Count ? ps[i].VariableName.Value : null;
                if (n == null || !ps.Any(p => p.VariableName.Value.Equals(n, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlError(8145, (n ?? "@" + i) + " is not a parameter for procedure " + proc.ProcedureReference.Name.BaseIdentifier.Value + ".");
                given.Add(n);
            }
            foreach (var p in ps)
            {
                Declare(p.VariableName.Value, Translator.TypeText(p.DataType), DBNull.Value);
                if (!given.Contains(p.VariableName.Value))
                {
                    if (p.Value == null && p.Modifier != ParameterModifier.Output)
                        throw new SqlError(201, "Procedure or function '" + proc.ProcedureReference.Name.BaseIdentifier.Value + "' expects parameter '" + p.VariableName.Value + "', which was not supplied.");
                    if (p.Value != null) Assign(p.VariableName.Value, Eval(p.Value));
                }
            }
            for (int i = 0; i < args.Count; i++)
                Assign(string.IsNullOrEmpty(args[i].Item1) ? ps[i].VariableName.Value : args[i].Item1, args[i].Item2);
            bool nc = noCount;
            var scope = scopeIdentity;
            scopeIdentity = DBNull.Value;
            returnValue = 0;
            try
            {
                var f = Statements(proc.StatementList?.Statements ?? new List<TSqlStatement>(), outp);
                return f == Flow.Return ? returnValue : 0;
            }
            finally { noCount = nc; scopeIdentity = scope; }
        }

        ProcedureStatementBodyBase ProcedureOrFunction(string fullName, string type)
        {
            var parts = fullName.Split('.').Select(x => x.Trim('[', ']', '"')).ToArray();
            string name = parts.Last(), prefix = "";
            if (parts.Length >= 3 && parts[0] != "" && !parts[0].Equals(Database, StringComparison.OrdinalIgnoreCase)) prefix = Attach(parts[0]) + ".";
            string key = type + prefix + name.ToLowerInvariant();
            string body;
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT body FROM " + prefix + "__objects WHERE name = @n AND type = @t";
                cmd.Parameters.AddWithValue("@n", name);
                cmd.Parameters.AddWithValue("@t", type);
                body = cmd.ExecuteScalar() as string;
            }
            if (body == null) return null;
            if (!parsed.TryGetValue(key + "\n" + body, out var frag))
                parsed[key + "\n" + body] = frag = Parse(body)[0];
            return frag as ProcedureStatementBodyBase;
        }

        ProcedureStatementBody Procedure(string fullName) { return ProcedureOrFunction(fullName, "P") as ProcedureStatementBody; }

        internal FunctionStatementBody FunctionDefinition(SchemaObjectName n)
        {
            return ProcedureOrFunction(string.Join(".", n.Identifiers.Select(i => i.Value)), "IF") as FunctionStatementBody;
        }

        // ---- errors ----

        /// <summary>A T-SQL error raised inside a function SQLite called; SQLite passes on only its text.</summary>
        [ThreadStatic] internal static SqlError FunctionError;

        internal SqlError Map(SqliteException e, Translator t)
        {
            string m = e.Message;
            var fe = FunctionError;
            FunctionError = null;
            if (fe != null && m.Contains(fe.Message)) return fe;
            int k = m.IndexOf("SQLite Error");
            if (k >= 0) { int c = m.IndexOf(": '", k); if (c > 0) m = m.Substring(c + 3).TrimEnd('.', '\''); }
            string Last(string p) { string x = m.Substring(m.IndexOf(p) + p.Length).Trim(); return x; }
            if (m.Contains("no such table:") || m.Contains("no such view:"))
            {
                string name = Last(m.Contains("no such table:") ? "no such table:" : "no such view:");
                name = name.Contains('.') ? name.Substring(name.LastIndexOf('.') + 1) : name;
                return new SqlError(208, "Invalid object name '" + (t != null && t.Names.TryGetValue(name, out var orig) ? orig : name) + "'.");
            }
            if (m.Contains("no such column:"))
            {
                string name = Last("no such column:");
                if (name.Contains(" - ")) name = name.Substring(0, name.IndexOf(" - "));
                name = name.Replace("\"", "");
                return name.Contains('.') ? new SqlError(4104, "The multi-part identifier \"" + name + "\" could not be bound.") : new SqlError(207, "Invalid column name '" + name + "'.");
            }
            if (m.Contains("UNIQUE constraint failed") || m.Contains("PRIMARY KEY"))
            {
                string cols = Last("constraint failed:");
                string table = cols.Split(',')[0].Trim().Split('.')[0];
                bool pk = m.Contains("PRIMARY KEY") || PrimaryKeyColumns(table).SetEquals(cols.Split(',').Select(x => x.Trim().Split('.').Last()));
                // The constraint name is always PK_ plus the table name, and the schema is always
                // dbo. SQL Server reports the real constraint name and schema.
                return pk ? new SqlError(2627, "Violation of PRIMARY KEY constraint 'PK_" + table + "'. Cannot insert duplicate key in object 'dbo." + table + "'.", 14)
                    : new SqlError(2601, "Cannot insert duplicate key row in object 'dbo." + table + "' with unique index '" + UniqueIndex(table, cols) + "'.", 14);
            }
            if (m.Contains("NOT NULL constraint failed:"))
            {
                var p = Last("NOT NULL constraint failed:").Split('.');
                // The schema in this message is always dbo, while SQL Server names the table's
                // real schema.
                return new SqlError(515, "Cannot insert the value NULL into column '" + p.Last() + "', table '" + Database + ".dbo." + p[0] + "'; column does not allow nulls. INSERT fails.");
            }
            if (m.Contains("syntax error")) { int a = m.IndexOf("near \""); string near = a >= 0 ? m.Substring(a + 6, Math.Max(0, m.IndexOf('"', a + 6) - a - 6)) : ""; return new SqlError(102, "Incorrect syntax near '" + near + "'.", 15); }
            if (m.Contains("no such function:")) return new SqlError(195, "'" + Last("no such function:") + "' is not a recognized built-in function name.", 15);
            if (m.Contains("already exists")) return new SqlError(2714, "There is already an object named '" + m.Split('"', ' ').Reverse().Skip(2).FirstOrDefault() + "' in the database.");
            return new SqlError(50000, m);
        }

        string UniqueIndex(string table, string cols)
        {
            var want = new HashSet<string>(cols.Split(',').Select(x => x.Trim().Split('.').Last()), StringComparer.OrdinalIgnoreCase);
            var names = new List<string>();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT name FROM pragma_index_list(@t) WHERE \"unique\" = 1";
                cmd.Parameters.AddWithValue("@t", table);
                using (var r = cmd.ExecuteReader()) while (r.Read()) names.Add(r.GetString(0));
            }
            foreach (var n in names)
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT name FROM pragma_index_info(@i)";
                    cmd.Parameters.AddWithValue("@i", n);
                    var have = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    using (var r = cmd.ExecuteReader()) while (r.Read()) have.Add(r.GetString(0));
                    if (have.SetEquals(want)) return n.StartsWith(table + ".", StringComparison.OrdinalIgnoreCase) ? n.Substring(table.Length + 1) : n.StartsWith("sqlite_autoindex") ? "UQ_" + table : n;
                }
            return "UQ_" + table;
        }

        HashSet<string> PrimaryKeyColumns(string table)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT name FROM pragma_table_info(@t) WHERE pk > 0";
                    cmd.Parameters.AddWithValue("@t", table);
                    using (var r = cmd.ExecuteReader()) while (r.Read()) set.Add(r.GetString(0));
                }
            }
            catch (SqliteException) { }
            return set;
        }
    }
}
