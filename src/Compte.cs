/*
 * Exports a filtered list of ledger accounts, customers or suppliers from the database wrapper Db
 * into the active Excel worksheet. The Number and Range setters pick a record or a key range and
 * build the query named "LIST". ExportXL or ExportXL2 then runs ExportXL2Thread on a worker thread
 * while the caller keeps pumping Windows messages. That thread walks "LIST" row by row, computing
 * balance columns and masking secret accounts, and can then sort the block and add a sum row. The
 * callback TextBox, the Options object and the Excel Application must be set before the export, or
 * the thread logs an error and writes nothing.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop.Forms;
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using SolnoMex.Classes.Inner_Object;
using SolnoMex.Tools;

namespace SolnoMex
{
    /// <summary>
    /// The fixed Guid keeps the COM class id stable, so COM clients that create or query this type
    /// keep finding it.
    /// </summary>
    [Guid("b94928e4-d463-4490-831c-1ddbf24c82cb")]
    [ComVisible(true)]
    public class Compte : Data, ICompte
    {
        /// <summary>
        /// Progress channel only: during export its Text is set to "currentRow;recordCount" every
        /// time the written row number is a multiple of 100.
        /// </summary>
        protected TextBox m_pObj_callBack = null;    // An object used to interract with callbackobject

        /// <summary>
        /// Must be called before ExportXL2 for progress to be reported; passing null simply turns
        /// progress reporting off.
        /// </summary>
        public void InitializeCallBack(TextBox CallbackObject)
        {
            this.m_pObj_callBack = CallbackObject;
        }

        /// <summary>
        /// Lower ([,0]) and upper ([,1]) key bounds per list type; rows 0, 1 and 2 are read for
        /// accounts, customers and suppliers when the Range setter builds its query.
        /// </summary>
        string[,] pScope = new string[3, 2];

        /// <summary>
        /// When true, ExportXL2Thread writes a SUM formula under each numeric, REPORT or SOLDE
        /// column after the data.
        /// </summary>
        bool m_bCalcSum = false;
        /// <summary>
        /// One-based column within the exported block used as the ascending sort key; 0 or less
        /// leaves rows in query order.
        /// </summary>
        int m_nSortOrder = 0;
        /// <summary>
        /// When false, total and balance columns of records flagged ACF-&gt;SECRET are replaced by
        /// asterisks, and so are the sum cells once any record was masked.
        /// </summary>
        bool m_BIsAccessToAllAccounts = false;
        Options m_Options;
        /// <summary>
        /// Read by the Range setter: only records with a non-zero debit or credit total for the
        /// current year index are selected.
        /// </summary>
        bool m_bOnlyBooked = false;
        /// <summary>
        /// Read by the Range setter: when false, the filter adds INVISIBLE = False.
        /// </summary>
        bool m_bWithInvisible = false;
        Application m_ExcelApp;
        string m_sNumber;
        string strdocname;
        /// <summary>
        /// Thin alias over m_TLaunchExport so ExportXL2 can start and clear the worker thread
        /// through one name.
        /// </summary>
        Thread thread { get => m_TLaunchExport; set => m_TLaunchExport = value; }

        /// <summary>
        /// Selects which table, key prefix and balance rules the Number, Range, export and
        /// fieldvalue members use, matched against ListType values.
        /// </summary>
        public int AccountType
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        public bool nCalcSum
        {
            get
            {
                return m_bCalcSum;
            }
            set
            {
                m_bCalcSum = value;
            }
        }
        public int nSortOrder
        {
            get
            {
                return m_nSortOrder;
            }
            set
            {
                m_nSortOrder = value;
            }
        }
        public bool IsAccessToAllAccounts
        {
            get
            {
                return m_BIsAccessToAllAccounts;
            }
            set
            {
                m_BIsAccessToAllAccounts = value;
            }
        }
        public Options Options
        {
            get
            {
                return m_Options;
            }
            set
            {
                m_Options = value;
            }
        }
        /// <summary>
        /// Setting a non-empty value with Db present builds a one-key "LIST" query and positions Db
        /// on that record; a failed seek is only logged, so callers must not assume the record is
        /// current.
        /// </summary>
        public string Number
        {
            get
            {
                return m_sNumber;
            }
            set
            {
                m_sNumber = value;
                // An empty string or a missing Db only stores the number and touches no query.
                if ((Db != null) && (value != ""))
                {
                    switch (AccountType)
                    {
                        // Account keys are the number prefixed with "3" on the GLNUMBER index of
                        // the current year, e.g. value "400" gives key "3400" for both query
                        // bounds.
                        case (int)ListType.ACCOUNTS:
                            // Without SocParam the query is not rebuilt, yet the seek below still
                            // runs on whatever query is active.
                            if (SocParam != null)
                            {
                                Db.AddQuery("ACF", "LIST", "GLNUMBER" + SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3" + value, "3" + value, "");
                                Db.ActivateQuery("LIST");
                            }
                            // The query bounds use the untrimmed value while the seek trims it, so
                            // a padded number can select a range the trimmed key is looked up in.
                            if (!Db.SeekKey("3" + value.Trim()))
                            {
                                ObdalinObject64.Log.Warning("number seek not found");
                            }
                            break;
                        case (int)ListType.CUSTOMERS:
                            // Customers and suppliers share table CSF and are told apart by the
                            // key prefix "1" or "2" on the NUMBER index.
                            Db.AddQuery("CSF", "LIST", "NUMBER", "", 0, "1" + value, "1" + value, "");
                            Db.ActivateQuery("LIST");
                            if (!Db.SeekKey("1" + value.Trim()))
                            {
                                ObdalinObject64.Log.Warning("number seek not found");
                            }
                            break;
                        case (int)ListType.SUPPLIERS:
                            Db.AddQuery("CSF", "LIST", "NUMBER", "", 0, "2" + value, "2" + value, "");
                            Db.ActivateQuery("LIST");
                            if (!Db.SeekKey("2" + value.Trim()))
                            {
                                ObdalinObject64.Log.Warning("number seek not found");
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        public bool OnlyBooked
        {
            get
            {
                return m_bOnlyBooked;
            }
            set
            {
                m_bOnlyBooked = value;
            }
        }
        public bool WithInvisible
        {
            get
            {
                return m_bWithInvisible;
            }
            set
            {
                m_bWithInvisible = value;
            }
        }
        /// <summary>
        /// Write-only: stores the two bounds taken from value for the current AccountType, then
        /// rebuilds the "LIST" query with the booked and invisible filters; it does not activate
        /// the query, ExportXL2Thread does.
        /// </summary>
        public string Range
        {
            set
            {
                // Writes row m_Type of pScope, so AccountType must be 0 to 2 here or the array
                // access throws.
                this.pScope[m_Type, 0] = Tools.Tools.GetItemFromList(value, 1).Trim();
                this.pScope[m_Type, 1] = Tools.Tools.GetItemFromList(value, 2).Trim();
                Db.sx_SetScope("", "");
                string sfilter;
                // Example: OnlyBooked with year index 2 and WithInvisible false gives "(TOTDEB2<>0
                // .OR. TOTCRE2<>0) .AND. INVISIBLE = False".
                if (OnlyBooked)
                    sfilter = "(TOTDEB" + SocParam.SigIndiceOfYear(0) + "<>0 .OR. TOTCRE" + SocParam.SigIndiceOfYear(0).ToString().Trim() + "<>0)";
                else
                    sfilter = "";
                // The invisible clause is joined with .AND. only when a booked clause exists, so
                // the filter never starts with a dangling operator.
                if (!WithInvisible)
                {
                    if (sfilter.Trim() != "")
                        sfilter = sfilter + " .AND. INVISIBLE = False";
                    else
                        sfilter = " INVISIBLE = False";
                }
                // Each list type reads its own fixed pScope row, so bounds set earlier for another
                // type stay available after AccountType changes.
                switch (AccountType)
                {
                    case (int)ListType.ACCOUNTS:
                        Db.AddQuery("ACF", "LIST", "GLNUMBER" + SocParam.SigIndiceOfYear(0).ToString(), sfilter, 0, "3" + pScope[0, 0], "3" + pScope[0, 1], "");
                        break;
                    case (int)ListType.CUSTOMERS:
                        Db.AddQuery("CSF", "LIST", "NUMBER", sfilter, 0, "1" + pScope[1, 0], "1" + pScope[1, 1], "");
                        break;
                    case (int)ListType.SUPPLIERS:
                        Db.AddQuery("CSF", "LIST", "NUMBER", sfilter, 0, "2" + pScope[2, 0], "2" + pScope[2, 1], "");
                        break;
                    default:
                        break;
                }
            }
        }
        public Application ExcelApp { get => m_ExcelApp; set => m_ExcelApp = value; }

        /// <summary>
        /// Same as ExportXL2 with an empty document name.
        /// </summary>
        public void ExportXL()
        {
            ExportXL2("");
        }


        /// <summary>
        /// Blocks the caller until the export thread ends, calling DoEvents in a busy loop so the
        /// host UI keeps repainting and can take the progress updates.
        /// </summary>
        public void ExportXL2(string docname)
        {
            // Stored in a field because the thread delegate takes no arguments.
            strdocname = docname;
            thread = LoggedThread(ExportXL2Thread);
            try
            {
                thread.Start();
                while (thread.IsAlive == true)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                // Reached only after the thread is no longer alive; the field is then cleared so a
                // later export starts a fresh thread.
                thread.Abort();
                thread = null;
            }
            catch (Exception Ex)
            {

                // Any failure while starting or waiting is only written to the console; the caller
                // gets no exception.
                Console.WriteLine(Ex.Message);
            }
        }

        /// <summary>
        /// Runs on the worker thread and does all Excel work: prepares workbook and sheet, writes
        /// titles and column formats, writes one row per "LIST" record, then autofits, optionally
        /// sorts and adds sums, and finally turns screen updating and automatic calculation back
        /// on.
        /// </summary>
        private void ExportXL2Thread()
        {
            // startingrow is the next row to write; startingrow2 keeps the first row so sort and
            // sum ranges know where the block begins.
            long startingrow, startingrow2, startingcol, i;
            long l_count = 0;
            long expectedvisiblefield = 0;
            string rep67Number = "";
            long reccount;
            // Set once any total column is masked; it then masks every sum cell for users without
            // all-accounts access.
            bool Hidden = false;

            int YearNumber = 0;

            // YearNumber selects which balance formulas apply below; it stays 0 without SocParam,
            // and then SOLDE and REPORT columns stay empty.
            if (SocParam != null)
            {
                YearNumber = SocParam.SigIndiceOfYear(0);
            }

            if (m_ExcelApp == null)
            {
                ObdalinObject64.Log.Error = "No excel object";
                return;
            }

            if (m_Options == null)
            {
                ObdalinObject64.Log.Error = "No option object";

                return;
            }

            // Looks up the account whose GLCENTRAL key is "REP67"; its NUMBER is later matched per
            // record to give that account the Solde67 balance instead of its own totals.
            Db.AddQuery("ACF", "SEEKREP67", "GLCENTRAL" + YearNumber.ToString(), "", 0, "REP67", "REP67", "NO COMMENT");
            Db.ActivateQuery("SEEKREP67");
            Db.MoveTop();
            // When not found rep67Number stays empty, so no account takes the Solde67 branch.
            if (Db.SeekKey("REP67"))
            {
                rep67Number = Db.sx_GetString("NUMBER");
            }

            if (m_ExcelApp == null)
            {
                System.Windows.Forms.MessageBox.Show(LanguageSwitcher.Translate(0, "F"));
                return;
            }

            // The try block only copies the field; oProgressBar ends up null when no callback was
            // set.
            TextBox oProgressBar = null;
            if (m_pObj_callBack != null)
            {
                try
                {
                    oProgressBar = m_pObj_callBack;
                }
                catch
                {
                }
            }

            // Screen updating and calculation are switched off for speed; they are restored only
            // at the normal end of this method, so an exception in between leaves Excel in manual
            // mode.
            m_ExcelApp.ScreenUpdating = false;
            m_ExcelApp.Calculation = XlCalculation.xlCalculationManual;

            Workbooks oBooks = m_ExcelApp.Workbooks;
            // With no open workbook a new one is created with three sheets so ActiveWorkbook below
            // is not null.
            if (oBooks.Count == 0)
            {
                m_ExcelApp.SheetsInNewWorkbook = 3;
                oBooks.Add();
            }
            Workbook oBook_User = m_ExcelApp.ActiveWorkbook;
            Sheets oSheets_User = oBook_User.Sheets;

            // NewSheet adds a sheet, which Excel makes active; otherwise ClearSheet erases the
            // current sheet through ResetSheet.
            if (Options.NewSheet)
            {
                oSheets_User.Add();
            }
            else if (Options.ClearSheet)
            {
                ResetSheet();
            }

            // Guarantees at least two sheets in the workbook.
            if (oSheets_User.Count < 2)
            {
                oSheets_User.Add();
            }

            Range oCell_User;

            // Writing starts at the user's active cell, e.g. C5 gives startingrow 5 and
            // startingcol 3.
            Worksheet oSheet_User = m_ExcelApp.ActiveSheet as Worksheet;
            oCell_User = m_ExcelApp.ActiveCell;
            startingrow2 = startingrow = oCell_User.Row;
            startingcol = oCell_User.Column;

            // "LIST" must have been built by the Range or Number setter beforehand; this only
            // makes it current after the REP67 lookup switched queries.
            Db.ActivateQuery("LIST");

            // Title row: one grey cell per visible field holding the field name, with its caption
            // added as a cell comment; invisible fields take no column.
            if (Options.WithTitle)
            {
                for (int p = 1; p <= m_FieldS.Count; p++)
                {
                    if (m_FieldS.Item(p).Visible == true)
                    {

                        Range oCL = oSheet_User.Cells[startingrow, startingcol + l_count] as Range;
                        oCL.FormulaArray = m_FieldS.Item(p).Name;
                        oCL.Interior.ColorIndex = 15;
                        // AddComment fails when the cell already has a comment; the error is
                        // ignored so the caption is appended to the existing comment text instead.
                        try
                        {
                            oCL.AddComment();
                        }
                        catch
                        {
                        }

                        string strComment = oCL.Comment.Text();
                        oCL.Comment.Text(strComment + m_FieldS.Item(p).Caption);
                        l_count = l_count + 1;
                        Marshal.ReleaseComObject(oCL);
                        oCL = null;
                    }
                }
                // Data rows start under the title row.
                startingrow = startingrow + 1;
            }
            l_count = 0;
            // Sets each visible field's column number format before values are written, so
            // formatted strings and dates are shown with the field's format.
            for (int p = 1; p <= m_FieldS.Count; p++)
            {
                if (m_FieldS.Item(p).Visible == true)
                {
                    Range oCLF = oSheet_User.Columns[startingcol + l_count] as Range;
                    oCLF.NumberFormat = m_FieldS.Item(p).Format;
                    l_count = l_count + 1;
                    Marshal.ReleaseComObject(oCLF);
                }
            }

            Db.MoveTop();
            // Total record count of the selection, shown as the second half of the progress text.
            reccount = Db.SelectionRecCount;
            Range cells = oSheet_User.Cells;
            Range New_selection;
            // One row per record, written in a single COM call per row instead of cell by cell.
            while (!Db.SelectionEof())
            {
                // The row is written from the active column, so startingcol + l_count starts at 0.
                l_count = -startingcol;

                // The row array is sized for all fields, visible or not, and written across
                // startingcol to startingcol + Count - 1.
                object[] Item = new object[m_FieldS.Count];
                Range rngfirstrow = cells[startingrow, startingcol] as Range;
                Range rnglastrow = cells[startingrow, startingcol + m_FieldS.Count - 1] as Range;

                Range range = oSheet_User.Range[rngfirstrow, rnglastrow];

                for (int p = 1; p <= m_FieldS.Count; p++)
                {
                    // Each slot starts as an empty string, so expression fields without a matching
                    // branch below export as blank cells.
                    Item[startingcol + l_count] = "";
                    if (m_FieldS.Item(p).Visible == true)
                    {
                        if (m_FieldS.Item(p).Expression.Trim() == "")
                        {
                            // A null ACF->SECRET counts as false; only secret records seen by a
                            // user without all-accounts access reach the masking branch.
                            if (!IsAccessToAllAccounts && Convert.ToBoolean(Db.GetFieldValue("ACF->SECRET") ?? false))
                            {
                                // Only the debit, credit and currency totals of years 1 and 2 are
                                // masked; other fields of a secret record are still exported.
                                if ((m_FieldS.Item(p).Name == "TOTDEB1") || (m_FieldS.Item(p).Name == "TOTCRE1") || (m_FieldS.Item(p).Name == "TOTDEB2") || (m_FieldS.Item(p).Name == "TOTCRE2") || (m_FieldS.Item(p).Name == "TOTCUR2") || (m_FieldS.Item(p).Name == "TOTCUR1"))
                                {
                                    Hidden = true;
                                    Item[startingcol + l_count] = "***********************";
                                }
                                else
                                {
                                    Item[startingcol + l_count] = Tools.Tools.FormatValueToExcelString(Db.GetFieldValue(m_FieldS.Item(p).Name), FieldS.Item(p).Format);
                                }
                            }
                            else
                            {
                                // LASTREMDAT is exported as the plain string conversion of its
                                // value, bypassing the type handling below.
                                if ((m_FieldS.Item(p).Name == "LASTREMDAT"))
                                {
                                    Item[startingcol + l_count] = Convert.ToString(Db.GetFieldValue(m_FieldS.Item(p).Name));
                                }
                                else
                                {
                                    // Numeric fields go through the field's format string; other
                                    // fields are passed on as DateTime objects or as right-trimmed
                                    // strings.
                                    int o = m_FieldS.Item(p).GetFieldType.CompareTo("Numeric");
                                    if (o == 0)
                                    {
                                        Item[startingcol + l_count] = Tools.Tools.FormatValueToExcelString(Db.GetFieldValue(m_FieldS.Item(p).Name), FieldS.Item(p).Format);
                                    }
                                    else
                                    {
                                        object oValue = Db.GetFieldValue(m_FieldS.Item(p).Name);
                                        // A null value fails this DateTime test, and
                                        // Convert.ToString turns it into an empty string, so null
                                        // fields give empty cells.
                                        if (oValue?.GetType().ToString().ToUpper() != "SYSTEM.DATETIME")
                                        {
                                            Item[startingcol + l_count] = Convert.ToString(oValue).TrimEnd();
                                        }
                                        else
                                        {
                                            Item[startingcol + l_count] = oValue;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            {
                                // Fields with an expression are computed here; only SOLDE and
                                // REPORT are known, any other expression field stays blank.
                                if (m_FieldS.Item(p).Name.Trim() == "SOLDE")
                                {
                                    object oSecret = Db.GetFieldValue("ACF->SECRET");
                                    bool isSecret = false;
                                    if (oSecret != null)
                                    {
                                        isSecret = Convert.ToBoolean(oSecret);
                                    }
                                    // SOLDE is masked for secret records just like the stored
                                    // totals.
                                    if (!IsAccessToAllAccounts && isSecret)
                                    {
                                        Item[startingcol + l_count] = "**********************";
                                    }
                                    else
                                    {
                                        // Year index 1 shows the year-1 balance; year index 2
                                        // needs rules per list type and account class; any other
                                        // index leaves the cell blank.
                                        switch (YearNumber)
                                        {
                                            case 1:
                                                // A failure reading either total is swallowed and
                                                // leaves the cell blank rather than stopping the
                                                // export.
                                                try
                                                {

                                                    double dDebit = Db.GetDoubleValue("TOTDEB1");
                                                    double dCredit = Db.GetDoubleValue("TOTCRE1");
                                                    Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(dDebit - dCredit, FieldS.Item(p).Format);
                                                }
                                                catch { }
                                                break;
                                            case 2:
                                                switch (AccountType)
                                                {
                                                    case (int)ListType.ACCOUNTS:
                                                        // The REP67 account shows the Solde67 sum instead of
                                                        // its own totals, divided by 40.3399 and rounded to
                                                        // two decimals when IsYear1BEFYear2EUR is true.
                                                        if (Db.GetFieldValue("NUMBER").ToString() == rep67Number)
                                                        {
                                                            if (!SocParam.IsYear1BEFYear2EUR)
                                                            {
                                                                Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Solde67, FieldS.Item(p).Format);
                                                            }
                                                            else
                                                            {
                                                                Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Math.Round(Solde67 / 40.3399, 2), FieldS.Item(p).Format);
                                                            }
                                                        }
                                                        else
                                                            if ((Db.GetFieldValue("NUMBER").ToString().Substring(0, 1) == "6") | (Db.GetFieldValue("NUMBER").ToString().Substring(0, 1) == "7"))
                                                            {
                                                                // Accounts whose number starts with 6 or 7 show only
                                                                // the year-2 movement TOTDEB2 - TOTCRE2.
                                                                Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Db.GetDoubleValue("TOTDEB2") - Db.GetDoubleValue("TOTCRE2"), FieldS.Item(p).Format);
                                                            }
                                                            else
                                                            {
                                                                // All other accounts show year 1 plus year 2, e.g.
                                                                // TOTDEB1 100, TOTCRE1 40, TOTDEB2 30, TOTCRE2 10
                                                                // gives 60 + 20 = 80.
                                                                if (!SocParam.IsYear1BEFYear2EUR)
                                                                {
                                                                    Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1") + (Db.GetDoubleValue("TOTDEB2") - Db.GetDoubleValue("TOTCRE2")), FieldS.Item(p).Format);
                                                                }
                                                                else
                                                                {
                                                                    // With IsYear1BEFYear2EUR only the year-1 part is
                                                                    // divided by 40.3399 and rounded to two decimals
                                                                    // before the year-2 movement is added.
                                                                    Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Math.Round((Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1")) / 40.3399, 2) + (Db.GetDoubleValue("TOTDEB2") - Db.GetDoubleValue("TOTCRE2")), FieldS.Item(p).Format);
                                                                }
                                                            }
                                                        break;
                                                    // Customers and suppliers always take the cumulative
                                                    // two-year balance, with the same year-1 conversion.
                                                    case (int)ListType.CUSTOMERS:
                                                    case (int)ListType.SUPPLIERS:
                                                        if (!SocParam.IsYear1BEFYear2EUR)
                                                        {
                                                            Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1") + (Db.GetDoubleValue("TOTDEB2") - Db.GetDoubleValue("TOTCRE2")), FieldS.Item(p).Format);
                                                        }
                                                        else
                                                        {
                                                            Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Math.Round((Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1")) / 40.3399, 2) + (Db.GetDoubleValue("TOTDEB2") - Db.GetDoubleValue("TOTCRE2")), FieldS.Item(p).Format);
                                                        }
                                                        break;
                                                }
                                                break;


                                            default:
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // REPORT is the balance brought forward: "0" in year index 1
                                    // and the year-1 balance in year index 2, converted like SOLDE
                                    // when IsYear1BEFYear2EUR holds.
                                    if (m_FieldS.Item(p).Name.Trim() == "REPORT")
                                    {
                                        if (!IsAccessToAllAccounts && Convert.ToBoolean(Db.GetFieldValue("ACF->SECRET") ?? false))
                                        {
                                            Item[startingcol + l_count] = "*******************";
                                        }
                                        else
                                        {
                                            switch (YearNumber)
                                            {
                                                case 1:
                                                    Item[startingcol + l_count] = "0";
                                                    break;
                                                case 2:
                                                    if (!SocParam.IsYear1BEFYear2EUR)
                                                    {
                                                        Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1"), FieldS.Item(p).Format);
                                                    }
                                                    else
                                                    {
                                                        Item[startingcol + l_count] = Tools.Tools.FormatDecimalToExcelString(Math.Round((Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1")) / 40.3399, 2), FieldS.Item(p).Format);
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        l_count = l_count + 1;
                    }
                }
                // Writes the whole row array into the row range in one call.
                range.set_Value(System.Type.Missing, Item);

                Db.MoveNext();
                startingrow = startingrow + 1;

                // Each per-row COM range is released at once so thousands of rows do not pile up
                // references held open in Excel.
                Marshal.ReleaseComObject(range);
                range = null;
                Marshal.ReleaseComObject(rnglastrow);
                rnglastrow = null;
                Marshal.ReleaseComObject(rngfirstrow);
                rngfirstrow = null;
                // The test uses the sheet row number, not a record count, so with a start row of 5
                // progress first appears at row 100 after 95 records.
                if (startingrow % 100 == 0) // refresh progess bar after 100 record
                {
                    if (oProgressBar != null)
                        oProgressBar.Text = startingrow.ToString() + ";" + reccount.ToString();
                    // Cancellation is only checked at these same points, so up to 99 more rows can
                    // be written after m_pCancelProcess is set.
                    if (m_pCancelProcess)
                        break;
                }
            }

            // size column
            l_count = 0;
            // Walks the visible fields again so each column index matches the one used for the
            // data.
            for (int p = 1; p <= m_FieldS.Count; p++)
            {
                if (m_FieldS.Item(p).Visible == true)
                {
                    Range oSheetC = oSheet_User.Columns[startingcol + l_count] as Range;
                    if (oSheetC != null)
                    {
                        // VATNUMBER is left-aligned; numeric fields are right-aligned, then each
                        // column is fit to its content.
                        if (m_FieldS.Item(p).Name == "VATNUMBER")
                        {
                            oSheetC.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                        }
                        int o = m_FieldS.Item(p).GetFieldType.CompareTo("Numeric");
                        if (o == 0)
                        {
                            oSheetC.HorizontalAlignment = XlHAlign.xlHAlignRight;
                        }
                        oSheetC.AutoFit();
                        Marshal.ReleaseComObject(oSheetC);
                        oSheetC = null;
                    }
                    l_count = l_count + 1;
                }
            }
            // The sort range runs from the first data row, past the title row, to startingrow,
            // which is already one row past the last record.
            if (nSortOrder > 0)
            {
                if (m_Options.WithTitle)
                    startingrow2 = startingrow2 + 1;
                Range oCr = cells[startingrow2, startingcol] as Range;
                Range oCu = cells[startingrow, startingcol + l_count] as Range;
                Range oRg = oSheet_User.Range[oCr, oCu];
                // nSortOrder picks the sort key column within that range, so 1 is the first
                // exported column.
                dynamic sortKey = oRg.Columns.Item[nSortOrder];
                // Ascending, no header row and column-wise; the other keys are left empty.
                oRg.Sort(sortKey, XlSortOrder.xlAscending, System.Type.Missing, System.Type.Missing, XlSortOrder.xlAscending, System.Type.Missing, XlSortOrder.xlAscending, XlYesNoGuess.xlNo, System.Type.Missing, System.Type.Missing, XlSortOrientation.xlSortColumns, XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);
                Marshal.ReleaseComObject(oRg);
                oRg = null;
                Marshal.ReleaseComObject(oCr);
                oRg = null;
                Marshal.ReleaseComObject(oCu);
                oRg = null;
            }
            // Sum cells follow the visible-column order, starting at the first exported column.
            expectedvisiblefield = startingcol;
            if (nCalcSum == true)
            {
                for (int p = 1; p <= m_FieldS.Count; p++)
                {
                    if (m_FieldS.Item(p).Visible == true)
                    {
                        // Only integer ("I") or numeric ("N") database fields and the computed
                        // REPORT and SOLDE columns get a sum.
                        if (Db.sx_FieldType(m_FieldS.Item(p).Name) == "I" || Db.sx_FieldType(m_FieldS.Item(p).Name) == "N" || m_FieldS.Item(p).Name.Trim() == "REPORT" || m_FieldS.Item(p).Name.Trim() == "SOLDE")
                        {
                            // Placed at startingrow + 1, leaving one empty row under the data.
                            Range oCp = oSheet_User.Cells[startingrow + 1, expectedvisiblefield] as Range;
                            if (IsAccessToAllAccounts == true || !Hidden)
                            {
                                // R1C1 style, e.g. startingrow2 5, startingrow 20 and column 3
                                // give "=SUM(R5C3:R20C3)" in row 21.
                                oCp.FormulaArray = "=SUM(R" + startingrow2.ToString() + "C" + expectedvisiblefield.ToString() + ":R" + startingrow.ToString() + "C" + expectedvisiblefield.ToString() + ")";
                                oCp.Interior.ColorIndex = 15;
                            }
                            else
                            {
                                oCp.FormulaArray = "*********************";
                                oCp.Interior.ColorIndex = 15;
                            }
                            Marshal.ReleaseComObject(oCp);
                            oCp = null;
                        }
                        expectedvisiblefield = expectedvisiblefield + 1;
                    }
                }
            }
            // Restores the Excel state switched off at the start, then releases the remaining COM
            // references so Excel can close once the host lets go of it.
            m_ExcelApp.ScreenUpdating = true;
            m_ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;
            Marshal.ReleaseComObject(cells);
            cells = null;
            Marshal.ReleaseComObject(oCell_User);
            oCell_User = null;
            Marshal.ReleaseComObject(oSheet_User);
            oSheet_User = null;
            Marshal.ReleaseComObject(oSheets_User);
            oSheets_User = null;
            Marshal.ReleaseComObject(oBook_User);
            oBook_User = null;
            Marshal.ReleaseComObject(oBooks);
            oBooks = null;
        }

        /// <summary>
        /// Sums TOTDEB1 - TOTCRE1 over accounts keyed from "36" to "37" on the current year's
        /// GLNUMBER index; it is read in the middle of the "LIST" loop, so it must put the cursor
        /// back.
        /// </summary>
        double Solde67
        {
            get
            {
                int currentrecord;
                double dRet = 0;
                // The record number is saved before the query switch and restored after
                // reactivating "LIST", so the export loop carries on at the same record.
                currentrecord = Db.RecNo();
                // Rebuilds the "UPD67" query on every read, once per REP67 row in the export.
                Db.AddQuery("ACF", "UPD67", "GLNUMBER" + SocParam.SigIndiceOfYear(0).ToString(), "", 0, "36", "37", "NO COMMENT");
                Db.ActivateQuery("UPD67");
                Db.MoveTop();
                while (!Db.SelectionEof())
                {
                    dRet += Db.GetDoubleValue("TOTDEB1") - Db.GetDoubleValue("TOTCRE1");
                    Db.MoveNext();
                }
                Db.ActivateQuery("LIST");
                Db.MoveAbsolute(currentrecord);
                return dRet;
            }
        }

        /// <summary>
        /// Erases content and formats of the active sheet through Options while keeping its name,
        /// with Excel alerts turned off so no confirmation dialog blocks the call.
        /// </summary>
        public void ResetSheet()
        {
            if (m_ExcelApp == null)
            {
                ObdalinObject64.Log.Error = "No Excel object";
                return;
            }
            // Alerts are switched back on only at the normal end, so an exception in between
            // leaves them off.
            m_ExcelApp.DisplayAlerts = false;
            string sh;
            Window oWnd = m_ExcelApp.ActiveWindow;
            Worksheet oSheet = oWnd.ActiveSheet as Worksheet;
            Workbook oBook = m_ExcelApp.ActiveWorkbook;
            Sheets oSheets = m_ExcelApp.ActiveWorkbook.Sheets;
            // The name is saved before the erase and written back after it, so the sheet keeps its
            // name whatever EraseContentAndFormatSheet does.
            sh = oSheet.Name;
            oSheet.Select();
            if (oSheets.Count > 0)
            {
                // Requires m_Options to be set; with a null Options this call throws, unlike the
                // Excel check above.
                m_Options.EraseContentAndFormatSheet(m_ExcelApp);
            }
            oSheet.Name = sh;
            m_ExcelApp.DisplayAlerts = true;
            Marshal.ReleaseComObject(oSheets);
            oSheets = null;
            Marshal.ReleaseComObject(oBook);
            oBook = null;
            Marshal.ReleaseComObject(oSheet);
            oSheet = null;
            Marshal.ReleaseComObject(oWnd);
            oWnd = null;
        }

        /// <summary>
        /// Reads one field of the current record by name from the table of the current AccountType
        /// (CSF for customers and suppliers, ACF for accounts); an unknown type or a null value
        /// gives an empty string.
        /// </summary>
        public string fieldvalue(string FieldNameorNum)
        {
            string strFieldname = "";
            strFieldname = FieldNameorNum;
            string TableName = "";
            switch (AccountType)
            {
                case (int)ListType.CUSTOMERS:
                    TableName = "CSF";
                    break;
                case (int)ListType.SUPPLIERS:
                    TableName = "CSF";
                    break;
                case (int)ListType.ACCOUNTS:
                    TableName = "ACF";
                    break;
                default:
                    break;
            }
            if (TableName != "")
            {
                // Switches Db to the table's alias before reading, which changes the alias later
                // Db calls work on.
                Db.ActivateAlias(TableName);
                object o = Db.GetFieldValue(strFieldname);
                if (o != null)
                    return o.ToString();
            }
            return "";
        }

        /// <summary>
        /// Same as the string overload but takes a one-based position in the field list and reads
        /// that field's name first.
        /// </summary>
        public string fieldvalue(int FieldNameorNum)
        {
            string strFieldname = "";
            int iIndex = 0;
            iIndex = FieldNameorNum;
            // The index is passed straight to Item, so an out-of-range position fails there before
            // any table is chosen.
            strFieldname = m_FieldS.Item(iIndex).Name;
            string TableName = "";
            switch (AccountType)
            {
                case (int)ListType.CUSTOMERS:
                    TableName = "CSF";
                    break;
                case (int)ListType.SUPPLIERS:
                    TableName = "CSF";
                    break;
                case (int)ListType.ACCOUNTS:
                    TableName = "ACF";
                    break;
                default:
                    break;
            }
            if (TableName != "")
            {
                Db.ActivateAlias(TableName);
                object o = Db.GetFieldValue(strFieldname);
                if (o != null)
                    return o.ToString();
            }
            return "";
        }
    }
}
