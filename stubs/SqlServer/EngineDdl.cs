// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): schema statements. Tables keep their SQL Server
// column types as SQLite declared types (so result sets report them); IDENTITY becomes an AUTOINCREMENT rowid; bit,
// datetime and uniqueidentifier values are normalised by triggers; procedures and functions are kept as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer
{
    internal sealed partial class Session
    {
        bool Ddl(TSqlStatement st, List<Result> outp)
        {
            var t = new Translator(this, st);
            current = t;
            switch (st)
            {
                case CreateTableStatement ct:
                {
                    string name = t.TableName(ct.SchemaObjectName), prefix = PrefixOf(name), b = ct.SchemaObjectName.BaseIdentifier.Value;
                    if (Columns(prefix, b) != null) throw Exists(b);
                    Exec(CreateTableSql(name, ct.Definition, st, out var after));
                    foreach (var a in after) Exec(a);
                    Normalize(prefix, b);
                    Register(prefix, b, "U", null);
                    return true;
                }
                case AlterTableAddTableElementStatement at:
                {
                    string name = t.TableName(at.SchemaObjectName), prefix = PrefixOf(name), b = at.SchemaObjectName.BaseIdentifier.Value;
                    if (Columns(prefix, b) == null) throw Invalid(at.SchemaObjectName);
                    foreach (var cd in at.Definition.ColumnDefinitions)
                    {
                        string full = ColumnSql(cd, t, null);
                        string plain = Q(cd.ColumnIdentifier.Value) + " " + (cd.DataType != null ? Translator.TypeText(cd.DataType).ToUpperInvariant().Replace("(MAX)", "(-1)") : "");
                        Exec("ALTER TABLE " + name + " ADD COLUMN " + plain);
                        // Every existing row gets the default here. SQL Server gives existing rows
                        // the default only when the new column is NOT NULL or WITH VALUES is
                        // given, and NULL otherwise.
                        if (cd.DefaultConstraint != null) Exec("UPDATE " + name + " SET " + Q(cd.ColumnIdentifier.Value) + " = (" + t.Render(cd.DefaultConstraint.Expression) + ")");
                        PatchColumn(prefix, b, cd.ColumnIdentifier.Value, _ => full);
                    }
                    // Only DEFAULT and UNIQUE or PRIMARY KEY elements are applied, the latter as a
                    // unique index. CHECK and FOREIGN KEY constraints added here are skipped
                    // without error, whereas SQL Server adds and enforces them.
                    foreach (var tc in at.Definition.TableConstraints)
                    {
                        if (tc is DefaultConstraintDefinition dc)
                        {
                            string expr = " DEFAULT (" + t.Render(dc.Expression) + ")";
                            PatchColumn(prefix, b, dc.Column.Value, def => System.Text.RegularExpressions.Regex.Replace(def, @"\s+DEFAULT\s*\(.*$", "", System.Text.RegularExpressions.RegexOptions.Singleline) + expr);
                        }
                        else if (tc is UniqueConstraintDefinition uc)
                            Exec("CREATE UNIQUE INDEX " + prefix + Q(b + "." + (uc.ConstraintIdentifier?.Value ?? "UQ")) + " ON " + Q(b) + " (" + string.Join(", ", uc.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")");
                    }
                    Normalize(prefix, b);
                    return true;
                }
                case AlterTableDropTableElementStatement dt:
                {
                    string name = t.TableName(dt.SchemaObjectName);
                    foreach (var el in dt.AlterTableDropTableElements)
                        if (el.TableElementType == TableElementType.Column) Exec("ALTER TABLE " + name + " DROP COLUMN " + Q(el.Name.Value));
                    columns.Clear();
                    return true;
                }
                case AlterTableAlterColumnStatement ac:
                {
                    string name = t.TableName(ac.SchemaObjectName), prefix = PrefixOf(name), b = ac.SchemaObjectName.BaseIdentifier.Value;
                    // Only the declared type in the stored table text changes and existing values
                    // are not converted, whereas SQL Server converts them and fails the statement
                    // when one does not convert.
                    if (ac.DataType != null)
                    {
                        var ty = Engine.TypeOf(Translator.TypeText(ac.DataType), out _);
                        string decl = Translator.TypeText(ac.DataType).ToUpperInvariant().Replace("(MAX)", "(-1)") + (Engine.IsText(ty) || ty == SqlType.UniqueIdentifier ? " COLLATE NOCASE" : "");
                        PatchColumn(prefix, b, ac.ColumnIdentifier.Value, def =>
                        {
                            var m = System.Text.RegularExpressions.Regex.Match(def, "\\s(NOT NULL|DEFAULT|PRIMARY|UNIQUE|REFERENCES).*$", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            return Q(ac.ColumnIdentifier.Value) + " " + decl + (m.Success ? m.Value : "");
                        });
                        Normalize(prefix, b);
                    }
                    return true;
                }
                case CreateViewStatement _: case AlterViewStatement _: case CreateOrAlterViewStatement _:
                {
                    var v = (ViewStatementBody)st;
                    string name = t.TableName(v.SchemaObjectName), prefix = PrefixOf(name), b = v.SchemaObjectName.BaseIdentifier.Value;
                    bool exists = Columns(prefix, b) != null;
                    if (st is CreateViewStatement && exists) throw Exists(b);
                    if (st is AlterViewStatement && !exists) throw Invalid(v.SchemaObjectName);
                    Exec("DROP VIEW IF EXISTS " + name);
                    string cols = v.Columns.Count > 0 ? " (" + string.Join(", ", v.Columns.Select(c => Q(c.Value))) + ")" : "";
                    var top = v.SelectStatement.QueryExpression;
                    while (!(top is QuerySpecification) && top != null)
                        top = top is BinaryQueryExpression bq ? bq.FirstQueryExpression : (top as QueryParenthesisExpression)?.QueryExpression;
                    t.Top = top as QuerySpecification;
                    Exec("CREATE VIEW " + name + cols + " AS " + t.Render(v.SelectStatement));
                    // SQLite keeps no type for a computed view column (CAST(... AS bit), ...): the types go with the view's object row.
                    Register(prefix, b, "V", v.Columns.Count > 0 ? null : string.Join(";", t.Types.Select(k => k.Key + "=" + k.Value.Item1.ToString().ToLowerInvariant())));
                    return true;
                }
                case CreateIndexStatement ci:
                {
                    string name = t.TableName(ci.OnName), prefix = PrefixOf(name);
                    string where = ci.FilterPredicate != null ? " WHERE " + t.Render(ci.FilterPredicate) : "";
                    Exec("CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + prefix + Q(ci.OnName.BaseIdentifier.Value + "." + ci.Name.Value) + " ON " + Q(ci.OnName.BaseIdentifier.Value)
                        + " (" + string.Join(", ", ci.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers.Last().Value) + (c.SortOrder == SortOrder.Descending ? " DESC" : ""))) + ")" + where);
                    return true;
                }
                case DropIndexStatement di:
                    foreach (var c in di.DropIndexClauses)
                    {
                        if (c is DropIndexClause d)
                        {
                            string name = t.TableName(d.Object), prefix = PrefixOf(name);
                            Exec("DROP INDEX " + (di.IsIfExists ? "IF EXISTS " : "") + prefix + Q(d.Object.BaseIdentifier.Value + "." + d.Index.Value));
                        }
                        else if (c is BackwardsCompatibleDropIndexClause bc)
                            Exec("DROP INDEX " + (di.IsIfExists ? "IF EXISTS " : "") + Q(bc.Index.BaseIdentifier.Value + "." + bc.Index.ChildIdentifier.Value));
                    }
                    return true;
                case CreateProcedureStatement _: case AlterProcedureStatement _: case CreateOrAlterProcedureStatement _:
                case CreateFunctionStatement _: case AlterFunctionStatement _: case CreateOrAlterFunctionStatement _:
                {
                    SchemaObjectName n = st is ProcedureStatementBody pb ? pb.ProcedureReference.Name : ((FunctionStatementBody)st).Name;
                    string type = st is ProcedureStatementBody ? "P" : ((FunctionStatementBody)st).ReturnType is SelectFunctionReturnType ? "IF" : "FN";
                    string name = t.TableName(n), prefix = PrefixOf(name), b = n.BaseIdentifier.Value;
                    bool exists = System.Convert.ToInt64(Scalar(null, "SELECT count(*) FROM " + prefix + "__objects WHERE name = " + Translator.Lit(b))) > 0;
                    if ((st is CreateProcedureStatement || st is CreateFunctionStatement) && exists) throw Exists(b);
                    if ((st is AlterProcedureStatement || st is AlterFunctionStatement) && !exists) throw Invalid(n);
                    var text = new StringBuilder();
                    for (int i = st.FirstTokenIndex; i <= st.LastTokenIndex; i++) text.Append(st.ScriptTokenStream[i].Text);
                    Register(prefix, b, type, text.ToString());
                    return true;
                }
                case DropTableStatement _: case DropViewStatement _: case DropProcedureStatement _: case DropFunctionStatement _:
                {
                    var d = (DropObjectsStatement)st;
                    foreach (var n in d.Objects)
                    {
                        string name = t.TableName(n), prefix = PrefixOf(name), b = n.BaseIdentifier.Value;
                        string kind = st is DropTableStatement ? "table" : st is DropViewStatement ? "view" : st is DropProcedureStatement ? "procedure" : "function";
                        bool exists = kind == "table" || kind == "view"
                            ? System.Convert.ToInt64(Scalar(null, "SELECT count(*) FROM " + (prefix == "" ? "main." : prefix) + "sqlite_master WHERE type = '" + kind + "' AND name = " + Translator.Lit(b) + " COLLATE NOCASE")) > 0
                            : System.Convert.ToInt64(Scalar(null, "SELECT count(*) FROM " + prefix + "__objects WHERE name = " + Translator.Lit(b))) > 0;
                        if (!exists)
                        {
                            if (d.IsIfExists) continue;
                            throw new SqlError(3701, "Cannot drop the " + kind + " '" + string.Join(".", n.Identifiers.Select(i => i.Value)) + "', because it does not exist or you do not have permission.", 11);
                        }
                        if (kind == "table" || kind == "view") Exec("DROP " + kind.ToUpperInvariant() + " " + name);
                        if (prefix != "temp.") Exec("DELETE FROM " + prefix + "__objects WHERE name = " + Translator.Lit(b));
                    }
                    columns.Clear();
                    return true;
                }
                // These statements are accepted and have no effect, whereas SQL Server applies the
                // permissions, schemas, logins, users and database settings they name.
                case GrantStatement _: case DenyStatement _: case RevokeStatement _: case CreateSchemaStatement _: case CreateLoginStatement _:
                case CreateUserStatement _: case AlterDatabaseStatement _: case AlterAuthorizationStatement _: case CheckpointStatement _:
                    return true;
            }
            return false;
        }

        static string PrefixOf(string qualified)
        {
            return qualified.StartsWith("temp.") ? "temp." : qualified.StartsWith("\"db_") ? qualified.Substring(0, qualified.IndexOf("\".") + 2) : "";
        }

        /// <summary>
        /// The base table and columns an INSERT into a view writes, as SQL Server inserts through a view whose inserted
        /// columns all come straight from one base table (errors 4405/4406 otherwise); null when the target is no view.
        /// </summary>
        internal (string Table, List<string> Columns)? ViewInsertTarget(string name, string view, IList<string> listed)
        {
            string prefix = PrefixOf(name);
            if (System.Convert.ToInt64(Scalar(null, "SELECT count(*) FROM " + (prefix == "" ? "main." : prefix) + "sqlite_master WHERE type = 'view' AND name = " + Translator.Lit(view) + " COLLATE NOCASE")) == 0) return null;
            var tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var bases = new List<string>();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT " + (listed.Count > 0 ? string.Join(", ", listed.Select(Q)) : "*") + " FROM " + name + " LIMIT 0";
                using (var r = cmd.ExecuteReader())
                    foreach (System.Data.DataRow row in r.GetSchemaTable().Rows)
                    {
                        if (!(row["BaseTableName"] is string table) || !(row["BaseColumnName"] is string column))
                            throw new SqlError(4406, "Update or insert of view or function '" + view + "' failed because it contains a derived or constant field.");
                        tables.Add(table);
                        bases.Add(column);
                    }
            }
            if (tables.Count != 1) throw new SqlError(4405, "View or function '" + view + "' is not updatable because the modification affects multiple base tables.");
            return (prefix + Q(tables.First()), bases);
        }

        SqlError Exists(string name) { return new SqlError(2714, "There is already an object named '" + name + "' in the database."); }
        SqlError Invalid(SchemaObjectName n) { return new SqlError(208, "Invalid object name '" + string.Join(".", n.Identifiers.Select(i => i.Value)) + "'."); }

        void Register(string prefix, string name, string type, string body)
        {
            columns.Clear();
            if (prefix == "temp.") return;
            using (var cmd = conn.CreateCommand())
            {
                // On ALTER the first created value stays. The catalog views read modify_date from
                // that same column, so sys.objects shows an unchanged modify_date after ALTER,
                // unlike SQL Server, which updates it.
                cmd.CommandText = "INSERT INTO " + prefix + "__objects(name, type, created, body) VALUES (@n, @t, @c, @b) ON CONFLICT(name) DO UPDATE SET type = excluded.type, body = excluded.body";
                cmd.Parameters.AddWithValue("@n", name);
                cmd.Parameters.AddWithValue("@t", type);
                cmd.Parameters.AddWithValue("@c", Engine.ToStore(DateTime.Now));
                cmd.Parameters.AddWithValue("@b", (object)body ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>CREATE TABLE in SQLite terms; statements to run after it (identity seed, indexes) come in after.</summary>
        internal string CreateTableSql(string name, TableDefinition def, TSqlFragment root, out List<string> after)
        {
            var t = new Translator(this, root);
            after = new List<string>();
            // Only the first identity column gets identity behaviour. It becomes an INTEGER rowid
            // key that steps by 1 whatever its declared increment and type, whereas SQL Server
            // honours IDENTITY's increment, keeps the declared type and does not make the column a
            // key.
            var identity = def.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
            var lines = new List<string>();
            string b = name.Substring(name.LastIndexOf("\".\"") >= 0 ? name.LastIndexOf("\".\"") + 2 : name.StartsWith("temp.") ? 5 : 0).Trim('"');
            foreach (var cd in def.ColumnDefinitions)
            {
                lines.Add(ColumnSql(cd, t, identity));
                if (cd == identity && cd.IdentityOptions.IdentitySeed != null)
                {
                    long seed = System.Convert.ToInt64(Engine.ToClr(Eval(cd.IdentityOptions.IdentitySeed), SqlType.BigInt));
                    if (seed != 1) after.Add("INSERT INTO " + (name.StartsWith("temp.") ? "temp." : PrefixOf(name)) + "sqlite_sequence(name, seq) VALUES (" + Translator.Lit(b) + ", " + (seed - 1) + ")");
                }
            }
            // Only UNIQUE, PRIMARY KEY and DEFAULT table constraints are kept; CHECK and FOREIGN
            // KEY ones are dropped silently, whereas SQL Server enforces them.
            foreach (var tc in def.TableConstraints)
            {
                if (tc is UniqueConstraintDefinition u)
                {
                    var cols = u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                    if (u.IsPrimaryKey && identity != null && cols.Count == 1 && cols[0].Equals(identity.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase)) continue;
                    lines.Add((u.IsPrimaryKey && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", cols.Select(Q)) + ")");
                }
                else if (tc is DefaultConstraintDefinition dc)
                {
                    int i = def.ColumnDefinitions.ToList().FindIndex(c => c.ColumnIdentifier.Value.Equals(dc.Column.Value, StringComparison.OrdinalIgnoreCase));
                    if (i >= 0) lines[i] += " DEFAULT (" + t.Render(dc.Expression) + ")";
                }
            }
            foreach (var ix in def.Indexes)
                after.Add("CREATE " + (ix.Unique ? "UNIQUE " : "") + "INDEX " + (name.StartsWith("temp.") ? "temp." : PrefixOf(name)) + Q(b + "." + ix.Name.Value) + " ON " + Q(b) + " (" + string.Join(", ", ix.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")");
            return "CREATE TABLE " + name + " (\n  " + string.Join(",\n  ", lines) + ")";
        }

        string ColumnSql(ColumnDefinition cd, Translator t, ColumnDefinition identity)
        {
            var sb = new StringBuilder(Q(cd.ColumnIdentifier.Value) + " ");
            if (cd.ComputedColumnExpression != null) return sb + "AS (" + t.Render(cd.ComputedColumnExpression) + ")";
            if (cd.IdentityOptions != null && (identity == null || cd == identity)) sb.Append(identity == null ? "INT" : "INTEGER PRIMARY KEY AUTOINCREMENT");
            else
            {
                string type = Translator.TypeText(cd.DataType).ToUpperInvariant().Replace("(MAX)", "(-1)");
                var st = Engine.TypeOf(type, out _);
                sb.Append(type);
                if (Engine.IsText(st) || st == SqlType.UniqueIdentifier) sb.Append(" COLLATE NOCASE");
            }
            // Column CHECK and REFERENCES constraints are left out, so nothing enforces them,
            // unlike SQL Server.
            foreach (var c in cd.Constraints)
            {
                if (c is NullableConstraintDefinition n && !n.Nullable && cd != identity) sb.Append(" NOT NULL");
                else if (c is UniqueConstraintDefinition u && cd != identity) sb.Append(u.IsPrimaryKey && identity == null ? " PRIMARY KEY" : " UNIQUE");
            }
            if (cd.DefaultConstraint != null) sb.Append(" DEFAULT (" + t.Render(cd.DefaultConstraint.Expression) + ")");
            return sb.ToString();
        }

        /// <summary>Triggers that store bit as 0/1, datetime as ISO text and uniqueidentifier upper-case, and bump rowversion.</summary>
        void Normalize(string prefix, string table)
        {
            columns.Clear();
            var cols = Columns(prefix, table);
            string p = prefix == "temp." ? "temp." : prefix;
            Exec("DROP TRIGGER IF EXISTS " + p + Q("__ni_" + table));
            Exec("DROP TRIGGER IF EXISTS " + p + Q("__nu_" + table));
            var sets = new List<string>();
            foreach (var kv in cols)
            {
                if (kv.Value == null) continue;
                string c = Q(kv.Key), decl = kv.Value.ToLowerInvariant();
                var ty = Engine.TypeOf(decl, out _);
                if (decl.StartsWith("timestamp") || decl.StartsWith("rowversion"))
                    sets.Add(c + " = (SELECT coalesce(max(" + c + "), 0) + 1 FROM " + Q(table) + ")");
                else if (ty == SqlType.Bit)
                    sets.Add(c + " = CASE WHEN " + c + " IS NULL THEN NULL WHEN typeof(" + c + ") = 'text' THEN (CASE lower(trim(" + c + ")) WHEN 'true' THEN 1 WHEN 'false' THEN 0 ELSE CAST(" + c + " AS REAL) <> 0 END) ELSE (" + c + " <> 0) END");
                else if (ty == SqlType.DateTime || ty == SqlType.Date)
                    sets.Add(c + " = CASE WHEN typeof(" + c + ") = 'text' THEN coalesce(strftime('" + (ty == SqlType.Date ? "%Y-%m-%d" : "%Y-%m-%d %H:%M:%f") + "', replace(trim(" + c + "), '/', '-')), " + c + ") ELSE " + c + " END");
                else if (ty == SqlType.UniqueIdentifier)
                    sets.Add(c + " = upper(" + c + ")");
            }
            if (sets.Count == 0) return;
            string body = " ON " + Q(table) + " BEGIN UPDATE " + Q(table) + " SET " + string.Join(", ", sets) + " WHERE rowid = NEW.rowid; END";
            string temp = prefix == "temp." ? "TEMP " : "";
            string tp = prefix == "temp." ? "" : prefix;
            Exec("CREATE " + temp + "TRIGGER " + tp + Q("__ni_" + table) + " AFTER INSERT" + body);
            Exec("CREATE " + temp + "TRIGGER " + tp + Q("__nu_" + table) + " AFTER UPDATE" + body);
        }

        /// <summary>Rewrites one column's definition in the stored CREATE TABLE text (SQLite cannot alter a column).</summary>
        void PatchColumn(string prefix, string table, string column, Func<string, string> change)
        {
            string p = prefix == "" ? "main." : prefix;
            string sql = (string)Scalar(null, "SELECT sql FROM " + p + "sqlite_master WHERE type = 'table' AND name = " + Translator.Lit(table) + " COLLATE NOCASE");
            int depth = 0, start = -1;
            bool quote = false, dq = false;
            var spans = new List<(int, int)>();
            for (int i = 0; i < sql.Length; i++)
            {
                char ch = sql[i];
                if (ch == '\'' && !dq) quote = !quote;
                else if (ch == '"' && !quote) dq = !dq;
                if (quote || dq) continue;
                if (ch == '(') { if (depth++ == 0) start = i + 1; }
                else if (ch == ')') { if (--depth == 0) spans.Add((start, i)); }
                else if (ch == ',' && depth == 1) { spans.Add((start, i)); start = i + 1; }
            }
            foreach (var (s0, e0) in spans)
            {
                string def = sql.Substring(s0, e0 - s0).Trim();
                if (def.StartsWith(Q(column) + " ", StringComparison.OrdinalIgnoreCase) || def.StartsWith(column + " ", StringComparison.OrdinalIgnoreCase) || def.Equals(Q(column), StringComparison.OrdinalIgnoreCase))
                {
                    sql = sql.Substring(0, s0) + " " + change(def) + sql.Substring(e0);
                    int version = System.Convert.ToInt32(Scalar(null, "PRAGMA " + p + "schema_version"));
                    Exec("PRAGMA " + p + "writable_schema = ON");
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "UPDATE " + p + "sqlite_master SET sql = @s WHERE type = 'table' AND name = @n COLLATE NOCASE";
                        cmd.Parameters.AddWithValue("@s", sql);
                        cmd.Parameters.AddWithValue("@n", table);
                        cmd.ExecuteNonQuery();
                    }
                    Exec("PRAGMA " + p + "schema_version = " + (version + 1));
                    Exec("PRAGMA " + p + "writable_schema = OFF");
                    columns.Clear();
                    return;
                }
            }
            throw new SqlError(4924, "ALTER TABLE ALTER COLUMN failed because column '" + column + "' does not exist in table '" + table + "'.");
        }
    }
}
