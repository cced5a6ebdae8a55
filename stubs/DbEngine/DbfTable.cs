// Stand-in for the DBF database engine that SolnoMex.Tools.DbClass wraps (the real engine cannot be
// had here): dBase III tables, index tags kept in a plain text file, xBase expressions and SQL
// SELECT through Mono.Data.Sqlite. Its API is designed from DbClass's needs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DbEngine
{
    public class DbfField
    {
        public string Name;
        public char Type;
        public int Length;
        public int Decimals;
        internal int Offset;
    }

    /// <summary>A dBase III table held in memory and written back on Save.</summary>
    public class DbfTable
    {
        public static readonly Encoding Ansi = GetAnsi();
        public string Path { get; private set; }
        public List<DbfField> Fields = new List<DbfField>();
        private readonly List<byte[]> m_Records = new List<byte[]>();
        private int m_RecordLength = 1;
        private bool m_Dirty;

        private static Encoding GetAnsi()
        {
            try { return Encoding.GetEncoding(1252); } catch (Exception) { return Encoding.GetEncoding(28591); }
        }

        public int RecordCount { get { return m_Records.Count; } }

        public static DbfTable Open(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            DbfTable t = new DbfTable { Path = System.IO.Path.GetFullPath(path) };
            int count = BitConverter.ToInt32(data, 4);
            int header = BitConverter.ToUInt16(data, 8);
            int reclen = BitConverter.ToUInt16(data, 10);
            for (int p = 32; p + 32 <= header && data[p] != 0x0D; p += 32)
            {
                t.AddField(Ansi.GetString(data, p, 11).TrimEnd('\0', ' '), (char)data[p + 11], data[p + 16], data[p + 17]);
            }
            t.m_RecordLength = reclen;
            for (int i = 0; i < count && header + (i + 1) * reclen <= data.Length; i++)
            {
                byte[] rec = new byte[reclen];
                Array.Copy(data, header + i * reclen, rec, 0, reclen);
                t.m_Records.Add(rec);
            }
            return t;
        }

        public static DbfTable Create(string path, IEnumerable<DbfField> fields)
        {
            DbfTable t = new DbfTable { Path = System.IO.Path.GetFullPath(path) };
            foreach (DbfField f in fields)
            {
                t.AddField(f.Name.ToUpperInvariant(), char.ToUpperInvariant(f.Type), f.Length, f.Decimals);
            }
            t.m_Dirty = true;
            t.Save();
            return t;
        }

        private void AddField(string name, char type, int length, int decimals)
        {
            if (type == 'D') length = 8;
            if (type == 'L') length = 1;
            Fields.Add(new DbfField { Name = name, Type = type, Length = length, Decimals = decimals, Offset = m_RecordLength });
            m_RecordLength += length;
        }

        public int FieldIndex(string name)
        {
            for (int i = 0; i < Fields.Count; i++)
            {
                if (string.Equals(Fields[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        public bool IsDeleted(int recno)
        {
            return recno >= 1 && recno <= m_Records.Count && m_Records[recno - 1][0] == (byte)'*';
        }

        public void SetDeleted(int recno, bool deleted)
        {
            m_Records[recno - 1][0] = (byte)(deleted ? '*' : ' ');
            m_Dirty = true;
        }

        /// <summary>The typed value of a field: string padded to its width, double, DateTime, bool.
        /// Record 0 (or any record out of range) gives the blank value.</summary>
        public object GetValue(int recno, int field)
        {
            DbfField f = Fields[field];
            string raw = recno >= 1 && recno <= m_Records.Count
                ? Ansi.GetString(m_Records[recno - 1], f.Offset, f.Length)
                : new string(' ', f.Length);
            switch (f.Type)
            {
                case 'N':
                case 'F':
                    double d;
                    return double.TryParse(raw.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
                case 'D':
                    DateTime dt;
                    return DateTime.TryParseExact(raw, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : DateTime.MinValue;
                case 'L':
                    return raw == "T" || raw == "t" || raw == "Y" || raw == "y";
                // Memo fields always read as an empty string in this stub, and SetValue returns
                // without writing to them. In dBase III a memo field holds only a block number,
                // and its text lives in a separate .DBT file, which this stub never opens.
                case 'M':
                    return "";
                default:
                    return raw;
            }
        }

        public void SetValue(int recno, int field, object value)
        {
            DbfField f = Fields[field];
            string text;
            switch (f.Type)
            {
                case 'N':
                case 'F':
                    double d = value is string s ? (double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double p) ? p : 0.0)
                        : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    text = d.ToString("F" + f.Decimals, CultureInfo.InvariantCulture).PadLeft(f.Length);
                    break;
                case 'D':
                    text = value is DateTime dt ? (dt == DateTime.MinValue ? "" : dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) : Convert.ToString(value);
                    break;
                case 'L':
                    text = value is bool b ? (b ? "T" : "F") : Convert.ToString(value);
                    break;
                case 'M':
                    return;
                default:
                    text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                    break;
            }
            text = text.Length > f.Length ? text.Substring(0, f.Length) : text.PadRight(f.Length);
            Ansi.GetBytes(text, 0, f.Length, m_Records[recno - 1], f.Offset);
            m_Dirty = true;
        }

        /// <summary>Appends a blank record and returns its number.</summary>
        public int Append()
        {
            byte[] rec = new byte[m_RecordLength];
            for (int i = 0; i < rec.Length; i++) rec[i] = (byte)' ';
            m_Records.Add(rec);
            m_Dirty = true;
            return m_Records.Count;
        }

        public void Save()
        {
            if (!m_Dirty) return;
            int header = 32 + 32 * Fields.Count + 1;
            using (var ms = new MemoryStream())
            {
                var w = new BinaryWriter(ms);
                DateTime now = DateTime.Now;
                w.Write((byte)0x03);
                w.Write((byte)(now.Year - 1900)); w.Write((byte)now.Month); w.Write((byte)now.Day);
                w.Write(m_Records.Count);
                w.Write((ushort)header);
                w.Write((ushort)m_RecordLength);
                w.Write(new byte[20]);
                foreach (DbfField f in Fields)
                {
                    byte[] name = new byte[11];
                    Ansi.GetBytes(f.Name, 0, Math.Min(10, f.Name.Length), name, 0);
                    w.Write(name);
                    w.Write((byte)f.Type);
                    w.Write(new byte[4]);
                    w.Write((byte)f.Length);
                    w.Write((byte)f.Decimals);
                    w.Write(new byte[14]);
                }
                w.Write((byte)0x0D);
                foreach (byte[] rec in m_Records) w.Write(rec);
                w.Write((byte)0x1A);
                File.WriteAllBytes(Path, ms.ToArray());
            }
            m_Dirty = false;
        }
    }

    /// <summary>An index tag: name, key expression, unique and descending flags.</summary>
    public class IndexTag
    {
        public string Name;
        public string Expression;
        public bool Unique;
        public bool Descending;

        /// <summary>Tags of an index file: one line a tag, "NAME&lt;TAB&gt;EXPRESSION&lt;TAB&gt;FLAGS".</summary>
        public static List<IndexTag> Load(string path)
        {
            var tags = new List<IndexTag>();
            if (!File.Exists(path)) return tags;
            foreach (string line in File.ReadAllLines(path, DbfTable.Ansi))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 2 || parts[0].Trim() == "") continue;
                string flags = parts.Length > 2 ? parts[2].ToUpperInvariant() : "";
                tags.Add(new IndexTag { Name = parts[0].Trim().ToUpperInvariant(), Expression = parts[1], Unique = flags.Contains("U"), Descending = flags.Contains("D") });
            }
            return tags;
        }

        /// <summary>Adds a tag to an index file; a tag that exists changes nothing.</summary>
        public static void Add(string path, IndexTag tag)
        {
            if (Load(path).Exists(t => t.Name == tag.Name.ToUpperInvariant())) return;
            File.AppendAllText(path, tag.Name.ToUpperInvariant() + "\t" + tag.Expression + "\t" + (tag.Unique ? "U" : "") + (tag.Descending ? "D" : "") + "\n", DbfTable.Ansi);
        }

        /// <summary>Record numbers in key order (ties in record order) with their keys.</summary>
        public List<KeyValuePair<string, int>> BuildOrder(DbfTable table, Func<int, object> evaluate)
        {
            var keys = new List<KeyValuePair<string, int>>();
            var seen = new HashSet<string>();
            for (int r = 1; r <= table.RecordCount; r++)
            {
                string key = Expr.ToKey(evaluate(r));
                if (Unique && !seen.Add(key)) continue;
                keys.Add(new KeyValuePair<string, int>(key, r));
            }
            int sign = Descending ? -1 : 1;
            var sorted = new List<KeyValuePair<string, int>>(keys);
            sorted.Sort((a, b) =>
            {
                int c = string.CompareOrdinal(a.Key, b.Key) * sign;
                return c != 0 ? c : a.Value.CompareTo(b.Value);
            });
            return sorted;
        }
    }
}
