/*
 * Runs ad hoc dashboard queries and returns each row as a dictionary from column name to value.
 * Both query methods first pass the text through ValidateDatasourceQuery, and if it is rejected
 * they return an empty list without querying. They differ only in the call they make: one resolves
 * a connection by key through QueryAsync, the other passes a full connection string to
 * QueryAsyncCustomDataSource.
 */
using GarneRel.DAL.Interfaces;
using GarneRel.Services.Interfaces;
using GarneRel.Services.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Prirolio.ServiceManager.Services.Implementations
{
    public class SearchService : ISearchService
    {
        private readonly IDatabase _database;

        public SearchService(IDatabase database)
        {
            _database = database;
        }

        public async Task<List<Dictionary<string, object>>> GetDashboardQueryDataAsync(string query, string connectionStringKey = "")
        {
            var results = new List<Dictionary<string, object>>();
            try
            {
                if (ValidateDatasourceQuery(query))
                {
                    await _database.QueryAsync(connectionStringKey, query, (reader) =>
                    {
                        // Column names are collected again on every row callback, and each value
                        // is read by name. A result with two columns of the same name makes
                        // Dictionary.Add throw, which ends the query with that exception.
                        var names = new List<string>();
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            names.Add(reader.GetName(i));
                        }

                        var columndatavalues = new Dictionary<string, object>();
                        foreach (var column in names)
                        {
                            columndatavalues.Add(column, reader[column]);
                        }
                        results.Add(columndatavalues);
                    }
                    );
                }

            }
            catch (Exception)
            {
                throw;
            }
            return results;
        }

        public async Task<List<Dictionary<string, object>>> GetDashboardQueryDataAsyncFromDataSource(string query, string connectionString)
        {
            var results = new List<Dictionary<string, object>>();
            try
            {
                if (ValidateDatasourceQuery(query))
                {
                    await _database.QueryAsyncCustomDataSource(connectionString, query, (reader) =>
                    {
                        var names = new List<string>();
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            names.Add(reader.GetName(i));
                        }

                        var columndatavalues = new Dictionary<string, object>();
                        foreach (var column in names)
                        {
                            columndatavalues.Add(column, reader[column]);
                        }
                        results.Add(columndatavalues);
                    }
                    );
                }
            }
            catch (Exception)
            {
                throw;
            }
            return results;
        }

        private bool ValidateDatasourceQuery(string datasourceQuery)
        {
            // Starts as false, so any exception during the check, such as a null query failing at
            // Trim, rejects the query.
            var result = false; // we'll assume nothing will be pulled
            try
            {
                var allow = true;
                var normalizedQuery = datasourceQuery.Trim().ToLowerInvariant();
                var denyItems = new string[]
                {
                    "delete", "exec", "execute", "insert", "update", "merge", "alter", "create", "drop", "truncate",
                    "into", "grant", "revoke", "deny", "dbcc", "backup", "restore", "shutdown", "kill", "bulk",
                    "openrowset", "openquery", "opendatasource", "sp_executesql"
                };
                // \W+ splits on every run of non-word characters, so underscores stay inside
                // tokens. 'updated_at' therefore does not match 'update', but 'select * from t;
                // drop table t' yields the token 'drop' and is rejected.
                var tokens = Regex.Split(normalizedQuery, @"\W+");
                // Matching works on whole tokens only. An empty or blank query gives a single
                // empty token, matches nothing and is allowed.
                var hasSQLCommands = tokens.Intersect(denyItems).ToArray().Length != 0;
                if (hasSQLCommands)
                {
                    allow = false;
                }
                result = allow;
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
