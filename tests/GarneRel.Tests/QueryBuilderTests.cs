using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using Xunit;

namespace GarneRel.Tests
{
    public class QueryBuilderTests
    {
        [Fact]
        public void Select_OrsLevels_AndsClausesOnALevel_WithTopJoinAndOrderBy()
        {
            SelectQueryBuilder q = new SelectQueryBuilder();
            q.SelectFromTable("[Computer]");
            q.Distinct = true;
            q.TopRecords = 10;
            q.SelectColumns("Id", "Name");
            q.AddJoin(JoinType.InnerJoin, "ComputerToDepartment", "ComputerId", Comparison.Equals, "Computer", "Id");
            q.AddWhere("Type", Comparison.EqualTo, "Software");
            q.AddWhere("Id", Comparison.GreaterOrEqualTo, 5);
            q.AddWhere("Type", Comparison.EqualTo, "Packages", 2);
            q.AddOrderBy("EventTime", Sorting.Descending);
            q.AddOrderBy("Id", Sorting.Ascending);

            Assert.Equal(2, q.Where.Count);
            Assert.Equal("SELECT DISTINCT TOP 10 Id, Name FROM [Computer] INNER JOIN ComputerToDepartment ON Computer.Id = ComputerToDepartment.ComputerId"
                + " WHERE ((Type = 'Software') AND (Id >= 5)) OR ((Type = 'Packages')) ORDER BY EventTime DESC, Id ASC", q.BuildQuery());

            SelectQueryBuilder count = new SelectQueryBuilder();
            count.SelectFromTable("[Eventlog]");
            count.SelectCount();
            Assert.Equal(0, count.Where.Count);
            Assert.Equal("SELECT count(1) FROM [Eventlog]", count.BuildQuery());
        }

        [Fact]
        public void Insert_ListsFieldsAndValues()
        {
            InsertQueryBuilder q = new InsertQueryBuilder();
            q.Table = "[Order]";
            q.SetField("Name", "a");
            q.SetField("Qty", 3);

            Assert.Equal("INSERT INTO [Order] (Name, Qty) VALUES ('a', 3)", q.BuildQuery());
        }

        [Fact]
        public void Update_SetsFieldsWhereClause()
        {
            UpdateQueryBuilder q = new UpdateQueryBuilder();
            q.Table = "[Order]";
            q.SetField("Name", "a");
            q.SetField("Qty", 3);
            q.AddWhere(new WhereClause("ID", Comparison.Equals, 7));

            Assert.Equal("UPDATE [Order] SET Name = 'a', Qty = 3 WHERE (ID = 7)", q.BuildQuery());
        }

        [Fact]
        public void Delete_WithWhereClause()
        {
            DeleteQueryBuilder q = new DeleteQueryBuilder();
            q.Table = "[Order]";
            q.AddWhere("ID", Comparison.NotEquals, 7);

            Assert.Equal("DELETE FROM [Order] WHERE (ID <> 7)", q.BuildQuery());
        }

        [Fact]
        public void Values_AreQuotedAsTSqlLiterals()
        {
            InsertQueryBuilder insert = new InsertQueryBuilder();
            insert.Table = "[T]";
            insert.SetField("S", "O'Neil");
            insert.SetField("G", new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"));
            insert.SetField("D", new DateTime(2024, 1, 2, 13, 4, 5, 6));
            insert.SetField("N", null);
            insert.SetField("B", true);
            insert.SetField("L", new[] { "a", "b" });

            Assert.Equal("INSERT INTO [T] (S, G, D, N, B, L) VALUES ('O''Neil', '0f8fad5b-d9cb-469f-a165-70867728950e', '2024-01-02T13:04:05.006', NULL, 1, 'a,b')",
                insert.BuildQuery());

            SelectQueryBuilder select = new SelectQueryBuilder();
            select.SelectFromTable("[T]");
            select.AddWhere("A", Comparison.Equals, null);
            select.AddWhere("B", Comparison.DoesNotEqual, DBNull.Value);
            select.AddWhere("C", Comparison.In, new[] { "1", "2" });
            select.AddWhere("D", Comparison.IN, new SqlLiteral("SELECT Id FROM [X]"));

            Assert.Equal("SELECT * FROM [T] WHERE (A IS NULL) AND (NOT B IS NULL) AND (C IN ('1', '2')) AND (D IN (SELECT Id FROM [X]))",
                select.BuildQuery());
        }
    }
}
