// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): the server process. It runs setup scripts
// (batches split on GO lines) and then serves TDS on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SqlServer
{
    /// <summary>
    /// Parses its arguments and runs each --script file's GO-separated batches in order, creating a
    /// missing database through master first. It then either exits with 1 if any batch raised
    /// SqlError (0 otherwise), or serves TDS on the chosen port. A failing batch is counted and
    /// reported, and the script goes on.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433;
            string data = Path.Combine(".data", "sql");
            bool exit = false;
            var scripts = new List<(string Database, string File)>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--data": data = args[++i]; break;
                    case "--script": scripts.Add((args[i + 1], args[i + 2])); i += 2; break;
                    case "--exit": exit = true; break;
                    default:
                        Console.Error.WriteLine("usage: SqlServer [--port N] [--data DIR] [--script DB FILE]... [--exit]");
                        return 2;
                }
            }
            var engine = new Engine(data);
            int errors = 0;
            foreach (var (database, file) in scripts)
                errors += RunScript(engine, database, file);
            if (exit)
                return errors == 0 ? 0 : 1;
            var server = new TdsServer(engine, port);
            server.Start();
            Console.WriteLine("SqlServer listening on 127.0.0.1:" + port);
            server.Run();
            return 0;
        }

        /// <summary>Runs a script's batches in a database, creating the database first when it does not exist; returns the error count.</summary>
        static int RunScript(IEngine engine, string database, string file)
        {
            ISession session;
            try
            {
                session = engine.Open(database, "sa");
            }
            catch (SqlError e) when (e.Number == 4060)
            {
                using (var master = engine.Open("master", "sa"))
                    foreach (var result in master.ExecuteBatch("CREATE DATABASE [" + database.Replace("]", "]]") + "]")) { }
                session = engine.Open(database, "sa");
            }
            int errors = 0;
            using (session)
                foreach (string batch in Regex.Split(File.ReadAllText(file), @"^[ \t]*GO[ \t]*\r?(?:\n|\z)", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0)
                        continue;
                    try
                    {
                        foreach (var result in session.ExecuteBatch(batch)) { }
                    }
                    catch (SqlError e)
                    {
                        errors++;
                        Console.Error.WriteLine($"{file}: Msg {e.Number}, Level {e.Class}, State {e.State}, Line {e.LineNumber}: {e.Message}");
                    }
                }
            return errors;
        }
    }
}
