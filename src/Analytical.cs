/*
 * Exports analytic sections and their entries from the database into an Excel worksheet through
 * COM, and also reads single fields of one chosen section. The caller first sets the properties:
 * Type, then ThePeriodRange and Range, the plan, periods, ExcelApp and Options. ExportXL2 or
 * ExportBalAna2 then starts a worker thread and pumps Windows messages until it ends. The worker
 * walks the sections in the Range bounds and, for each, the entries in a key range built from
 * section, book year and periods, writing one row per entry or one balance row per section.
 * CancelOperation shares a cancel flag with the worker, and fieldvalue reads from the query that
 * DetermineSection sets up.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Media;
using System.Runtime.InteropServices;

namespace SolnoMex
{
    /// <summary>
    /// The fixed Guid gives the COM class a stable identity, and ComVisible exposes its public
    /// members to COM clients such as the VBA side whose Forms TextBox receives progress.
    /// </summary>
    [Guid("a5ddf3d7-3930-409d-bfeb-f679e2b418a8")]
    [ComVisible(true)] 
	/// <summary>
	/// The class <c>Analytical</c> manage the analytic sections.
	/// </summary>
	public class Analytical : Classes.Inner_Object.Data, IAnalytical
    {
        /// <summary>
        /// Section bounds per search Type: the row is Type (0 to 3) and column 0 holds the lower
        /// and column 1 the upper section code. The Range setter fills them and both exports read
        /// them to bound the section query.
        /// </summary>
        string[,] pScope    = new string [4,2];
        /// <summary>
        /// Lower and upper account bounds taken from ThePeriodRange, used only to build Filter.
        /// </summary>
        string[] pRange     = new string[2];
        string m_ThePeriodRange = "";
        string m_strPlanCode   = "";
        /// <summary>
        /// Two-character period codes appended to entry keys; the setters left-pad them with zeros.
        /// </summary>
        string m_strPeriodStart = "", m_strPeriodEnd = "";

        /// <summary>
        /// Book year code placed between section key and period in entry keys; it is empty when
        /// AllBookyear is set, so the key range then covers every year.
        /// </summary>
        string pBookYear = "";
        string strLanguage = "E";
        protected Microsoft.Vbe.Interop.Forms.TextBox m_pObj_callBack = null;
        bool m_bAnaOnlyBooked;
        /// <summary>
        /// Filter expression passed to the entry query. It is empty unless both account bounds were
        /// given when Range was last set.
        /// </summary>
        string Filter;
        bool m_bAllBookyear;
        Microsoft.Office.Interop.Excel.Application m_ExcelApp;
        Options m_Options;
        /// <summary>
        /// Next worksheet row to write, shared by both exports and reset at the start of each.
        /// </summary>
        int currentRow;
        /// <summary>
        /// Period bounds copied from ExportBalAna2 arguments so the parameterless worker method can
        /// read them.
        /// </summary>
        string m_Deb_per;
        string m_End_per;
        string m_strNumber;
        string m_docname;
        /// <summary>
        /// Wraps the inherited thread field so CancelOperation can wait on whichever export thread
        /// was started last.
        /// </summary>
        Thread MyThread { get => m_TLaunchExport; set => m_TLaunchExport = value; }

        /// <summary>
        /// The text box receives progress as "sectionsDone;sectionCount" from ExportXL2Thread while
        /// it runs.
        /// </summary>
        public void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject)
        {
            m_pObj_callBack = CallbackObject;
        }
        /// <summary>
        /// Raises the cancel flag read by the worker loops, then pumps messages until the worker
        /// exits. The worker only checks the flag at its progress points, so this can block until
        /// the next check or the end of the export.
        /// </summary>
        public void CancelOperation()
        {
            m_pCancelProcess = true;

            if (MyThread != null)
            {
                while (MyThread.IsAlive)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }
		///<summary> Do we take all books or only booked </summary> 
		public bool OnlyBooked
        {
            get { return m_bAnaOnlyBooked; }
            set { m_bAnaOnlyBooked = value; }
        }

		///<summary> Number Of analytic section </summary> 
        public string Number
        {
            get { return m_strNumber; }
            set { m_strNumber = value; }
        }

		///<summary> The section will be seached on all tree or on all chart of accounts Object </summary> 
        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        ///<summary> Select all accounts between given periods </summary>
        public string ThePeriodRange
        {
            get { return m_ThePeriodRange; }
            set { m_ThePeriodRange = value; }
        }
        ///<summary>Determine the plan the query is derterminig </summary>
        public int DeterminePlan
        {
            // Write-only. The text form is prefixed to section keys and appended to "GLANA" to
            // pick the entry index; for example 2 gives keys starting "2" and index "GLANA2".
            set { m_strPlanCode = value.ToString(); }
        }
        ///<summary> Books starting period </summary>
        public string PeriodStart
        {
            get { return m_strPeriodStart; }
            set
            {
                // Padding example: "3" becomes "03" and "12" stays. Null and "" are stored
                // unchanged, so an empty period adds nothing to the entry key.
                m_strPeriodStart = value;
                if (m_strPeriodStart != null)
                {
                    if (!(value == ""))
                    {
                        for (int i = m_strPeriodStart.Length; i < 2; i++)
                            m_strPeriodStart = "0" + m_strPeriodStart;
                    }
                }
            }
        }

		///<summary> Books ending period </summary> 
        public string periodEnd
        {
            get { return m_strPeriodEnd; }
            set
            {
                // Same padding as PeriodStart: "7" becomes "07".
                m_strPeriodEnd = value;
                if (m_strPeriodEnd != null)
                {
                    if (!(value == ""))
                    {
                        for (int i = m_strPeriodEnd.Length; i < 2; i++)
                            m_strPeriodEnd = "0" + m_strPeriodEnd;
                    }
                }
            }
        }

		///<summary> To take all book years </summary> 
        public bool AllBookyear
        {
            get { return m_bAllBookyear; }
            set { m_bAllBookyear = value; }
        }

		///<summary> EXCEL object </summary> 
        public Microsoft.Office.Interop.Excel.Application ExcelApp
        {
            get { return m_ExcelApp; }
            set { m_ExcelApp = value; }
        }

		///<summary> OPTIONS object </summary> 
        public Options Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        ///<summary> TB language </summary>
        public string Language
        {
            get { return strLanguage; }
            set { strLanguage = value; }
        }

		///<summary> the selection of sections </summary> 
        public string Range
        {
            // Type must be set before Range, since it picks the pScope row and a value outside 0
            // to 3 throws. ThePeriodRange must also be set first, because Filter is rebuilt here
            // from its current value.
            set
            {
                pScope[Type, 0] = Tools.Tools.GetItemFromList(value, 1).Trim();
                pScope[Type, 1] = Tools.Tools.GetItemFromList(value, 2).Trim();

                pRange[0] = Tools.Tools.GetItemFromList(ThePeriodRange, 1);
                pRange[1] = Tools.Tools.GetItemFromList(ThePeriodRange, 2);
                // Both account bounds must be non-blank; with one missing, Filter is cleared and
                // entries are not limited by account.
                if (pRange[0].Trim() != "" && pRange[1].Trim() != "")
                    Filter = "ACCOUNTGL>='" + pRange[0] + "' .AND. ACCOUNTGL<='" + pRange[1] + "'";
                else
                    Filter = "";
            }
        }

        ///<summary> return the bjectanalytics </summary> 
        public Analytical Item(string Range)
        {
            return null;
        }

        ///<summary> create the export in Excel and display it </summary> 
        public void ExportXL() { ExportXL2(""); }

        ///<summary> Shows the view in your excel sheet </summary>
        public void ExportXL2(string docname) 
        {
            m_docname = docname;
            // The export runs on its own thread while this thread pumps messages, so the form
            // showing progress keeps repainting.
            MyThread = new System.Threading.Thread(new System.Threading.ThreadStart(ExportXL2Thread));
            try
            {
                MyThread.Start();

                // The wait lasts until the thread has ended, also while it is blocked in a call
                // to Excel.
                while (MyThread.IsAlive)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (System.Exception ex)
            {
                // Only errors raised by Start or the wait loop on this thread reach this catch; an
                // exception inside ExportXL2Thread is raised on the worker thread.
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Writes one row per analytic entry: section code, section name, then one column per
        /// visible field. Headers sit three rows below the anchor cell and data starts one row
        /// lower. For example, with active cell B5, the company line is in B5, the book year in B6,
        /// headers in row 8 from column B, dynamic columns from D, and data from row 9.
        /// </summary>
        void ExportXL2Thread() 
        {
            
            int i, j;
            string sectionKey="", strTitle;
            decimal entryAmount;
            bool proceed;
            int anchorColumn = 0;
            int anchorRow = 0;
            int cols2header = 0;
            Microsoft.Vbe.Interop.Forms.TextBox frm = null;

            #region ctrl
            // Each missing dependency logs an error and returns before Excel settings are changed,
            // so nothing needs restoring on these paths.
            if (m_ExcelApp == null)
            {
                MessageBox.Show(LanguageSwitcher.Translate(0, strLanguage));
                ObdalinObject64.Log.Error = "No excel object";
                return;
            }
            if (m_Options == null)
            {
                ObdalinObject64.Log.Error = "No option object";
                return;
            }
            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No Db object";
                return;
            }
            if (FieldS == null)
            {
                ObdalinObject64.Log.Error = "No fields object";
                return;
            }
            if (SocParam == null)
            {
                ObdalinObject64.Log.Error = "No SocParam object";
                return;
            }
            
            #endregion

            // With no open workbook there is no active sheet to write to, so one is created first.
            if (m_ExcelApp.Workbooks.Count == 0)
            {
                m_ExcelApp.SheetsInNewWorkbook = 2;
                m_ExcelApp.Workbooks.Add(System.Type.Missing);
            }
            if (m_pObj_callBack != null)
            {
                try
                {
                    frm = m_pObj_callBack;
                }
                catch
                { }
            }
            // A new sheet keeps the anchor at A1 through the zero defaults below; otherwise output
            // starts at the active cell, after an optional clear of the sheet.
            if (m_Options.NewSheet)
                m_ExcelApp.Sheets.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            else
            {
                if (Options.ClearSheet)
                    Options.EraseContentAndFormatSheet(m_ExcelApp);
                anchorRow = m_ExcelApp.ActiveWindow.ActiveCell.Row;
                anchorColumn = m_ExcelApp.ActiveWindow.ActiveCell.Column;
            }
            if (anchorRow == 0)
                anchorRow = 1;
            if (anchorColumn == 0)
                anchorColumn = 1;
            Microsoft.Office.Interop.Excel.Worksheet oWs; oWs = (Microsoft.Office.Interop.Excel.Worksheet)m_ExcelApp.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range     oRng; oRng = oWs.Cells[1, 1];
            string oldCellFormat = oRng.NumberFormat;
            currentRow = 0;
            cols2header = anchorColumn + 2; //  position of first dynamic colun input after fixed (ACCOUNT, NAME) columns  

            // Alerts, screen updates and recalculation stay off while cells are written one row at
            // a time, and are switched back on at the end.
            m_ExcelApp.DisplayAlerts = false;
            m_ExcelApp.ScreenUpdating = false;
            m_ExcelApp.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual;
            // The header row has ACCOUNT and NAME in the two fixed columns, then one gray cell per
            // visible field in FieldS order, matching the order used for data rows.
            if (Options.WithTitle)
            {
                //First showing fixed titles: ACCOUNT, NAME
                Microsoft.Office.Interop.Excel.Range titleCell = oWs.Cells[(anchorRow + 3), anchorColumn] as Microsoft.Office.Interop.Excel.Range;
                titleCell.FormulaArray = "ACCOUNT";
                titleCell.Interior.ColorIndex = 15;
                titleCell = oWs.Cells[(anchorRow + 3), anchorColumn+1] as Microsoft.Office.Interop.Excel.Range;
                titleCell.FormulaArray = "NAME";
                titleCell.Interior.ColorIndex = 15;

                //Now showing the dynamic titles
                for (i = 1; i <= FieldS.Count; i++)
                {
                    if (FieldS.Item(i).Visible)
                    {
                        strTitle = FieldS.Item(i).Name;
                        // Only the first six characters are compared, so "ZONANA3" is treated as
                        // "ZONANA" and shows its caption with the full name in brackets.
                        if (strTitle.Length > 6)
                            strTitle = strTitle.Substring(0, 6);
                        if (strTitle == "ZONANA")
                        {
                            Marshal.ReleaseComObject(titleCell);
                            titleCell = oWs.Cells[(anchorRow + 3), cols2header] as Microsoft.Office.Interop.Excel.Range;
                            titleCell.FormulaArray = FieldS.Item(i).Caption + "(" + FieldS.Item(i).Name + ")";
                        }
                        else
                        {
                            Marshal.ReleaseComObject(titleCell);
                            titleCell = oWs.Cells[(anchorRow + 3), cols2header] as Microsoft.Office.Interop.Excel.Range;
                            titleCell.FormulaArray = FieldS.Item(i).Name;
                            try
                            {
                                // AddComment throws when the cell already has a comment; the error
                                // is ignored and the caption is appended to the existing comment
                                // text instead.
                                titleCell.AddComment();
                            }
                            catch
                            {
                            }
                            titleCell.Comment.Text(titleCell.Comment.Text().ToString() + m_FieldS.Item(i).Caption);
                        }
                        titleCell.Interior.ColorIndex = 15;
                        cols2header++;
                    }
                }
                Marshal.ReleaseComObject(titleCell);
            }
            //
            // setting format of account and name column as text
            //
            Microsoft.Office.Interop.Excel.Range oRng1 = oWs.Columns[anchorColumn, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
            // Text format keeps section codes and names from being converted by Excel into numbers
            // or dates.
            oRng1.NumberFormat = "@";
            Marshal.ReleaseComObject(oRng1);
            oRng1 = oWs.Columns[anchorColumn + 1, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
            oRng1.NumberFormat = "@";
            Marshal.ReleaseComObject(oRng1);

            cols2header = anchorColumn + 2;
            // First pass sets each visible field column's number format before data is written;
            // DATE, OLDDATE and PERIOD are right-aligned.
            for (i = 1; i <= FieldS.Count; i++)
            {
                if (FieldS.Item(i).Visible)
                {
                    oRng1 = oWs.Columns[cols2header, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
                    oRng1.NumberFormat = FieldS.Item(i).Format;
                    if (FieldS.Item(i).Name == "DATE" || FieldS.Item(i).Name == "OLDDATE" || FieldS.Item(i).Name == "PERIOD")
                    {
                        oRng1.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;
                    }
                    oRng1.AutoFit();
                    Marshal.ReleaseComObject(oRng1);
                    cols2header++;
                }
            }

            cols2header = anchorColumn + 2;
            // Data starts one row below the header row at anchorRow + 3.
            currentRow = anchorRow + 4;

            proceed = false;

            // Section key range is plan code plus uppercased scope bounds; for plan "1" and scope
            // "a100" to "a199" it is "1A100" to "1A199".
            Db.AddQuery("ANF", "BROWSEANF", "NUMBER", "", 0, m_strPlanCode + pScope[Type, 0].ToUpper(), m_strPlanCode + pScope[Type, 1].ToUpper(), "NO COMMENT");
            Db.ActivateQuery("BROWSEANF");
            Db.MoveTop();
            //#####################################Adapt for when more than one book year is open ##################################
            if (AllBookyear)
            {
                // Clearing these also clears the caller's periods, so they stay empty for later
                // exports until set again.
                PeriodStart = ""; periodEnd = ""; pBookYear = "";
            }
            else
                pBookYear = Tools.Tools.ValYear(SocParam.CurrentBookYearNum);
            //########################################################################################################################

            int planNumber = 0;
            try
            {
                // A plan code that is not a number leaves planNumber at 0.
                planNumber = Convert.ToInt32(m_strPlanCode);
            }
            catch
            {
            }
            string sectionLengthText = SocParam.AnalyticalSectionLength(planNumber);
            int SectionLength = 0;
            try
            {
                // A section length that is not a number leaves SectionLength at 0.
                SectionLength = Convert.ToInt32(sectionLengthText);
            }
            catch
            {
            }
            // The section number is passed through InsertCharInString with a space and the section
            // length, and that form serves both as entry key prefix and as the first output
            // column.
            sectionKey = Tools.Tools.InsertCharInString(Db.sx_GetString("NUMBER"), ' ', SectionLength);
            strTitle = Db.sx_GetString("NAME1");

            // Total sections selected, used as the denominator of the progress text.
            int sectionCount = Db.SelectionRecCount;
            int sectionsDone = 0;
            // The Cells collection is fetched once and released after the loop, not once per row.
            Microsoft.Office.Interop.Excel.Range oCells = oWs.Cells;

            while (!Db.SelectionEof())
            {
                // Entry keys run from section + year + start period to section + year + end
                // period. With all three parts empty except the section, every entry of that
                // section falls in range.
                Db.AddQuery("ANT", "BROWSEANT", "GLANA" + m_strPlanCode, Filter, 0, sectionKey + pBookYear + PeriodStart, sectionKey + pBookYear + periodEnd, "");
                Db.ActivateQuery("BROWSEANT");
                Db.MoveTop();

                while (!Db.SelectionEof())
                {
                    // The array holds two fixed columns plus one slot per field. Slots are filled
                    // only for visible fields, so trailing slots stay null and the target range
                    // always spans FieldS.Count + 2 columns from the start column.
                    object[] oArray = new object[m_FieldS.Count + 2];
                    Microsoft.Office.Interop.Excel.Range oFRng = oCells[currentRow, anchorColumn] as Microsoft.Office.Interop.Excel.Range;
                    Microsoft.Office.Interop.Excel.Range oTRng = oCells[currentRow, (m_FieldS.Count + anchorColumn + 1)] as Microsoft.Office.Interop.Excel.Range;
                    Microsoft.Office.Interop.Excel.Range oRange = oWs.Range[oFRng, oTRng];
                    oArray[0] = sectionKey.Trim();
                    oArray[1] = strTitle.Trim();
                    // Marks that at least one entry row has been written.
                    proceed = true;
                    // Here cols2header is an index into oArray, starting after the two fixed
                    // slots, not a sheet column.
                    cols2header = 2;
                    for (i = 1; i <= FieldS.Count; i++)
                    {
                        entryAmount = 0;
                        // Blank default, so a visible field whose read fails shows an empty cell.
                        oArray[cols2header] = "";
                        if (FieldS.Item(i).Visible)
                        {
                            // These names read the base field without its final "1" (AMOUNT1 reads
                            // AMOUNT) and keep only positive amounts: 45.5 gives 45.5, -45.5 gives
                            // 0.
                            if (FieldS.Item(i).Name == "AMOUNT1" || FieldS.Item(i).Name == "ANOUNTEUR1")
                            {
                                string strName = FieldS.Item(i).Name.Substring(0, FieldS.Item(i).Name.Length - 1);
                                object one = Db.GetFieldValue(strName);
                                try
                                {
                                    // The cast requires the boxed value to be a double; any other
                                    // type throws, is ignored, and leaves 0.
                                    if (one != null) entryAmount = Convert.ToDecimal((double)one);
                                }
                                catch
                                {
                                }
                                oArray[cols2header] = (entryAmount > 0 ? Math.Abs(entryAmount) : 0);
                            }
                            else if (FieldS.Item(i).Name == "AMOUNT" || FieldS.Item(i).Name == "ANOUNTEUR")
                            {
                                object one = Db.GetFieldValue(FieldS.Item(i).Name);
                                try
                                {
                                    if (one != null) entryAmount = Convert.ToDecimal((double)one);
                                }
                                catch
                                {
                                }
                                // The plain amount fields are written signed, so a -30 entry shows
                                // -30.
                                oArray[cols2header] = entryAmount;
                            }
                            else if (FieldS.Item(i).Name == "DATE" || FieldS.Item(i).Name == "OLDDATE")
                            {
                                // Dates are written as returned by the database; a failed or null
                                // read leaves the blank default.
                                try
                                {
                                    object dateValue = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (dateValue != null)
                                    {
                                        oArray[cols2header] = dateValue;
                                    }
                                }
                                catch
                                { }
                            }
                            else
                            {
                                object one = Db.GetFieldValue(FieldS.Item(i).Name);
                                if (one != null)
                                {
                                    if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                    {
                                        oArray[cols2header] = one;
                                    }
                                    else
                                    {
                                        oArray[cols2header] = one;
                                    }
                                }
                            }
                            cols2header++;
                        }
                    }
                    try
                    {
                        // One COM call writes the whole row; a failure is logged and the export
                        // goes on with the next entry.
                        oRange.set_Value(System.Type.Missing, oArray);

                    }
                    catch (COMException e)
                    {
                        ObdalinObject64.Log.Error = string.Format ("Cannot put line in excel {0}",e.Message);
                    }
                    // Releasing each per-row Range right away keeps COM references from growing
                    // with the number of rows.
                    Marshal.ReleaseComObject(oFRng); oFRng = null;
                    Marshal.ReleaseComObject(oTRng); oTRng = null;
                    Marshal.ReleaseComObject(oRange); oRange = null;
                    // Advances the entry cursor, since the entry query is still the active one.
                    Db.MoveNext();
                    currentRow++;

                    #region UpdateProgression
                    // Update the progression of it is time
                    if (currentRow % 150 == 0)
                    {
                        // Progress is posted when currentRow hits a multiple of 150, e.g. rows
                        // 150, 300, 450.
                        if (frm != null)
                            frm.Text = sectionsDone.ToString() + ";" + sectionCount.ToString();
                        // Leaves only the entry loop; the check after the loop then ends the
                        // section loop too.
                        if (m_pCancelProcess)
                            break;
                    }
                    #endregion

                }
                if (m_pCancelProcess)
                    break;
                // Switches back to the section alias so MoveNext steps to the next section, not
                // the next entry.
                Db.ActivateAlias("ANF");
                Db.MoveNext();
                sectionsDone = sectionsDone + 1;

                //##################################################Section length for plan tobe used for analysis#############
                sectionKey = Tools.Tools.InsertCharInString(Db.sx_GetString("NUMBER"), ' ', SectionLength);
                strTitle = Db.sx_GetString("NAME1");

                #region UpdateProgression
                // Update the progression of it is time
                if (currentRow % 150 == 0)
                {
                    // Same progress point as in the entry loop, reached after a section ends on a
                    // multiple of 150.
                    if (frm != null)
                        frm.Text = sectionsDone.ToString() + ";" + sectionCount.ToString();
                    if (m_pCancelProcess)
                        break;
                }
                #endregion

                // Once any entry is written proceed stays true, so only empty sections before the
                // first entry each leave a blank row.
                if (!proceed)
                    currentRow++;
            }
            Marshal.ReleaseComObject(oCells);

            // Second pass on the filled columns: it reapplies non-empty formats, right-aligns
            // dates and numeric fields, and autofits to the written data.
            cols2header = anchorColumn + 2;
            for (j = 1; j <= FieldS.Count; j++)
            {
                if (FieldS.Item(j).Visible)
                {
                    Microsoft.Office.Interop.Excel.Range oRng2 = oWs.Columns[cols2header, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
                    // Widens the range to whole columns before formatting.
                    oRng2 = oRng2.EntireColumn;
                    FieldDef columnDef = FieldS.Item(j);
                    if (columnDef.Format != "")
                    {
                        oRng2.NumberFormat = columnDef.Format;
                    }
                    if (FieldS.Item(j).Name == "DATE" || FieldS.Item(j).Name == "OLDDATE" || FieldS.Item(j).GetFieldType.CompareTo("Numeric") == 0)
                    {
                        oRng2.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;
                    }
                    oRng2.AutoFit();
                    Marshal.ReleaseComObject(oRng2); oRng2 = null;
                    cols2header++;
                }
            }
            string sheetName = LanguageSwitcher.Translate(1090, strLanguage) + " " +
                       LanguageSwitcher.Translate(1080, strLanguage) + " " +
                       System.DateTime.Now.ToString("hh mm ss");
            // Excel limits a sheet name to 31 characters. The title is cut, not the time at its
            // end, so that repeated exports get different names.
            if (sheetName.Length > 31)
                sheetName = sheetName.Remove(22, sheetName.Length - 31);
            // Example: a 40-character name loses nine characters from index 22, ending at 31 with
            // the trailing " hh mm ss" kept; hh is the 12-hour hour.
            oWs.Name = sheetName;
            // Company name goes in the anchor cell and book year name one row below, above the
            // headers at anchorRow + 3.
            oWs.Cells[anchorRow, anchorColumn].FormulaArray = LanguageSwitcher.Translate(1040, strLanguage) + SocParam.SocName;

            Microsoft.Office.Interop.Excel.Range oRng3 = oWs.Cells[anchorRow + 1, anchorColumn] as Microsoft.Office.Interop.Excel.Range;
            oRng3.FormulaArray = LanguageSwitcher.Translate(1050, strLanguage) + SocParam.CurrentBookYearName;
            Marshal.ReleaseComObject(oRng3); oRng3 = null;

            // final restoring excel:
            m_ExcelApp.ScreenUpdating = true;
            // Restores the settings switched off before writing.
            m_ExcelApp.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationAutomatic;
            m_ExcelApp.DisplayAlerts = true;
       }

        // @@@@@@@@@@@@@@@@@@@@@@@@@@@@ Balance Analytique Direct sur START_PER et END_PER

        ///<summary> Export Account Balance  </summary>
        public void ExportBalAna2(string Deb_per, string End_per, string docname)
        {
            // Stores the arguments in fields for the worker, then runs ExportBalAna2Thread on its
            // own thread while pumping messages, as ExportXL2 does.
            m_docname = docname;
            m_Deb_per = Deb_per;
            m_End_per = End_per;
            MyThread = new System.Threading.Thread(new System.Threading.ThreadStart(ExportBalAna2Thread));
            try
            {
                MyThread.Start();

                while (MyThread.IsAlive)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Writes one balance row per section: code, name, debit total, credit total and balance,
        /// summed over the section's entries between m_Deb_per and m_End_per. Title rows and anchor
        /// rules match ExportXL2Thread, with five fixed header columns.
        /// </summary>
        void ExportBalAna2Thread() 
        {
            // Both periods are required because they end the entry key bounds.
            if (m_Deb_per == null || m_End_per == null)
            {
                ObdalinObject64.Log.Error = "No Dep_per or no end_per initialized";
                return;
            } 
            int i;
            // sectionWidth defaults to "1" and keeps it if the section length cannot be read or
            // parsed.
            string strNumber, sectionWidth = "1", startYearKey, endYearKey, strFieldname;
            decimal debitTotal = 0;
            decimal creditTotal = 0;
            decimal entryAmount;
            int anchorColumn=0;
            int anchorRow=0;


            #region ctrl
            if (m_ExcelApp == null)
            {
                MessageBox.Show(LanguageSwitcher.Translate(70, strLanguage));
                ObdalinObject64.Log.Error = "No excel object";
                return;
            }
            if (m_Options == null)
            {
                ObdalinObject64.Log.Error = "No option object";
                return;
            }
            if (SocParam == null)
            {
                ObdalinObject64.Log.Error = "No SocParam object";
                return;
            }
            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No Db object";
                return;
            }
            if (FieldS == null)
            {
                ObdalinObject64.Log.Error = "No fields object";
                return;
            }
            #endregion

            if (m_ExcelApp.Workbooks.Count == 0)
            {

                m_ExcelApp.SheetsInNewWorkbook = 2;
                m_ExcelApp.Workbooks.Add(System.Type.Missing);
            }

            // Unlike ExportXL2Thread, an existing sheet is never cleared here.
            if (Options.NewSheet)
                m_ExcelApp.Sheets.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            else
            {
                anchorRow = m_ExcelApp.ActiveWindow.ActiveCell.Row;
                anchorColumn = m_ExcelApp.ActiveWindow.ActiveCell.Column;
            }
            if (anchorRow == 0)
                anchorRow = 1;
            if (anchorColumn == 0)
                anchorColumn = 1;

            // Initializing excel
            Microsoft.Office.Interop.Excel.Worksheet oWs; oWs = (Microsoft.Office.Interop.Excel.Worksheet)m_ExcelApp.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range     oRng; oRng = oWs.Cells[1, 1];
            string oldFmt = oRng.NumberFormat;
            Marshal.ReleaseComObject(oRng);

            currentRow = 0;
            m_ExcelApp.ScreenUpdating = false;
            m_ExcelApp.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual;
            m_ExcelApp.DisplayAlerts = false;

            // Five translated headers are written with one array write, then each is shaded gray.
            if (Options.WithTitle)
            {
                string[] fieldTab = new string[5];
                Microsoft.Office.Interop.Excel.Range oFRng = oWs.Cells[(anchorRow + 3), anchorColumn] as Microsoft.Office.Interop.Excel.Range;
                Microsoft.Office.Interop.Excel.Range oTRng = oWs.Cells[(anchorRow + 3), (anchorColumn + 4)] as Microsoft.Office.Interop.Excel.Range;
                Microsoft.Office.Interop.Excel.Range oRange = oWs.Range[oFRng, oTRng];
                fieldTab[0] = LanguageSwitcher.Translate(1120, strLanguage);
                fieldTab[1] = LanguageSwitcher.Translate(1130, strLanguage);
                fieldTab[2] = LanguageSwitcher.Translate(1100, strLanguage);// "Debit";
                fieldTab[3] = LanguageSwitcher.Translate(1110, strLanguage); //"Credit";
                fieldTab[4] = LanguageSwitcher.Translate(1140, strLanguage); //"Balance";
                oRange.set_Value(System.Type.Missing, fieldTab);
                Marshal.ReleaseComObject(oRange);
                for (i = anchorColumn; i <= (anchorColumn + 4); i++)
                {
                    Microsoft.Office.Interop.Excel.Range oCell = oWs.Cells[(anchorRow + 3), i] as Microsoft.Office.Interop.Excel.Range;
                    oCell.Interior.ColorIndex = 15;
                    Marshal.ReleaseComObject(oCell);
                }
            }
            currentRow = anchorRow + 4;
            // The amount field depends on whether SocParam reports the book year as in euro.
            if (SocParam.IsBookYearInEuro(0)) {
                strFieldname = "AMOUNTEUR";
            }
            else {
                strFieldname = "AMOUNT";
            }

            Microsoft.Office.Interop.Excel.Range oRng1 = oWs.Columns[anchorColumn, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
            oRng1.NumberFormat = "@";
            Marshal.ReleaseComObject(oRng1); 

            try
            {
                // Any failure converting the plan code or the length, both inside this try, leaves
                // the default "1".
                sectionWidth = Convert.ToInt32(SocParam.AnalyticalSectionLength(Convert.ToInt32(m_strPlanCode))).ToString();
            }
            catch
            {
            }
            Db.AddQuery("ANF", "BROWSEANF", "NUMBER", "", 0, m_strPlanCode + pScope[Type, 0].ToUpper(), m_strPlanCode + pScope[Type, 1].ToUpper(), "NO COMMENT");
            Db.ActivateQuery("BROWSEANF");
            Db.MoveTop();
            // The alias-qualified name reads the section field whatever query is active.
            strNumber = Tools.Tools.InsertCharInString(Db.sx_GetString("ANF->NUMBER"), ' ', Convert.ToInt32(sectionWidth));

            SocParam.SigIndiceOfYear(0);
            // Both key bounds use the current book year unless the start period is "00".
            endYearKey = Tools.Tools.ValYear(SocParam.CurrentBookYearNum);
            startYearKey = endYearKey;

            int sectionCount = Db.SelectionRecCount;
            // Start period "00" lowers the year part of the lower key to "0", so the range can
            // reach entries of years before the current one.
            if (m_Deb_per == "00")
            {
                startYearKey = "0";
                m_Deb_per = "00";
            }
            
            while (!Db.SelectionEof())
            {
                // Key range example: section "A100", year code Y and periods "01" to "12" give
                // "A100Y01" to "A100Y12".
                Db.AddQuery("ANT", "BROWSEANT", "GLANA" + m_strPlanCode, Filter, 0, strNumber + startYearKey + m_Deb_per, strNumber + endYearKey + m_End_per, "");
                Db.ActivateQuery("BROWSEANT");
                Db.MoveTop();
                while (!Db.SelectionEof())
                {
                    entryAmount = 0;
                    // Positive amounts add to debitTotal and zero or negative ones to creditTotal,
                    // which stays negative or zero: entries 100, -30 and 50 give 150 and -30.
                    object one = Db.GetFieldValue(strFieldname);
                    if (one != null)
                        entryAmount = Convert.ToDecimal(one);
                    if (entryAmount > 0)
                        debitTotal += entryAmount;
                    else
                        creditTotal += entryAmount;
                    Db.MoveNext();
               }
                // Back on the section alias so the row shows the current section and MoveNext
                // advances sections.
                Db.ActivateAlias("ANF");
                object[] oArray1 = new object[5];
                Microsoft.Office.Interop.Excel.Range oFRng = oWs.Cells[currentRow, anchorColumn] as Microsoft.Office.Interop.Excel.Range;
                Microsoft.Office.Interop.Excel.Range oTRng = oWs.Cells[currentRow, (anchorColumn + 4)] as Microsoft.Office.Interop.Excel.Range;
                Microsoft.Office.Interop.Excel.Range oRange = oWs.Range[oFRng, oTRng];
                oArray1[0] = Tools.Tools.InsertCharInString(Db.sx_GetString("NUMBER"), ' ', Convert.ToInt32(sectionWidth));
                oArray1[1] = Db.sx_GetString("NAME1");
                // From the example, the row shows 150, 30 and 120, the balance being debit minus
                // the absolute credit.
                oArray1[2] = Tools.Tools.FormatValueToExcelString(debitTotal, "#.##0,00");
                oArray1[3] = Tools.Tools.FormatValueToExcelString(Math.Abs(creditTotal), "#.##0,00");
                oArray1[4] = Tools.Tools.FormatValueToExcelString(debitTotal - Math.Abs(creditTotal), "#.##0,00");
                oRange.set_Value(System.Type.Missing, oArray1);
                Marshal.ReleaseComObject(oRange);

                Db.MoveNext();
                // The next section's key is read right after the move, before totals are reset for
                // it.
                strNumber = Tools.Tools.InsertCharInString(Db.sx_GetString("ANF->NUMBER"), ' ', Convert.ToInt32(sectionWidth));
                debitTotal = 0;
                creditTotal = 0;


                // Cancel is only honored on rows that are multiples of 50.
                if (currentRow % 50 == 0 && m_pCancelProcess)
                    break;
                currentRow++;
            }
            // The three amount columns get a thousands format, right alignment and autofit.
            for (i = anchorColumn + 2; i <= (anchorColumn + 4); i++)
            {
                Microsoft.Office.Interop.Excel.Range oRng2 = oWs.Columns[i, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
                oRng2.NumberFormat = "#,##0.00";
                oRng2.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight;
                oRng2.AutoFit();
                Marshal.ReleaseComObject(oRng2); oRng2 = null;
            }
            Microsoft.Office.Interop.Excel.Range oRng3 = oWs.Columns[anchorColumn, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
            oRng3.AutoFit();
            Marshal.ReleaseComObject(oRng3); oRng3 = null;
            Microsoft.Office.Interop.Excel.Range oRng4 = oWs.Columns[anchorColumn + 1, System.Type.Missing] as Microsoft.Office.Interop.Excel.Range;
            oRng4.AutoFit();
            Marshal.ReleaseComObject(oRng4); oRng4 = null;
            // Same 31-character cut as in ExportXL2Thread, keeping the trailing time.
            string sheetName = LanguageSwitcher.Translate(1060, strLanguage) + LanguageSwitcher.Translate(1150, strLanguage) + System.DateTime.Now.ToString("hh mm ss");
            if (sheetName.Length > 31)
                sheetName = sheetName.Remove(22, sheetName.Length - 31);
            oWs.Name = sheetName;
            oRng = oWs.Cells[anchorRow, anchorColumn] as Microsoft.Office.Interop.Excel.Range;
            oRng.FormulaArray = LanguageSwitcher.Translate(1040, strLanguage) + SocParam.SocName;
            Marshal.ReleaseComObject(oRng);
            oRng = oWs.Cells[(anchorRow + 1), anchorColumn] as Microsoft.Office.Interop.Excel.Range;
            oRng.FormulaArray = LanguageSwitcher.Translate(1050, strLanguage) + SocParam.CurrentBookYearName;
            Marshal.ReleaseComObject(oRng);
            m_ExcelApp.ScreenUpdating = true;
            m_ExcelApp.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationAutomatic;
            m_ExcelApp.DisplayAlerts = true;
        }
        // @@@@@@@@@@@@@@@@@@@@@@@@@@@@ END Balance Analytique @@@@@@@@@@@@@@@@@@@@@

        /// <summary>
        /// set the indexed section from which informations will be returned by the property "FieldValue"
        /// </summary>
        /// <value></value>
        public string DetermineSection
        {
            set
            {
            // Builds a query named "LIST" on the section alias limited to one key; fieldvalue
            // reads from it, so this must be set first.
            if (Db == null)
                {
                    ObdalinObject64.Log.Error = "No Db object";
                    return;
                }
                Db.AddQuery("ANF", "LIST", "NUMBER", "", 0, value, value, "");
                Db.ActivateQuery("LIST");
                // A key that is not found only beeps; the query still exists and fieldvalue may
                // then return empty text.
                if (!Db.SeekKey(value)) System.Media.SystemSounds.Beep.Play();
            }
        }
        /// <summary>
        /// Gets the value of the requested field
        /// </summary>
        /// <param name="FieldNameorNum">If a character string, Field Name in database; If a number express the rank of the field as it is defined in the selected analytical Plan</param>
        /// <returns>Value of the field for the selected section</returns>
        public string fieldvalue(string FieldNameorNum) 
        {
            // Returns one field of the section chosen by DetermineSection as text.
            string substring = "";
            int i = 0;
            try
            {
                // A number is taken as a field rank; parse failure, or "0", leaves i at 0 and the
                // argument is used as a field name.
                i = Convert.ToInt32(FieldNameorNum);
            }
            catch
            {

            }
            if (i != 0)
            {
                if (FieldS == null)
                {
                    ObdalinObject64.Log.Error = "No fields object";
                    return "";
                }
                // Rank example: "3" reads the name of the third field in FieldS and queries that
                // name.
                substring = FieldS.Item(Convert.ToInt32(FieldNameorNum)).Name;
            }
            else
            {
                // Names are uppercased, so "name1" reads NAME1.
                substring = FieldNameorNum.ToUpper();
            }
            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No database object initialized";
                return "";
            }
            // Reads the first record of the LIST query; a null value gives empty text.
            Db.ActivateQuery("LIST");
            Db.MoveTop();
            object oValue = Db.GetFieldValue(substring);
            if (oValue != null) 
            {
                // Numeric, date and logical values come back as their text.
                return oValue.ToString();
            }
            else
                return "";
        }
    }
}
