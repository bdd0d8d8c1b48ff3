// Stand-in for the CodeEngine.Framework.QueryBuilder library: builds complete T-SQL text with the values inlined as literals.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace CodeEngine.Framework.QueryBuilder
{
    /// <summary>SQL text that is put into a query as it is.</summary>
    public class SqlLiteral
    {
        public string Value;

        public SqlLiteral(string value)
        {
            Value = value;
        }

        internal static string Format(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "NULL";
                case SqlLiteral literal:
                    return literal.Value;
                case string text:
                    return (text.Any(c => c > 127) ? "N'" : "'") + text.Replace("'", "''") + "'";
                case string[] list:
                    return Format(string.Join(",", list));
                case bool flag:
                    return flag ? "1" : "0";
                case DateTime date:
                    return "'" + date.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
                case Enum number:
                    return Convert.ToInt64(number).ToString(CultureInfo.InvariantCulture);
                case IFormattable number when !(value is Guid):
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Format(value.ToString());
            }
        }
    }

    /// <summary>One condition: field, operator and value.</summary>
    public class WhereClause
    {
        readonly string field;
        readonly Comparison op;
        readonly object value;

        public WhereClause(string field, Comparison op, object value)
        {
            this.field = field;
            this.op = op;
            this.value = value;
        }

        internal string Build()
        {
            bool isNull = value == null || value is DBNull;
            switch (op)
            {
                case Comparison.Equals:
                case Comparison.EQUALS:
                case Comparison.EqualTo:
                case Comparison.Is:
                    return isNull ? field + " IS NULL" : field + " = " + SqlLiteral.Format(value);
                case Comparison.NotEquals:
                case Comparison.NotEqualTo:
                case Comparison.DoesNotEqual:
                    return isNull ? "NOT " + field + " IS NULL" : field + " <> " + SqlLiteral.Format(value);
                case Comparison.LessThan:
                    return field + " < " + SqlLiteral.Format(value);
                case Comparison.LessOrEquals:
                case Comparison.LowerOrEqualTo:
                case Comparison.LessThanOrEqualTo:
                    return field + " <= " + SqlLiteral.Format(value);
                case Comparison.GreaterOrEquals:
                case Comparison.GreaterOrEqualTo:
                case Comparison.GreaterThanOrEqualTo:
                    return field + " >= " + SqlLiteral.Format(value);
                case Comparison.Like:
                    return field + " LIKE " + SqlLiteral.Format(value);
                case Comparison.DoesNotContain:
                    return "NOT " + field + " LIKE " + SqlLiteral.Format("%" + value + "%");
                default:
                    string list = value is string[] items ? string.Join(", ", items.Select(SqlLiteral.Format)) : SqlLiteral.Format(value);
                    return field + " IN (" + list + ")";
            }
        }
    }

    /// <summary>The WHERE part: one list of clauses per level; clauses on a level are ANDed, levels are ORed.</summary>
    public class WhereStatement : List<List<WhereClause>>
    {
        internal void Add(WhereClause clause, int level)
        {
            while (Count < level)
                Add(new List<WhereClause>());
            this[level - 1].Add(clause);
        }

        internal string Build()
        {
            List<string> levels = this.Where(l => l.Count > 0)
                .Select(l => string.Join(" AND ", l.Select(c => "(" + c.Build() + ")"))).ToList();
            if (levels.Count == 0)
                return "";
            return " WHERE " + (levels.Count == 1 ? levels[0] : "(" + string.Join(") OR (", levels) + ")");
        }
    }

    public class SelectQueryBuilder
    {
        readonly List<string> columns = new List<string>();
        readonly List<string> joins = new List<string>();
        readonly List<string> orderBy = new List<string>();
        string table;

        public WhereStatement Where { get; } = new WhereStatement();
        public bool Distinct { get; set; }
        public int TopRecords { get; set; } = -1;

        public void SelectFromTable(string table) => this.table = table;
        public void SelectAllColumns() => columns.Clear();
        public void SelectCount() => SelectColumns("count(1)");
        public void SelectColumn(string column) => SelectColumns(column);

        public void SelectColumns(params string[] columns)
        {
            this.columns.Clear();
            this.columns.AddRange(columns);
        }

        /// <summary>
        /// In this stub the join argument is ignored and an INNER JOIN is always written. The
        /// library instead writes the kind of join that the JoinType names.
        /// </summary>
        public void AddJoin(JoinType join, string toTable, string toColumn, Comparison op, string fromTable, string fromColumn)
        {
            joins.Add(" INNER JOIN " + toTable + " ON " + new WhereClause(fromTable + "." + fromColumn, op, new SqlLiteral(toTable + "." + toColumn)).Build());
        }

        public void AddOrderBy(string field, Sorting order) => orderBy.Add(field + (order == Sorting.Descending ? " DESC" : " ASC"));

        public void AddWhere(string field, Comparison op, object value, int level = 1) => Where.Add(new WhereClause(field, op, value), level);
        public void AddWhere(Enum field, Comparison op, object value, int level = 1) => AddWhere(field.ToString(), op, value, level);
        public void AddWhere(WhereClause clause) => Where.Add(clause, 1);

        public string BuildQuery()
        {
            return "SELECT " + (Distinct ? "DISTINCT " : "") + (TopRecords >= 0 ? "TOP " + TopRecords + " " : "")
                + (columns.Count > 0 ? string.Join(", ", columns) : "*") + " FROM " + table + string.Concat(joins) + Where.Build()
                + (orderBy.Count > 0 ? " ORDER BY " + string.Join(", ", orderBy) : "");
        }
    }

    public class InsertQueryBuilder
    {
        readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();

        public string Table { get; set; }

        public void SetField(string field, object value) => fields.Add(new KeyValuePair<string, object>(field, value));

        public string BuildQuery()
        {
            return "INSERT INTO " + Table + " (" + string.Join(", ", fields.Select(f => f.Key))
                + ") VALUES (" + string.Join(", ", fields.Select(f => SqlLiteral.Format(f.Value))) + ")";
        }
    }

    public class UpdateQueryBuilder
    {
        readonly List<string> fields = new List<string>();
        readonly WhereStatement where = new WhereStatement();

        public string Table { get; set; }

        public void SetField(string field, object value) => fields.Add(field + " = " + SqlLiteral.Format(value));

        public void AddWhere(string field, Comparison op, object value, int level = 1) => where.Add(new WhereClause(field, op, value), level);
        public void AddWhere(Enum field, Comparison op, object value, int level = 1) => AddWhere(field.ToString(), op, value, level);
        public void AddWhere(WhereClause clause) => where.Add(clause, 1);

        public string BuildQuery() => "UPDATE " + Table + " SET " + string.Join(", ", fields) + where.Build();
    }

    public class DeleteQueryBuilder
    {
        readonly WhereStatement where = new WhereStatement();

        public string Table { get; set; }

        public void AddWhere(string field, Comparison op, object value, int level = 1) => where.Add(new WhereClause(field, op, value), level);
        public void AddWhere(Enum field, Comparison op, object value, int level = 1) => AddWhere(field.ToString(), op, value, level);
        public void AddWhere(WhereClause clause) => where.Add(clause, 1);

        public string BuildQuery() => "DELETE FROM " + Table + where.Build();
    }
}

namespace CodeEngine.Framework.QueryBuilder.Interfaces
{
    // Callers only import this namespace.
    internal static class Namespace { }
}

namespace CodeEngine.Framework.Extensions
{
    // Callers only import this namespace.
    internal static class Namespace { }
}
