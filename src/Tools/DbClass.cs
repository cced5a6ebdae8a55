/*
 * Keeps a list of open DBF tables as work areas, each found by its upper-case alias, and one
 * current area that navigation, field reads and writes act on. Each area has an optional index
 * order, a top/bottom scope, a parsed filter and a record pointer. The sorted key list is built on
 * demand, cached, and dropped after writes. Settle moves to the first visible record and is the
 * common step of opening, query activation and movement. Named queries store an alias, tag, scope
 * and filter and apply them to their area when activated. Work areas, connections, SQL statements
 * and result cursors share one handle map and are told apart by type on lookup. Most failures are
 * recorded through Fail rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DbEngine;

namespace SolnoMex.Tools
{
    /// <summary>
    ///     WRAPPER OF THE DBF DATABASE ENGINE: WORK AREAS (ONE A TABLE ALIAS), NAMED QUERIES,
    ///     SQL HANDLES AND THE FIELD DESCRIPTIONS
    /// </summary>
    public class DbClass
    {
        #region nested types

        /// <summary>
        /// Collects the field definitions, folder, file name and alias that CreateNewTable uses to
        /// create a table.
        /// </summary>
        public class FileStructure
        {
            internal readonly List<DbfField> Fields = new List<DbfField>();
            public string Path { get; set; }
            public string Name { get; set; }
            public string Alias { get; set; }

            public void sx_CreateField(string name, string type, int length, int decimals)
            {
                // Only the first character of type is kept, so "N" and "Numeric" give the same
                // field type; an empty type string throws.
                Fields.Add(new DbfField { Name = name, Type = type[0], Length = length, Decimals = decimals });
            }
        }

        /// <summary>
        /// Describes one tag for CreateNewIndexes; the direction is accepted but not stored.
        /// </summary>
        public class IndexStructure
        {
            public enum IndexType { idxNone, idxUnique }
            public enum IndexDirection { idxAscend }

            internal string Alias, TagName, IndexFile, Expression;
            internal bool Unique;

            public IndexStructure(string alias, string tagName, string indexFile, string expression, IndexType type, IndexDirection direction)
            {
                Alias = alias; TagName = tagName; IndexFile = indexFile; Expression = expression;
                Unique = type == IndexType.idxUnique;
            }
        }

        /// <summary>
        /// Alias, tag, scope and filter text saved by AddQuery and applied to the area by
        /// ActivateQuery.
        /// </summary>
        private class Query
        {
            public string Alias, Tag, Filter, Top, Bottom;
        }

        /// <summary>
        /// Holds the SQL text set by PrepareSQL until ExecuteSqlStatement runs it.
        /// </summary>
        private class Statement
        {
            public string Sql;
        }

        /// <summary>One open table with its order, scope, filter and record pointer.</summary>
        private class WorkArea : IRecordSource
        {
            public DbClass Owner;
            public string Alias;
            public DbfTable Table;
            public List<IndexTag> Tags = new List<IndexTag>();
            public IndexTag Order;
            public List<KeyValuePair<string, int>> Keys;
            public string Top = "", Bottom = "";
            public Expr Filter;
            /// <summary>
            /// Current record number; 0 means no current record, which SelectionEof reports as end
            /// of selection.
            /// </summary>
            public int Recno;
            /// <summary>
            /// Index into the active order, or into physical records when there is no order; -1
            /// means not yet known, and CurrentPos finds it again from Recno.
            /// </summary>
            public int Pos = -1;
            public nint Handle;
            /// <summary>
            /// Record an expression is being evaluated against; while nonzero, Field and Deleted
            /// read it instead of Recno.
            /// </summary>
            private int m_Eval;

            public object Field(string name)
            {
                // An "ALIAS->FIELD" name is read from that other open area at its own record. When
                // the alias is this area or is not open, the prefix is dropped and the field is
                // read here.
                int arrow = name.IndexOf("->", StringComparison.Ordinal);
                if (arrow >= 0)
                {
                    WorkArea other = Owner.Find(name.Substring(0, arrow));
                    if (other != this && other != null) return other.Field(name.Substring(arrow + 2));
                    name = name.Substring(arrow + 2);
                }
                int i = Table.FieldIndex(name.Trim());
                if (i < 0) throw new ArgumentException("Unknown field " + name + " in " + Alias);
                return Table.GetValue(m_Eval > 0 ? m_Eval : Recno, i);
            }

            public bool Deleted() { return Table.IsDeleted(m_Eval > 0 ? m_Eval : Recno); }

            public object Evaluate(Expr e, int recno)
            {
                // The previous record is restored in finally, so an exception or a nested
                // evaluation leaves the outer record in place.
                int saved = m_Eval;
                m_Eval = recno;
                try { return e.Evaluate(this); }
                finally { m_Eval = saved; }
            }

            /// <summary>
            /// Returns null when there is no order; positions then map to physical records.
            /// Otherwise the keys are built once and reused until Changed or a new order clears
            /// them.
            /// </summary>
            public List<KeyValuePair<string, int>> OrderKeys()
            {
                if (Order == null) return null;
                if (Keys == null)
                {
                    Expr e = Expr.Parse(Order.Expression);
                    Keys = Order.BuildOrder(Table, r => Evaluate(e, r));
                }
                return Keys;
            }

            /// <summary>
            /// Empty bounds mean no limit. Top is compared with the whole key. Bottom is compared
            /// only with the key's first Bottom.Length characters, so a prefix bottom includes
            /// every key starting with it. With Top "40" and Bottom "41", "399" is out and "4099"
            /// and "4150" are in.
            /// </summary>
            public bool InScope(string key)
            {
                if (Top != "" && string.CompareOrdinal(key, Top) < 0) return false;
                if (Bottom != "" && string.CompareOrdinal(key.Length > Bottom.Length ? key.Substring(0, Bottom.Length) : key, Bottom) > 0) return false;
                return true;
            }

            public bool Visible(int recno, string key)
            {
                // Deleted records are hidden while ShowDeleted is 0.
                if (Owner.ShowDeleted == 0 && Table.IsDeleted(recno)) return false;
                // Scope applies only when there is a key, so an unordered area ignores Top and
                // Bottom.
                if (key != null && !InScope(key)) return false;
                // The filter must evaluate to the boolean true; any other result, including a
                // non-boolean one, hides the record.
                return Filter == null || Evaluate(Filter, recno) is bool b && b;
            }

            /// <summary>
            /// Without an order, Count is the table's record count, deleted records included.
            /// </summary>
            public int Count { get { return OrderKeys()?.Count ?? Table.RecordCount; } }
            /// <summary>
            /// Without keys, position 0 maps to record 1.
            /// </summary>
            public int RecAt(int pos) { return Keys != null ? Keys[pos].Value : pos + 1; }
            public string KeyAt(int pos) { return Keys != null ? Keys[pos].Key : null; }

            /// <summary>Moves to the first visible record at or after pos.</summary>
            public bool Settle(int pos)
            {
                // The keys must be built before the loop, or RecAt and KeyAt would treat an
                // ordered area as unordered.
                OrderKeys();
                for (; pos < Count; pos++)
                {
                    if (Visible(RecAt(pos), KeyAt(pos))) { Pos = pos; Recno = RecAt(pos); return true; }
                }
                // With no visible record left, Pos rests at Count and Recno at 0.
                Pos = Count; Recno = 0;
                return false;
            }

            /// <summary>
            /// A write may change key values, so the cached order is dropped. The position is
            /// cleared only when there is a record, so an area at end of selection stays there.
            /// </summary>
            public void Changed() { Keys = null; if (Recno > 0) Pos = -1; }

            public int CurrentPos()
            {
                // Searches the order for the current record. If the record is absent from the
                // order, Pos stays -1, and MoveNext then settles from position 0.
                if (Pos < 0 && Recno > 0)
                {
                    OrderKeys();
                    for (int p = 0; p < Count; p++) { if (RecAt(p) == Recno) { Pos = p; break; } }
                }
                return Pos;
            }
        }

        #endregion

        /// <summary>
        /// Kept in opening order; closing the current area makes the last one in this list current.
        /// </summary>
        private readonly List<WorkArea> m_Areas = new List<WorkArea>();
        /// <summary>
        /// Query names match case-insensitively, and adding an existing name replaces that query.
        /// </summary>
        private readonly Dictionary<string, Query> m_Queries = new Dictionary<string, Query>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// One map serves work areas, connection paths, statements and SQL results; Get&lt;T&gt;
        /// separates them by type.
        /// </summary>
        private readonly Dictionary<long, object> m_Handles = new Dictionary<long, object>();
        /// <summary>
        /// Pre-incremented by NewHandle, so the first handle given out is 1001.
        /// </summary>
        private long m_NextHandle = 1000;
        private WorkArea m_Current;
        /// <summary>
        /// 0 means no connection is registered; the handle maps to the path it was created with.
        /// </summary>
        private nint m_LocalConnection;
        private nint m_DossierConnection;
        private string m_Error = "";
        /// <summary>
        /// Static, so every instance shares one table, loaded on the first description lookup.
        /// </summary>
        private static Dictionary<string, string[]> m_Descriptions;

        #region properties

        public int ShowDeleted { get; set; }
        public string LastErrorMessage { get; set; } = "";
        public string MainPath { get; set; }
        public string WbLanguage { get; set; }
        public User USER { get; set; }
        internal Ini CurrentIniFile { get; set; }
        internal SocParam CurrentSocParam { get; set; }
        public SocParamAnalytical CurrentSocParamAnalytical { get; set; }

        /// <summary>
        /// Walks every position of the current area with the same visibility test as navigation, so
        /// each read costs a full pass over the table or order.
        /// </summary>
        public int SelectionRecCount
        {
            get
            {
                if (m_Current == null) return 0;
                m_Current.OrderKeys();
                int n = 0;
                for (int p = 0; p < m_Current.Count; p++)
                {
                    if (m_Current.Visible(m_Current.RecAt(p), m_Current.KeyAt(p))) n++;
                }
                return n;
            }
        }

        public IntPtr GetCurrentSelectedIndexHandle { get { return m_Current == null ? IntPtr.Zero : (IntPtr)m_Current.Handle; } }

        #endregion

        #region helpers

        private nint NewHandle(object o)
        {
            m_Handles[++m_NextHandle] = o;
            return (nint)m_NextHandle;
        }

        /// <summary>
        /// Returns null for an unknown handle or one of another kind, so a cursor handle passed
        /// where a work area is expected yields null.
        /// </summary>
        private T Get<T>(nint handle) where T : class
        {
            object o;
            return m_Handles.TryGetValue((long)handle, out o) ? o as T : null;
        }

        private WorkArea Find(string alias)
        {
            if (string.IsNullOrEmpty(alias)) return null;
            // Aliases are stored trimmed and upper-case, so lookup ignores case and surrounding
            // spaces; a null or empty alias finds nothing.
            return m_Areas.FirstOrDefault(a => a.Alias == alias.Trim().ToUpperInvariant());
        }

        /// <summary>The work area and field of "ALIAS->FIELD" or of a field of the current alias.</summary>
        private WorkArea AreaOf(ref string field)
        {
            int arrow = field.IndexOf("->", StringComparison.Ordinal);
            if (arrow < 0) return m_Current;
            WorkArea wa = Find(field.Substring(0, arrow));
            field = field.Substring(arrow + 2);
            return wa;
        }

        private DbfField FieldOf(string name)
        {
            WorkArea wa = AreaOf(ref name);
            int i = wa == null ? -1 : wa.Table.FieldIndex(name.Trim());
            return i < 0 ? null : wa.Table.Fields[i];
        }

        /// <summary>The file as named, or one whose name differs only by case.</summary>
        private static string Resolve(string path)
        {
            // Backslashes become the platform separator. If no file matches in any letter case,
            // the converted path is returned, so the caller's File.Exists check fails.
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return path;
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase)) ?? path;
        }

        /// <summary>
        /// Returns false so callers can end with return Fail(...).
        /// </summary>
        private bool Fail(string message)
        {
            m_Error = message;
            LastErrorMessage = message;
            return false;
        }

        private bool Open(string alias, string dbf, string cdx)
        {
            string file = Resolve(dbf);
            if (!File.Exists(file)) return Fail("Cannot open table " + dbf);
            try
            {
                // An area already open under the same alias is saved and closed first.
                CloseAlias(alias);
                // Another area on the same full path shares its table object, so two aliases see
                // the same data, each with its own pointer, order and filter.
                DbfTable shared = m_Areas.Select(a => a.Table).FirstOrDefault(t => t.Path == Path.GetFullPath(file));
                WorkArea wa = new WorkArea { Owner = this, Alias = alias.Trim().ToUpperInvariant(), Table = shared ?? DbfTable.Open(file) };
                // Without a given index file, the table's name with the .cdx extension is used.
                wa.Tags = IndexTag.Load(Resolve(cdx ?? Path.ChangeExtension(file, ".cdx")));
                wa.Handle = NewHandle(wa);
                m_Areas.Add(wa);
                // The newly opened area becomes current and starts at its first visible record in
                // physical order.
                m_Current = wa;
                wa.Settle(0);
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        private void Save(WorkArea wa)
        {
            wa.Table.Save();
            wa.Changed();
        }

        #endregion

        #region files

        public bool Initialize(string path, string mode)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path.Replace('\\', Path.DirectorySeparatorChar))) return Fail("Cannot initialize on " + path);
            // A second call keeps the first local connection handle.
            if (m_LocalConnection == 0) m_LocalConnection = NewHandle(path);
            return true;
        }

        public bool OpenUserFile(bool exclusive)
        {
            // The file name is appended directly to UserDbfPath, so that path needs its trailing
            // separator.
            return CurrentIniFile != null && Open("USERS", CurrentIniFile.UserDbfPath + "users.dbf", null);
        }

        public bool OpenFileParam(string path, string code, string mode)
        {
            if (!Open("PARAM", path + "\\" + code + "_PARAM.DBF", null)) return false;
            // The first tag of the index becomes the order, so the area is settled again under
            // that order.
            m_Current.Order = m_Current.Tags.FirstOrDefault();
            m_Current.Settle(0);
            // Registered once; later calls reuse it until Disconnect clears it.
            if (m_DossierConnection == 0) m_DossierConnection = NewHandle(path);
            return true;
        }

        /// <summary>Opens every table of the dossier (CODE_ALIAS.DBF) but its parameters and totals.</summary>
        public void FilesOpenAll(string bookyear, string mode)
        {
            // Aliases come from the dossier name prefix: for dossier "ABC", "ABC_ACF.DBF" opens as
            // ACF. Files that fail to open only record an error, and the last file opened ends up
            // current.
            string prefix = CurrentSocParam.Name.Trim().ToUpperInvariant() + "_";
            foreach (string file in Directory.GetFiles(CurrentSocParam.PathName.Replace('\\', Path.DirectorySeparatorChar)))
            {
                string name = Path.GetFileName(file).ToUpperInvariant();
                if (!name.StartsWith(prefix) || !name.EndsWith(".DBF")) continue;
                string alias = name.Substring(prefix.Length, name.Length - prefix.Length - 4);
                if (alias == "PARAM" || alias.StartsWith("TOTPER")) continue;
                Open(alias, file, null);
                // The second area finds the CSF table through Open's path check and shares it.
                if (alias == "CSF") Open("CSC", file, null); // CSC: the customers' alias of CSF
            }
        }

        public bool OpenFileExternal(string alias, string dbf, string mode, bool b1, bool b2)
        {
            return Open(alias, dbf, null);
        }

        public bool FileOpenExternal(string alias, string dbf, string mode, string cdx, bool b)
        {
            return Open(alias, dbf, cdx);
        }

        public bool CreateNewTable(FileStructure structure, bool keepOpen)
        {
            string path = structure.Path ?? "";
            // A separator is added when missing, then the whole path is converted to the platform
            // separator.
            if (path != "" && !path.EndsWith("\\") && !path.EndsWith("/")) path += "\\";
            try
            {
                string file = (path + structure.Name + ".DBF").Replace('\\', Path.DirectorySeparatorChar);
                DbfTable.Create(file, structure.Fields);
                // Without keepOpen, success of the create alone gives true.
                return !keepOpen || Open(structure.Alias, file, null);
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        public void CreateNewIndexes(IndexStructure index, IntPtr hTable = default(IntPtr))
        {
            string file = Resolve(index.IndexFile);
            IndexTag.Add(file, new IndexTag { Name = index.TagName, Expression = index.Expression, Unique = index.Unique });
            WorkArea wa = Find(index.Alias);
            // An open area with that alias reloads its tag list, but its active order is left as
            // it was.
            if (wa != null) wa.Tags = IndexTag.Load(file);
        }

        public void FileClose(string alias)
        {
            CloseAlias(alias);
        }

        public void CloseAlias(string alias)
        {
            long handle;
            // A purely numeric string is taken as a handle, not as an alias name.
            if (long.TryParse(alias, out handle)) { CloseAlias((nint)handle); return; }
            WorkArea wa = Find(alias);
            if (wa == null) return;
            wa.Table.Save();
            m_Areas.Remove(wa);
            m_Handles.Remove((long)wa.Handle);
            // When the closed area was current, the last opened remaining area becomes current, or
            // none if the list is empty.
            if (m_Current == wa) m_Current = m_Areas.LastOrDefault();
        }

        public void CloseAlias(nint handle)
        {
            WorkArea wa = Get<WorkArea>(handle);
            // A handle that is not a work area, such as a statement or cursor, is only
            // unregistered.
            if (wa != null) CloseAlias(wa.Alias);
            else m_Handles.Remove((long)handle);
        }

        public void FileCloseAll(bool b)
        {
            // The USERS area stays open. ToList copies the list because CloseAlias removes entries
            // from m_Areas.
            foreach (WorkArea wa in m_Areas.Where(a => a.Alias != "USERS").ToList()) CloseAlias(wa.Alias);
            m_Queries.Clear();
        }

        public void Disconnect(bool b)
        {
            // Only the dossier connection is dropped; the local connection stays registered.
            m_Handles.Remove((long)m_DossierConnection);
            m_DossierConnection = 0;
        }

        public string BaseName(string alias)
        {
            WorkArea wa = Find(alias);
            return wa == null ? "" : wa.Table.Path;
        }

        public bool IsAlias(string alias)
        {
            return Find(alias) != null;
        }

        public string GetCurrentAlias()
        {
            return m_Current == null ? "" : m_Current.Alias;
        }

        public void ActivateAlias(string alias)
        {
            WorkArea wa = Find(alias);
            // An unknown alias leaves the current area unchanged.
            if (wa != null) m_Current = wa;
        }

        public void LoadUserCursor(string name, bool b)
        {
            LoadPathCursor(b);
        }

        /// <summary>Selects the whole users table, SYSTEM rows (paths) and user rows alike.</summary>
        public void LoadPathCursor(bool b)
        {
            ActivateAlias("USERS");
            sx_SetScope("", "");
            if (m_Current != null) { m_Current.Order = null; m_Current.Filter = null; m_Current.Settle(0); }
        }

        #endregion

        #region queries and navigation

        public void AddQuery(string alias, string name, string tag, string filter, long type, string top, string bottom, string comment)
        {
            // Null scope bounds are stored as empty strings; type and comment are not kept. The
            // query is activated at once.
            m_Queries[name] = new Query { Alias = alias, Tag = tag, Filter = filter, Top = top ?? "", Bottom = bottom ?? "" };
            ActivateQuery(name);
        }

        public void ActivateQuery(string name)
        {
            Query q;
            if (!m_Queries.TryGetValue(name, out q)) { Fail("Unknown query " + name); return; }
            WorkArea wa = Find(q.Alias);
            if (wa == null) { Fail("Alias not open: " + q.Alias); return; }
            m_Current = wa;
            IndexTag order = wa.Tags.FirstOrDefault(t => string.Equals(t.Name, q.Tag, StringComparison.OrdinalIgnoreCase));
            // The cached keys are kept when the tag is unchanged, so reactivating a query does not
            // rebuild its order.
            if (order != wa.Order) { wa.Order = order; wa.Keys = null; }
            // With an unknown tag the area stays unordered and an error is recorded, but
            // activation goes on.
            if (order == null && !string.IsNullOrEmpty(q.Tag)) Fail("Unknown tag " + q.Tag + " on " + q.Alias);
            wa.Top = q.Top;
            wa.Bottom = q.Bottom;
            try { wa.Filter = string.IsNullOrWhiteSpace(q.Filter) ? null : Expr.Parse(q.Filter); }
            catch (FormatException ex) { wa.Filter = null; Fail(ex.Message); }
            wa.Settle(0);
        }

        public void RemoveQuery(string name)
        {
            m_Queries.Remove(name);
        }

        /// <summary>
        /// Null bounds become empty strings. The pointer is not moved, so the new scope takes
        /// effect on the next move.
        /// </summary>
        public void sx_SetScope(string top, string bottom)
        {
            if (m_Current == null) return;
            m_Current.Top = top ?? "";
            m_Current.Bottom = bottom ?? "";
        }

        public void MoveTop()
        {
            m_Current?.Settle(0);
        }

        public void MoveNext()
        {
            if (m_Current == null || m_Current.Recno == 0) return;
            // Continues from the position after the current record, so a cleared position is found
            // again first.
            m_Current.Settle(m_Current.CurrentPos() + 1);
        }

        public bool SelectionEof()
        {
            return m_Current == null || m_Current.Recno == 0;
        }

        public int RecNo()
        {
            return m_Current == null ? 0 : m_Current.Recno;
        }

        public void MoveAbsolute(int recno)
        {
            if (m_Current == null) return;
            // An out-of-range number sets end of selection. A valid one is taken as is, even if
            // deleted, filtered out or out of scope.
            m_Current.Recno = recno >= 1 && recno <= m_Current.Table.RecordCount ? recno : 0;
            m_Current.Pos = -1;
            if (m_Current.Recno == 0) m_Current.Pos = m_Current.Count;
        }

        public void AdsSkipToPos(IntPtr hIndex, int count)
        {
            // Moves count visible records forward, stopping early at end of selection; the index
            // handle is not used.
            for (int i = 0; i < count && !SelectionEof(); i++) MoveNext();
        }

        /// <summary>Seeks the first key starting with key in the active order, within scope and filter.</summary>
        public bool SeekKey(string key)
        {
            WorkArea wa = m_Current;
            if (wa == null) return false;
            List<KeyValuePair<string, int>> keys = wa.OrderKeys();
            if (keys == null) return Fail("No active order on " + wa.Alias);
            // Finds the first key not below key. With keys "100","200","210","300" and key "2", lo
            // ends at 1 ("200"), and the scan below takes the first visible key starting with "2".
            int lo = 0, hi = keys.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (string.CompareOrdinal(keys[mid].Key, key) < 0) lo = mid + 1; else hi = mid;
            }
            for (int p = lo; p < keys.Count && keys[p].Key.StartsWith(key, StringComparison.Ordinal); p++)
            {
                if (wa.Visible(keys[p].Value, keys[p].Key)) { wa.Pos = p; wa.Recno = keys[p].Value; return true; }
            }
            // No visible key with that prefix leaves the area at end of selection.
            wa.Pos = keys.Count; wa.Recno = 0;
            return false;
        }

        /// <summary>Finds the first record of the selection (from its top) that meets the condition.</summary>
        public bool Locate(string condition, bool fromTop)
        {
            WorkArea wa = m_Current;
            if (wa == null) return false;
            Expr e;
            try { e = Expr.Parse(condition); }
            catch (FormatException ex) { return Fail(ex.Message); }
            // From the top, the search starts at the first visible record; otherwise it starts at
            // the current record itself, and returns false at end of selection without moving.
            // Each step settles on the next visible record, so a miss ends at end of selection.
            for (bool found = fromTop ? wa.Settle(0) : wa.Recno > 0; found; found = wa.Settle(wa.CurrentPos() + 1))
            {
                if (wa.Evaluate(e, wa.Recno) is bool b && b) return true;
            }
            return false;
        }

        #endregion

        #region fields

        public object GetFieldValue(string field)
        {
            WorkArea wa = AreaOf(ref field);
            int i = wa == null ? -1 : wa.Table.FieldIndex(field.Trim());
            // An unknown alias or field gives an empty string.
            return i < 0 ? "" : wa.Table.GetValue(wa.Recno, i);
        }

        public string sx_GetString(string field)
        {
            DbfField f = FieldOf(field);
            if (f == null) return "";
            object v = GetFieldValue(field);
            switch (f.Type)
            {
                // Numbers use the field's decimals with a period and are padded to the field
                // length: 12.5 with length 8 and 2 decimals gives "   12.50".
                case 'N': return ((double)v).ToString("F" + f.Decimals, CultureInfo.InvariantCulture).PadLeft(f.Length);
                case 'D':
                case 'L': return Expr.ToKey(v);
                default: return Convert.ToString(v);
            }
        }

        public double GetDoubleValue(string field)
        {
            // Any non-double value, including "" for an unknown field, gives 0.
            return GetFieldValue(field) is double d ? d : 0.0;
        }

        public decimal sx_GetDouble(string field)
        {
            // The value passes through double, so it carries only double precision.
            return Convert.ToDecimal(GetDoubleValue(field));
        }

        public string sx_FieldType(string field)
        {
            DbfField f = FieldOf(field);
            return f == null ? "" : f.Type.ToString();
        }

        public int FieldLength(string field)
        {
            return FieldOf(field)?.Length ?? 0;
        }

        public int FieldDecimals(string field)
        {
            return FieldOf(field)?.Decimals ?? 0;
        }

        public int GetFieldsCount()
        {
            return m_Current == null ? 0 : m_Current.Table.Fields.Count;
        }

        /// <summary>Number of columns of a cursor or of an open table.</summary>
        public int GetFieldsCount(nint handle)
        {
            // A SQL cursor is looked up first, then a work area; any other handle gives 0.
            SqlResult r = Get<SqlResult>(handle);
            if (r != null) return r.Names.Count;
            WorkArea wa = Get<WorkArea>(handle);
            return wa == null ? 0 : wa.Table.Fields.Count;
        }

        /// <summary>Name of the column (from 1) of a cursor or of an open table.</summary>
        public string GetFieldName(int index, nint handle)
        {
            SqlResult r = Get<SqlResult>(handle);
            // Column numbers start at 1; an out-of-range number gives "".
            if (r != null) return index >= 1 && index <= r.Names.Count ? r.Names[index - 1] : "";
            WorkArea wa = Get<WorkArea>(handle);
            return wa == null || index < 1 || index > wa.Table.Fields.Count ? "" : wa.Table.Fields[index - 1].Name;
        }

        public nint GetCurrentSelectedFileHandle()
        {
            return m_Current == null ? 0 : m_Current.Handle;
        }

        /// <summary>Writes field/value pairs on the current record, of the alias given first when the count is odd.</summary>
        public void PutFieldValue(params object[] values)
        {
            WorkArea wa = m_Current;
            int start = 0;
            // With an odd count the first value names the alias: ("ACF","NAME11","X") writes
            // NAME11 on ACF's current record.
            if (values.Length % 2 == 1) { wa = Find(Convert.ToString(values[0])); start = 1; }
            if (wa == null || wa.Recno == 0) { Fail("No current record"); return; }
            for (int i = start; i + 1 < values.Length; i += 2)
            {
                int f = wa.Table.FieldIndex(Convert.ToString(values[i]));
                // An unknown field records an error, and the remaining pairs are still written.
                if (f < 0) { Fail("Unknown field " + values[i]); continue; }
                wa.Table.SetValue(wa.Recno, f, values[i + 1]);
            }
            // Saved once after all pairs, which also drops that area's cached order.
            Save(wa);
        }

        public bool RecordAdd(string alias)
        {
            WorkArea wa = Find(alias);
            if (wa == null) return Fail("Alias not open: " + alias);
            // The new record becomes that area's pointer, and Save clears its position for
            // recomputing; the current area does not change.
            wa.Recno = wa.Table.Append();
            Save(wa);
            return true;
        }

        public bool RecordDelete(string alias)
        {
            WorkArea wa = Find(alias);
            if (wa == null || wa.Recno == 0) return Fail("No current record in " + alias);
            // The record stays the pointer but is skipped by later moves while ShowDeleted is 0.
            wa.Table.SetDeleted(wa.Recno, true);
            Save(wa);
            return true;
        }

        public void FlushAndUnLock(string alias = null)
        {
            WorkArea wa = alias == null ? m_Current : Find(alias);
            if (wa != null) Save(wa);
        }

        /// <summary>Caption of a field in the user's language; a field without one gets its name.</summary>
        internal string GetFieldDescription(string table, string field, SocParam socParam = null)
        {
            // Each resource line is split on semicolons. Lines with at least five parts are keyed
            // by "table.field", ignoring case; a later line with the same key replaces an earlier
            // one.
            if (m_Descriptions == null)
            {
                var map = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                using (Stream s = typeof(DbClass).Assembly.GetManifestResourceStream("SolnoMex.FieldDescriptions.txt"))
                using (var reader = new StreamReader(s))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split(';');
                        if (parts.Length >= 5) map[parts[0] + "." + parts[1]] = parts;
                    }
                }
                m_Descriptions = map;
            }
            string[] found;
            if (!m_Descriptions.TryGetValue(table + "." + field, out found)) return field;
            // Language "N" takes the fourth column, "E" the fifth, and any other value the third;
            // the language is read on each call, so the shared table serves all languages.
            return WbLanguage == "N" ? found[3] : WbLanguage == "E" ? found[4] : found[2];
        }

        #endregion

        #region sql

        public string Version()
        {
            return "DBF stand-in";
        }

        public bool IsClientServer() { return false; }

        public bool IsInternetServer() { return false; }

        public nint GetHandleDossierConnection() { return m_DossierConnection; }

        public nint GetHandleLocalConnection() { return m_LocalConnection; }

        public IntPtr GetHandleStartUserInClientServerConnection() { return IntPtr.Zero; }

        /// <summary>The data dictionary of restricted users' views: the stand-in engine has none.</summary>
        public nint GetHandleDictionnary() { return 0; }

        /// <summary>
        /// Always records an error naming the dictionary and returns 5000; no connection is made.
        /// </summary>
        public int ConnectWithUser(string dictionary, string user, string password, int i1, int i2)
        {
            Fail("No data dictionary: " + dictionary);
            return 5000;
        }

        /// <summary>
        /// Always returns empty data with length 0 and 5000.
        /// </summary>
        public int GetViewProperty(string view, out string data, out int length)
        {
            data = ""; length = 0;
            return 5000;
        }

        public void EnableEncryption(nint statement, string password) { }

        public void SetTablePassword(nint statement, string table, string password) { }

        public string GetError()
        {
            return m_Error;
        }

        public void CreateSQLStatement(nint connection, out nint statement)
        {
            // No statement is created for connection 0; otherwise the connection is not kept with
            // the statement.
            statement = connection == 0 ? 0 : NewHandle(new Statement());
        }

        public int PrepareSQL(nint statement, string sql)
        {
            Statement st = Get<Statement>(statement);
            if (st == null) { Fail("No statement"); return 1; }
            st.Sql = sql;
            // Returns 0 on success and 1 for an unknown statement handle.
            return 0;
        }

        /// <summary>A statement whose [ALIAS] names are replaced by the tables' quoted paths.</summary>
        public nint CreateSqlStatement(ref string sql)
        {
            foreach (WorkArea wa in m_Areas)
            {
                int at;
                // Replaces every "[ALIAS]" of an open area, ignoring case, with that table's path
                // in double quotes. Because sql is passed by ref, the caller sees the rewritten
                // text.
                while ((at = sql.IndexOf("[" + wa.Alias + "]", StringComparison.OrdinalIgnoreCase)) >= 0)
                    sql = sql.Substring(0, at) + "\"" + wa.Table.Path + "\"" + sql.Substring(at + wa.Alias.Length + 2);
            }
            nint statement = NewHandle(new Statement());
            PrepareSQL(statement, sql);
            return statement;
        }

        public nint ExecuteSqlStatement(nint statement)
        {
            int error;
            return ExecuteSqlStatement(statement, out error);
        }

        public nint ExecuteSqlStatement(nint statement, out int error)
        {
            Statement st = Get<Statement>(statement);
            error = 0;
            try
            {
                if (st == null || st.Sql == null) throw new InvalidOperationException("No prepared statement");
                // Runs over the distinct tables of all open areas, so a table shared by two
                // aliases is passed once.
                SqlResult result = SqlEngine.Run(st.Sql, m_Areas.Select(a => a.Table).Distinct());
                // On success the error text is cleared; a failure sets only m_Error, not
                // LastErrorMessage, and returns handle 0 with error 1.
                m_Error = "";
                return NewHandle(result);
            }
            catch (Exception ex)
            {
                error = 1;
                m_Error = ex.Message;
                return 0;
            }
        }

        /// <summary>Runs a statement with [ALIAS] names; the list's second item is the cursor handle.</summary>
        public string ExecuteSQL(string sql, bool b, IntPtr connection)
        {
            nint statement = CreateSqlStatement(ref sql);
            nint cursor = ExecuteSqlStatement(statement);
            CloseSqlStatement(statement);
            // The statement is released at once, but the cursor stays registered until ClearParams
            // or CloseAlias frees it. Three rows in cursor 1005 give "3,1005", and a failed run
            // gives "0,0".
            return GetRecordCount(cursor) + "," + cursor;
        }

        public void CloseSqlStatement(nint statement)
        {
            m_Handles.Remove((long)statement);
        }

        public void ClearParams(nint statement, nint cursor)
        {
            m_Handles.Remove((long)cursor);
            m_Handles.Remove((long)statement);
        }

        public unsafe void GetAllTables(nint[] handles, int* count)
        {
            // On entry *count is the array's capacity; up to that many handles are written in
            // opening order, and *count is set to the number written.
            int n = Math.Min(*count, m_Areas.Count);
            for (int i = 0; i < n; i++) handles[i] = m_Areas[i].Handle;
            *count = n;
        }

        public unsafe string GetTableAliasFromHandle(nint handle, int* length)
        {
            WorkArea wa = Get<WorkArea>(handle);
            string alias = wa == null ? "" : wa.Alias;
            *length = alias.Length;
            return alias;
        }

        public int GetRecordCount()
        {
            return SelectionRecCount;
        }

        public int GetRecordCount(nint cursor)
        {
            return Get<SqlResult>(cursor)?.Rows.Count ?? 0;
        }

        public int GetRecordCount(nint cursor, int mode, out int error)
        {
            SqlResult r = Get<SqlResult>(cursor);
            // Reports error 1 and 0 rows when the handle is not a cursor.
            error = r == null ? 1 : 0;
            return r == null ? 0 : r.Rows.Count;
        }

        public string GetFieldType(string name, nint cursor)
        {
            SqlResult r = Get<SqlResult>(cursor);
            // The requested name is upper-cased before the lookup, so result columns must be
            // stored in upper case to be found.
            int i = r == null ? -1 : r.Names.IndexOf(name.ToUpperInvariant());
            return i < 0 ? "" : r.Types[i].ToString();
        }

        public object GetFieldValue(nint cursor, string name, bool b)
        {
            SqlResult r = Get<SqlResult>(cursor);
            int i = r == null ? -1 : r.Names.IndexOf(name.ToUpperInvariant());
            if (i < 0) return "";
            if (r.Position < r.Rows.Count) return r.Rows[r.Position][i];
            // Past the last row, a typed empty value is returned: 0.0 for N, DateTime.MinValue for
            // D, false for L, and "" otherwise.
            return r.Types[i] == 'N' ? (object)0.0 : r.Types[i] == 'D' ? (object)DateTime.MinValue : r.Types[i] == 'L' ? (object)false : "";
        }

        public void MoveTop(nint cursor)
        {
            SqlResult r = Get<SqlResult>(cursor);
            if (r != null) r.Position = 0;
        }

        public void MoveNext(nint cursor)
        {
            SqlResult r = Get<SqlResult>(cursor);
            // Position stops at Rows.Count, which SelectionEof reports as the end.
            if (r != null && r.Position < r.Rows.Count) r.Position++;
        }

        public bool SelectionEof(nint cursor)
        {
            SqlResult r = Get<SqlResult>(cursor);
            return r == null || r.Position >= r.Rows.Count;
        }

        public int RecNo(nint cursor)
        {
            SqlResult r = Get<SqlResult>(cursor);
            // Record numbers count rows from 1; 0 means past the last row or no such cursor.
            return r == null || r.Position >= r.Rows.Count ? 0 : r.Position + 1;
        }

        #endregion
    }
}
