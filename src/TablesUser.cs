/*
 * Represents one user table of a given type. It owns a Fields collection whose definitions
 * LoadFieldDefs loads, and Item hands out TableUser objects that carry that collection and the
 * table's context. SocParam, CurrentDb and TableType must be set before LoadFieldDefs is called.
 */
using System;
using System.Runtime.InteropServices;
using SolnoMex.Tools;

namespace SolnoMex
{
    [Guid("7963102a-4381-47b8-b156-d328fa6d6d47")]
    [ComVisible(true)]
    public class TablesUser : SolnoMex.ITablesUser
    {
        protected SolnoMex.Fields m_FieldS;
        private int m_nType;
        private bool m_bpOnlyUsed;
        private SocParam m_SocParam;
        private DbClass Db;
        private int m_SortOrder;
        private SolnoMex.Options m_Options;
        private Microsoft.Office.Interop.Excel.Application m_ExcelApp;

        public Fields FieldS
        {
            get { return m_FieldS; }
            set { m_FieldS = value; }
        }

        public int TableType
        {
            get { return m_nType; }
            set { m_nType = value; }
        }

        public bool pOnlyUsed
        {
            get { return m_bpOnlyUsed; }
            set { m_bpOnlyUsed = value; }
        }

        internal SocParam SocParam
        {
            get { return m_SocParam; }
            set { m_SocParam = value; }
        }

        internal DbClass CurrentDb
        {
            get { return Db; }
            set { Db = value; }
        }

        public int SortOrder
        {
            get { return m_SortOrder; }
            // Zero is ignored, so once set to a non-zero value the sort order cannot be reset to
            // 0.
            set { if (value != 0)
                    m_SortOrder = value; }
        }

        public SolnoMex.Options Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        public Microsoft.Office.Interop.Excel.Application ExcelApp
        {
            get { return m_ExcelApp; }
            set { m_ExcelApp = value; }
        }        

        /// <summary>
        /// Each call builds a new TableUser. A range containing a comma, such as "1,5", goes to
        /// Range and leaves Number empty, while "12" goes to Number and leaves Range empty. A null
        /// range throws at IndexOf.
        /// </summary>
        public TableUser Item(string range)
        {
            SolnoMex.TableUser oTableUser = new TableUser();
            oTableUser.Db = this.CurrentDb;
            oTableUser.Type = this.TableType;
            oTableUser.Range = "";
            oTableUser.Number = "";
            oTableUser.SortOrder = this.SortOrder;
            oTableUser.ExcelApp = this.ExcelApp;
            oTableUser.Options = this.m_Options;
            oTableUser.FieldS = this.FieldS;

            if (range.IndexOf(",") != -1)
                oTableUser.Range = range;
            else
                oTableUser.Number = range;

            return oTableUser;
        }

        public TablesUser()
        {
            // The collection is created here so LoadFieldDefs can set its properties without a
            // null check.
            m_FieldS = new SolnoMex.Fields();
        }

        public void LoadFieldDefs()
        {
            // ExcelApp and Options are not passed to Fields; only Item uses them.
            this.m_FieldS.CurrentSocParam = this.SocParam;
            this.m_FieldS.CurrentDB = this.CurrentDb;
            this.m_FieldS.pType = this.TableType;
            this.m_FieldS.pGenre = ConstVariables.GENRE_LIST; //TableUser
            this.m_FieldS.LoadFieldDefs();
        }
    }
}
