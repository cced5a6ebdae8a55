/*
 * Selects records from one of several data sources, chosen by the integer Type, and copies them
 * into the active Excel sheet; the class is exposed to COM. Type has to be set first, because
 * Number and Range both switch on it to build a query named LIST with a source, a key field and
 * bounds, and Number also seeks one key in that query. Both fieldvalue overloads map the same Type
 * to an alias and read a field of that alias's current record. ExportXL2 starts ExportXL2Thread on
 * a worker thread, which activates LIST and writes a title row, one row per record, column formats
 * and an optional sort, while the calling thread pumps messages until the worker ends.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SolnoMex {
    /// <summary>
    /// The fixed Guid gives the COM class a stable identity for registration and for COM clients.
    /// </summary>
    [ComVisible(true), Guid("010a0669-c771-472b-9efc-3f09882ed120")]
    public class TableUser : SolnoMex.Classes.Inner_Object.Data, ITableUser {
        /// <summary>
        /// Only row 0 is written in this class: column 0 holds the lower bound and column 1 the
        /// upper bound parsed by Range.
        /// </summary>
        private string[,] pScope = new string[3, 2];
        private string[] pRange = new string[2];

        private string m_Number;
        private Microsoft.Office.Interop.Excel.Application m_ExcelApp;
        private Options m_Options;
        private string m_docname;
        /// <summary>
        /// Reads and writes the base class field m_TLaunchExport, so any code using that field sees
        /// the same thread.
        /// </summary>
        private System.Threading.Thread m_ExportXL2Thr { get => m_TLaunchExport; set => m_TLaunchExport = value; }


        /// <summary>
        /// Read by Number, Range and both fieldvalue overloads, so it must be set before any of
        /// them; a value that matches no case makes those switches do nothing.
        /// </summary>
        public int Type {
            get { return m_Type; }
            set { m_Type = value; }
        }
        /// <summary>
        /// Data selection specification
        /// </summary>
        public string Number {
            get { return m_Number; }
            // The value is stored before the Db check, so Number returns it even when the log
            // reports a missing Db and no query was built.
            set {
                m_Number = value;
                if (Db == null) {
                    ObdalinObject64.Log.Error = "No db object initialized";
                    return;
                }
                else {
                    // Each case rebuilds the query named LIST on its own source and key field,
                    // activates it and seeks the trimmed value; for example, with Type DtaCountry
                    // and the value " BE ", the seek key is "BE".
                    switch (Type) {
                        case (int)EnumDataType.DtaPostcode:
                            {
                                Db.AddQuery("ZIPCODE", "LIST", "ID", "", 0, "", "", "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaCountry:
                            {
                                Db.AddQuery("COUNTRY", "LIST", "ID", "", 0, "", "", "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaCivility:
                            {
                                // The category cases all query the same source "TABLE" on key
                                // IDCAT. Each passes the result of InsertCharInString for its
                                // category as both bounds and puts that same result in front of
                                // the seek key, so one source serves several category lists.
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CIVILITY", ' ', 10), Tools.Tools.InsertCharInString("CIVILITY", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("CIVILITY", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaLanguage:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("LANGUAGE", ' ', 10), Tools.Tools.InsertCharInString("LANGUAGE", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("LANGUAGE", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaPayCode:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("PAYCODE", ' ', 10), Tools.Tools.InsertCharInString("PAYCODE", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("PAYCODE", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaGeneralAccountCategory:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATGEN", ' ', 10), Tools.Tools.InsertCharInString("CATGEN", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("CATGEN", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaCustAccountCategory:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATCUS", ' ', 10), Tools.Tools.InsertCharInString("CATCUS", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("CATCUS", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaSupplierAccountCategory:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATSUP", ' ', 10), Tools.Tools.InsertCharInString("CATSUP", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("CATSUP", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaAnalyticalAccountCategory:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATANA", ' ', 10), Tools.Tools.InsertCharInString("CATANA", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("CATANA", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaAssetsAccountCategory:
                            {
                                Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATIMMO", ' ', 10), Tools.Tools.InsertCharInString("CATIMMO", ' ', 10), "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(Tools.Tools.InsertCharInString("CATIMMO", ' ', 10) + value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaCurrency:
                            {
                                Db.AddQuery("CURRENCY", "LIST", "ID", "", 0, "", "", "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(value.Trim());
                                break;
                            }
                        case (int)EnumDataType.DtaDbkCode:
                            {
                                // Unlike the other cases, this one keys on the field JNL.
                                Db.AddQuery("DBK", "LIST", "JNL", "", 0, "", "", "NO COMMENT");
                                Db.ActivateQuery("LIST");
                                Db.SeekKey(value.Trim());
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Data selection range
        /// </summary>
        public string Range {
            set {
                // Items 1 and 2 of the list in value become the lower and upper bounds. They are
                // parsed and stored before the Db check, so pScope keeps them even when no query
                // is built.
                pScope[0, 0] = Tools.Tools.GetItemFromList(value, 1).Trim();
                pScope[0, 1] = Tools.Tools.GetItemFromList(value, 2).Trim();
                if (Db == null) {
                    ObdalinObject64.Log.Error = "No db object initialized";
                    return;
                }
                // Rebuilds LIST with the bounds but neither activates it nor seeks;
                // ExportXL2Thread activates LIST itself before reading.
                switch (Type) {
                    case (int)EnumDataType.DtaPostcode:
                        {
                            Db.AddQuery("ZIPCODE", "LIST", "ID", "", 0, pScope[0, 0], pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaCountry:
                        {
                            Db.AddQuery("COUNTRY", "LIST", "ID", "", 0, pScope[0, 0], pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaCivility:
                        {
                            // Each category bound starts with the same InsertCharInString prefix
                            // that Number puts in front of its seek key, followed by the bound
                            // itself.
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CIVILITY", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("CIVILITY", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaLanguage:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("LANGUAGE", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("LANGUAGE", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaPayCode:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("PAYCODE", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("PAYCODE", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaGeneralAccountCategory:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATGEN", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("CATGEN", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaCustAccountCategory:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATCUS", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("CATCUS", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaSupplierAccountCategory:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATSUP", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("CATSUP", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaAnalyticalAccountCategory:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATANA", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("CATANA", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaAssetsAccountCategory:
                        {
                            Db.AddQuery("TABLE", "LIST", "IDCAT", "", 0, Tools.Tools.InsertCharInString("CATIMMO", ' ', 10) + pScope[0, 0], Tools.Tools.InsertCharInString("CATIMMO", ' ', 10) + pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaCurrency:
                        {
                            Db.AddQuery("CURRENCY", "LIST", "ID", "", 0, pScope[0, 0], pScope[0, 1], "NO COMMENT");
                            break;
                        }
                    case (int)EnumDataType.DtaDbkCode:
                        {
                            Db.AddQuery("DBK", "LIST", "JNL", "", 0, pScope[0, 0], pScope[0, 1], "NO COMMENT");
                            break;
                        }
                }
            }
        }

        public Microsoft.Office.Interop.Excel.Application ExcelApp {
            get { return m_ExcelApp; }
            // The chained assignment gives this class and its base class the same Excel instance,
            // so both hold one reference.
            set { m_ExcelApp = base.ExcelApp = value; }
        }
        public Options Options {
            get { return m_Options; }
            set { m_Options = value; }
        }

        /// <summary>
        /// Returns an empty string without touching Db when Type matches no case. Otherwise it
        /// makes the alias for the Type's source current and reads the named field there; all
        /// category types share the alias TABLE.
        /// </summary>
        public string fieldvalue(string FieldNameorNum) {
            string strOutput = "";
            string alias = "";

            switch (Type) {
                case (int)EnumDataType.DtaPostcode:
                    {
                        alias = "ZIPCODE";
                        break;
                    }
                case (int)EnumDataType.DtaCountry:
                    {
                        alias = "COUNTRY";
                        break;
                    }
                case (int)EnumDataType.DtaCivility:
                case (int)EnumDataType.DtaLanguage:
                case (int)EnumDataType.DtaPayCode:
                case (int)EnumDataType.DtaGeneralAccountCategory:
                case (int)EnumDataType.DtaCustAccountCategory:
                case (int)EnumDataType.DtaSupplierAccountCategory:
                case (int)EnumDataType.DtaAnalyticalAccountCategory:
                case (int)EnumDataType.DtaAssetsAccountCategory:
                    {
                        alias = "TABLE";
                        break;
                    }
                case (int)EnumDataType.DtaCurrency:
                    {
                        alias = "CURRENCY";
                        break;
                    }
                case (int)EnumDataType.DtaDbkCode:
                    {
                        alias = "DBK";
                        break;
                    }
            }
            if (alias != "") {
                Db.ActivateAlias(alias);
                strOutput = Db.GetFieldValue(FieldNameorNum).ToString();
            }
            return strOutput;
        }
        /// <summary>
        /// The field name is fetched from the field list before Type is checked, so the lookup runs
        /// even when the result ends up empty; the rest works like the string overload.
        /// </summary>
        public string fieldvalue(int FieldNameorNum) {
            string strFieldName = m_FieldS.Item(FieldNameorNum).Name;
            string strOutput = "";
            string alias = "";

            switch (Type) {
                case (int)EnumDataType.DtaPostcode:
                    {
                        alias = "ZIPCODE";
                        break;
                    }
                case (int)EnumDataType.DtaCountry:
                    {
                        alias = "COUNTRY";
                        break;
                    }
                case (int)EnumDataType.DtaCivility:
                case (int)EnumDataType.DtaLanguage:
                case (int)EnumDataType.DtaPayCode:
                case (int)EnumDataType.DtaGeneralAccountCategory:
                case (int)EnumDataType.DtaCustAccountCategory:
                case (int)EnumDataType.DtaSupplierAccountCategory:
                case (int)EnumDataType.DtaAnalyticalAccountCategory:
                case (int)EnumDataType.DtaAssetsAccountCategory:
                    {
                        alias = "TABLE";
                        break;
                    }
                case (int)EnumDataType.DtaCurrency:
                    {
                        alias = "CURRENCY";
                        break;
                    }
                case (int)EnumDataType.DtaDbkCode:
                    {
                        alias = "DBK";
                        break;
                    }
            }
            if (alias != "") {
                Db.ActivateAlias(alias);
                strOutput = Db.GetFieldValue(strFieldName).ToString();
            }
            return strOutput;
        }
        /// <summary>
        /// Runs the export on a worker thread and pumps Windows messages while that thread is
        /// alive, so the caller's UI keeps responding. The call returns only after the thread has
        /// ended, also when it waits or blocks on the way.
        /// </summary>
        public void ExportXL2(string docname) {
            m_docname = docname;
            // A new thread is created on each call and replaces the stored reference.
            m_ExportXL2Thr = new System.Threading.Thread(ExportXL2Thread);
            try {
                // IsAlive is polled in a tight loop around DoEvents, so the calling thread stays
                // busy until the worker ends. Meanwhile queued messages can run other handlers,
                // including another ExportXL2 call.
                m_ExportXL2Thr.Start();
                while (m_ExportXL2Thr.IsAlive)
                    System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex) {
                // The catch covers only Start and the loop on this thread; an exception thrown
                // inside ExportXL2Thread is raised on the worker thread and never reaches it.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Writes to the active sheet, starting at its active cell: an optional title row, then one
        /// row per record of LIST from top to end, then column formats and an optional sort. Screen
        /// updating and automatic calculation are switched off at the start and switched back on at
        /// the end of the normal path.
        /// </summary>
        private void ExportXL2Thread() {
            //Procedure de remplissage de la feuille Excel
            //En cas de réception de données, crée une nouvelle feuille dans le classeur ou ecrase
            //le contenu de la feuille en cours
            int i = 0;
            // vRow is the next row to write, vRowOrg the first row written, vCol the start column,
            // and vCol2 the offset of the next visible field's column.
            int vRow = 0;
            int vRowOrg = 0;
            int vCol = 0;
            int vCol2 = 0;

            // Each missing dependency is only logged and the thread ends, so ExportXL2 returns
            // with nothing written.
            if (m_ExcelApp == null) {
                ObdalinObject64.Log.Error = "No excel object";
                return;
            }

            if (m_Options == null) {
                ObdalinObject64.Log.Error = "No option object";
                return;
            }
            if (m_ExcelApp == null) {
                string msg = LanguageSwitcher.Translate(0, "F");
                MessageBox.Show(msg);
                return;
            }
            else {
                m_ExcelApp.ScreenUpdating = false;
                m_ExcelApp.Calculation = XlCalculation.xlCalculationManual;

                Workbooks wbooks = ExcelApp.Workbooks;

                // With no workbook open a new one is added, and SheetsInNewWorkbook is set to 3
                // first so that this workbook gets three sheets.
                if (wbooks.Count == 0) {
                    ExcelApp.SheetsInNewWorkbook = 3;
                    wbooks.Add(System.Type.Missing);
                }

                Workbook wbook = ExcelApp.ActiveWorkbook;
                Sheets wsheets = wbook.Sheets;
                // Any new sheet?
                if (Options.NewSheet) {
                    // Sheets.Add with every argument missing inserts a sheet before the active one
                    // and makes it active, so the export goes to the new sheet; NewSheet takes
                    // precedence over ClearSheet.
                    wsheets.Add(System.Type.Missing,
                            System.Type.Missing,
                            System.Type.Missing,
                            System.Type.Missing);
                }
                else if (Options.ClearSheet) {
                    ResetSheet();
                }

                // The active sheet and cell are read after the optional new sheet, so the export
                // starts at that sheet's active cell.
                Worksheet wsheet = (Worksheet)ExcelApp.ActiveSheet;
                Range topLeft = ExcelApp.ActiveCell;

                // First row is the title
                vRow = topLeft.Row;
                vRowOrg = vRow;
                vCol = topLeft.Column;
                // In this class the query LIST is built only by Number or Range, so one of them
                // has to run before the export.
                Db.ActivateQuery("LIST");
                if (this.Options.WithTitle) {
                    vCol2 = 0;
                    // Fields are walked from 1 to Count, and only visible ones get a column, so
                    // hidden fields leave no gap. Example: with start column 3 and fields 1, 2 and
                    // 3, where field 2 is hidden, fields 1 and 3 land in columns 3 and 4.
                    for (i = 1; i <= FieldS.Count; i++) {
                        if (FieldS.Item(i).Visible) {
                            Range workRange = wsheet.Cells[vRow, vCol + vCol2] as Range;
                            // The caption is written through FormulaArray and the cell is filled
                            // with ColorIndex 15; each Range is released right after use so no COM
                            // reference to it is kept.
                            workRange.FormulaArray = FieldS.Item(i).Caption;
                            workRange.Interior.ColorIndex = 15;
                            vCol2++;
                            Marshal.ReleaseComObject(workRange);
                        }
                    }
                    vRow++;
                }
                Db.MoveTop();
                // For each record, every visible field value is converted with ToString and
                // written through FormulaArray into the next column of the current row.
                while (!this.Db.SelectionEof()) {
                    vCol2 = 0;
                    for (i = 1; i <= FieldS.Count; i++) {
                        if (FieldS.Item(i).Visible) {
                            Range workRange = wsheet.Cells[vRow, vCol + vCol2] as Range;
                            workRange.FormulaArray = Db.GetFieldValue(FieldS.Item(i).Name).ToString();
                            vCol2++;
                            Marshal.ReleaseComObject(workRange);
                        }
                    }
                    Db.MoveNext();
                    vRow++;
                    // The cancel flag is checked only after a whole row is written and the cursor
                    // has moved, so a cancel keeps the rows written so far and still runs the
                    // formatting and the sort.
                    if (m_pCancelProcess) {
                        break;
                    }
                }
                vCol2 = 0;
                // Formats apply to whole sheet columns, the title and rows outside the export
                // included, and AutoFit sizes each column to its content.
                for (i = 1; i <= FieldS.Count; i++) {
                    if (FieldS.Item(i).Visible) {
                        Range workRange = wsheet.Columns[vCol + vCol2] as Range;
                        workRange.NumberFormat = FieldS.Item(i).Format;
                        workRange.AutoFit();
                        vCol2++;
                        Marshal.ReleaseComObject(workRange);
                    }
                }

                // SortOrder counts visible export columns from 1, since Columns[SortOrder] is
                // taken relative to the sort range and not the sheet. The title row is left out by
                // moving vRowOrg down one row and passing xlNo as the header guess.
                if (SortOrder > 0) {
                    if (this.Options.WithTitle) {
                        vRowOrg = vRowOrg + 1;
                    }
                    Range sheetRange = wsheet.Cells;
                    Range cell1 = sheetRange[vRowOrg, vCol] as Range;
                    // vRow and vCol + vCol2 both point one past the last written row and column.
                    // Example: starting at row 2, column 2, with a title, 3 visible fields and 5
                    // records, the data fills rows 3 to 7, and the sort range runs from (3,2) to
                    // (7,4). With no record the range stays on its first row.
                    Range cell2 = sheetRange[Math.Max(vRow - 1, vRowOrg), vCol + vCol2 - 1] as Range;
                    Range sortCells = wsheet.get_Range(cell1, cell2);
                    sortCells.Sort(sortCells.Columns[SortOrder], XlSortOrder.xlAscending,
                                   System.Type.Missing, System.Type.Missing, XlSortOrder.xlAscending,
                                   System.Type.Missing, XlSortOrder.xlAscending, XlYesNoGuess.xlNo,
                                   System.Type.Missing, System.Type.Missing, XlSortOrientation.xlSortColumns,
                                   XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal,
                                   XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);
                    Marshal.ReleaseComObject(sheetRange);
                    sheetRange = null;
                    Marshal.ReleaseComObject(cell1);
                    cell1 = null;
                    Marshal.ReleaseComObject(cell2);
                    cell2 = null;
                    Marshal.ReleaseComObject(sortCells);
                    sortCells = null;
                }
                // The sheet, sheets, workbook and workbooks objects are released in reverse order
                // of acquisition and set to null, then screen updating and automatic calculation
                // are restored.
                Marshal.ReleaseComObject(wsheet);
                wsheet = null;
                Marshal.ReleaseComObject(wsheets);
                wsheets = null;
                Marshal.ReleaseComObject(wbook);
                wbook = null;
                Marshal.ReleaseComObject(wbooks);
                wbooks = null;
                ExcelApp.ScreenUpdating = true;
                ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;
            }

        }
    }

}
