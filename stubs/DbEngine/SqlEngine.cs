// Part of the DBF database engine stand-in (see DbfTable.cs): SQL SELECT over open tables through
// Mono.Data.Sqlite. Each table is known under its full path as SqlClass quotes it (upper-cased).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace DbEngine
{
    /// <summary>Result rows of a SELECT with their column names and types (C, N, D, L).</summary>
    public class SqlResult
    {
        public List<string> Names = new List<string>();
        public List<char> Types = new List<char>();
        public List<object[]> Rows = new List<object[]>();
        public int Position;
    }

    [SqliteFunction(Name = "LEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class LeftFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            string s = Convert.ToString(args[0]) ?? "";
            int n = Convert.ToInt32(args[1]);
            return s.Length > n ? s.Substring(0, n) : s;
        }
    }

    public static class SqlEngine
    {
        static SqlEngine()
        {
            SqliteFunction.RegisterFunction(typeof(LeftFunction));
        }

        /// <summary>Runs a SELECT over the tables whose full path it names; deleted records are left out.</summary>
        public static SqlResult Run(string sql, IEnumerable<DbfTable> tables)
        {
            using (var conn = new SqliteConnection("Data Source=:memory:"))
            {
                conn.Open();
                string upper = sql.ToUpperInvariant();
                foreach (DbfTable t in tables.Where(t => upper.Contains("\"" + t.Path.ToUpperInvariant() + "\"")))
                {
                    Load(conn, t, t.Path.ToUpperInvariant());
                }
                using (var cmd = new SqliteCommand(sql, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    var result = new SqlResult();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        result.Names.Add(reader.GetName(i).ToUpperInvariant());
                        string decl = (reader.GetDataTypeName(i) ?? "").ToUpperInvariant();
                        result.Types.Add(decl == "DBFDATE" ? 'D' : decl == "BOOLEAN" ? 'L' : decl.StartsWith("TEXT") ? 'C' : decl == "REAL" ? 'N' : '?');
                    }
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            object v = reader.GetValue(i);
                            if (result.Types[i] == '?' && !(v is DBNull)) result.Types[i] = v is string ? 'C' : 'N';
                            row[i] = v;
                        }
                        result.Rows.Add(row);
                    }
                    for (int i = 0; i < result.Types.Count; i++)
                    {
                        char type = result.Types[i] == '?' ? 'C' : result.Types[i];
                        result.Types[i] = type;
                        foreach (object[] row in result.Rows) row[i] = Convert(row[i], type);
                    }
                    return result;
                }
            }
        }

        private static object Convert(object v, char type)
        {
            switch (type)
            {
                case 'N': return v is DBNull ? 0.0 : System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case 'D': return v is DBNull || v.ToString() == "" ? DateTime.MinValue : DateTime.ParseExact(v.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                case 'L': return !(v is DBNull) && System.Convert.ToInt64(v) != 0;
                default: return v is DBNull ? "" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        private static void Load(SqliteConnection conn, DbfTable t, string name)
        {
            string quoted = "\"" + name + "\"";
            var cols = t.Fields.Select(f => "\"" + f.Name + "\" " + (f.Type == 'N' || f.Type == 'F' ? "REAL" : f.Type == 'D' ? "DBFDATE" : f.Type == 'L' ? "BOOLEAN" : "TEXT COLLATE RTRIM"));
            using (var cmd = new SqliteCommand("CREATE TABLE " + quoted + " (" + string.Join(", ", cols) + ")", conn)) cmd.ExecuteNonQuery();
            using (var tx = conn.BeginTransaction())
            using (var cmd = new SqliteCommand("INSERT INTO " + quoted + " VALUES (" + string.Join(", ", t.Fields.Select((f, i) => "@p" + i)) + ")", conn, tx))
            {
                for (int i = 0; i < t.Fields.Count; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i));
                for (int r = 1; r <= t.RecordCount; r++)
                {
                    if (t.IsDeleted(r)) continue;
                    for (int i = 0; i < t.Fields.Count; i++)
                    {
                        object v = t.GetValue(r, i);
                        cmd.Parameters[i].Value = v is string s ? s.TrimEnd() : v is DateTime d ? (d == DateTime.MinValue ? "" : d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) : v is bool b ? (b ? 1 : 0) : v;
                    }
                    cmd.ExecuteNonQuery();
                }
                tx.Commit();
            }
        }
    }
}
