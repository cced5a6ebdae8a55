/*
 * Runs read-only SQL queries through the DbClass wrapper and delivers the results to Excel, to a
 * semicolon-separated text file or as a single returned value, with the class exposed to COM.
 * Every query path starts with a prepare step. PrepareSqlStatement2 rewrites bracketed table
 * aliases to full table paths, substitutes [NAME] variables and CELLVALUE(...) cell references,
 * rejects data-changing keywords and leaves a native handle in hSql. The simpler
 * PrepareSqlStatement leaves its handle in hSqlStatement. After execution the cursor is walked
 * from MoveTop with MoveNext by FillExcelSheet, FillExcelSheet2 or FillTextFile. The error object,
 * the record count and the last written row and column persist between calls, so Initialize is
 * what resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

using Excel = Microsoft.Office.Interop.Excel;

using SolnoMex.Tools;
using SolnoMex.Classes.SQL;
using static SolnoMex.ObdalinObject64;

namespace SolnoMex
{
    /// <summary>
    /// All query methods share the fields below, so each run overwrites the previous run's handles,
    /// record count, timing and sheet position; callers read the outcome through Error() and
    /// LastQueryRecCount after the call returns.
    /// </summary>
    [Guid("11afd4fb-c187-4642-b806-65dd96feade5")]
    [ComVisible(true)]
    public class SqlClass: ISqlClass
    {
        #region Enums and structs

        #endregion

        #region Attributes
        /// <summary>
        /// Must be set before any query method runs; WbSqlFunction and PrepareSqlStatement2 return
        /// failure when it is null, while the other methods call through it directly.
        /// </summary>
        internal DbClass CurrentDBClass { get; set; }
        /// <summary>
        /// Dossier parameters read by PrepareSqlStatement2: PathName and SocShortName locate the
        /// .add dictionary file, and ProtectBy supplies the password for the dictionary connection
        /// and for protected tables.
        /// </summary>
        private SocParam m_SocParam;
        internal SocParam SocParam
        {
            get { return m_SocParam; }
            set { m_SocParam = value; }
        }
        /// <summary>
        /// Excel instance that receives query output and supplies the active sheet for CELLVALUE
        /// substitution; when it is null the Excel output methods fail with a Description and cell
        /// references are left in the query.
        /// </summary>
        private Excel.Application m_ExcelApp;
        public Excel.Application ExcelApp
        {
            get { return m_ExcelApp; }
            set { m_ExcelApp = value; }
        }
        /// <summary>
        /// Source of the values that ReplaceVariables puts in place of the upper-case [NAME] tokens
        /// of a query.
        /// </summary>
        private VariablesSQL m_VariablesSQL;
        public VariablesSQL VariablesSQL
        {
            get { return m_VariablesSQL; }
            set { m_VariablesSQL = value; }
        }

        /// <summary>
        /// Read after execution in WbSqlFunction and ExecuteSqlQuery2, which then release the
        /// statement and return -1, and inside the FillExcelSheet row loop; reset to false by
        /// Initialize and at the start of WbSqlFunction.
        /// </summary>
        private bool FinishProcess;        // permet d'arreter le traitement en cours si on en parti
        /// <summary>
        /// Created once in the constructor and never replaced, so callers can keep the reference
        /// returned by Error(); failures are reported through its Description rather than by
        /// exceptions.
        /// </summary>
        public SQLError m_SqlError;   // on mets le resultat d'erreur a l'exterieur de la fonction dll
        
        /// <summary>
        /// Set from GetRecordCount after each execution; both Excel fill loops write exactly this
        /// many data rows, and LastQueryRecCount exposes it.
        /// </summary>
        private int nbr_rec;       // nbr d'enregistrement de requete
        /// <summary>
        /// Zero-based index of the record being written, held in a field so the fill methods can
        /// compute pLastCurRow from it once the loop ends.
        /// </summary>
        private long Id_loop;         // id des l'enregistrement de requete
        private double pTimeExecute;     // temps d'execution total de la requete
        /// <summary>
        /// Last sheet row written by a fill method, as Id_loop - 1 + curX; 0 means no saved
        /// position, and in Append mode on the same sheet the next fill continues from it.
        /// </summary>
        private long pLastCurRow;        // derniere ligne utilise
        private long pLastCurCol;        // derniere col utilise
        private double pTimeStart;       // compte pour le calcul du temps d'execution
        /// <summary>
        /// Handle created by PrepareSqlStatement and consumed by Execute, which closes it after
        /// use; IntPtr.Zero means preparation failed.
        /// </summary>
        private nint hSqlStatement=IntPtr.Zero;  // Handle du statement
        
        // nouveau
        private nint hSql;  // Handle du statement
        /// <summary>
        /// True only after PrepareSqlStatement2 has prepared hSql successfully; every failure path
        /// of that method sets it back to false.
        /// </summary>
        private bool IsStatementValidate;       // la requete est valide
        /// <summary>
        /// When true, MustCreateView returns false, so queries naming [ACF] or [ACT] run on the
        /// dossier connection without the restricted-view setup.
        /// </summary>
        private bool _IsAccessToAllAccounts ;//comptes autorisé ou non

        /// <summary>
        /// Text box that FillExcelSheet2 writes "index;total" progress into; while it is null no
        /// progress is shown.
        /// </summary>
        protected Microsoft.Vbe.Interop.Forms.TextBox m_pObj_callBack = null;   // barre de progression pour appel dll
        /// <summary>
        /// Chooses the output branch: ExcelFile fills a sheet in ExecuteSqlQuery2, TxtFile writes a
        /// file in Execute; Initialize sets ExcelFile.
        /// </summary>
        public FileType OutputFileFormat { get; set;}
        /// <summary>
        /// Overwrite lets the fill methods clear the active sheet first, Append lets them add a
        /// sheet or continue below the previous block, depending on _Options; Initialize sets
        /// Overwrite.
        /// </summary>
        public Mode OverWriteFile { get; set; }
        /// <summary>
        /// Supplies ClearSheet, NewSheet and EraseContentAndFormatSheet to the Excel fill methods;
        /// FillExcelSheet2 checks it for null before use.
        /// </summary>
        public Options _Options { get; set; }
        /// <summary>
        /// Its Language field selects the translation returned by MsgT.
        /// </summary>
        public User _user { get; set; }
        public Mode OutputFileMode { get; set; }
        /// <summary>
        /// Empty means write into the active workbook; otherwise the Excel fill methods require the
        /// file to exist, and FillTextFile writes to this path and does nothing when it is empty.
        /// </summary>
        public string OutputFileName { get; set; }
        public double GetExecutionTime { get; set; }
        /// <summary>
        /// Backed by nbr_rec, so it reports the count of whichever query method ran last.
        /// </summary>
        public int LastQueryRecCount { get { return nbr_rec; } set { nbr_rec = value; } }

        #endregion

        #region Methodes

        //constructor
        public SqlClass()
        {
            // m_SqlError has to exist before Initialize runs, because Initialize clears its
            // Description.
            m_SqlError = new SQLError();
            Initialize();
        }
        /// <summary>
        /// erreur descriptive de la derniere erreur d'execution
        /// </summary>
        /// <returns></returns>
        public SQLError Error()
        {
            // Returns the shared object itself, so its Description changes with the next call on
            // this instance.
            return m_SqlError;
        }

        public bool IsAccessToAllAccounts 
        { 
            get { return _IsAccessToAllAccounts; }
            set { _IsAccessToAllAccounts = value; }
        }

        public event EventHandler OnFillOutputFile;

        /// <summary>
        /// prepare pour la dll le controle a modifier
        /// </summary>
        /// <param name="CallbackObject"></param>
        public void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject)
        {
            // Only FillExcelSheet2 writes to the stored text box, and only when it is called with
            // callbacks enabled.
            m_pObj_callBack = CallbackObject;
        }

        //procedure pour un bon fonctionnement
        /// <summary>
        /// Initialise tous les variables
        /// </summary>
        public void Initialize()
        {
            // Resets per-run state, including pLastCurRow and pLastCurCol, so the next Append run
            // starts at the active cell instead of below the previous output.
            nbr_rec = 0;
            OverWriteFile = Mode.Overwrite;
            pTimeExecute = 0;
            m_SqlError.Description = "";
            OutputFileName = "";
            pLastCurRow = 0;
            pLastCurCol = 0;
            IsStatementValidate = false;
            FinishProcess = false;
            hSql = IntPtr.Zero;
            pTimeStart = 0;
            OutputFileFormat = FileType.ExcelFile;
            
        }

        /// <summary>
        /// Returns one value for a worksheet formula: the query must produce exactly one row and
        /// one column, otherwise the string "Error" is returned, and setup failures return the int
        /// -1. Example: a query yielding a single sum returns that sum, while one yielding two rows
        /// returns "Error".
        /// </summary>
        public object WbSqlFunction(string QueryStatement, bool WithCallBack = false)
        {
            nint hCursor = IntPtr.Zero;
            int pError;
            string pErrorSQL;
            long nbrFields=0;
            int bak_ShowDeleted=0;

            FinishProcess = false;
            pTimeExecute = 0;
            nbr_rec = 0;

            if (CurrentDBClass == null)
            {
                m_SqlError.Description = "No CurrentDBClass";
                return -1;
            }
            // Prepares hSql with an empty docname; any CELLVALUE references are read from the
            // active sheet.
            if (!PrepareSqlStatement2(QueryStatement, ""))
            {
                m_SqlError.Description = "Cannot prepare statement: " + CurrentDBClass.LastErrorMessage;
                return -1;
            }
            // Checks the caller's text as well; PrepareSqlStatement2 has already checked the
            // rewritten statement.
            if (false == ValidateQueryStatement(QueryStatement))
            {
                m_SqlError.Description = "Cannot validate statement: " + CurrentDBClass.LastErrorMessage;
                return -1;
            }
            if (hCursor != IntPtr.Zero)
            {
                CurrentDBClass.CloseAlias(hCursor);
            }
            // ShowDeleted is forced to 0 only for this execution; every exit path below puts the
            // saved value back.
            bak_ShowDeleted = CurrentDBClass.ShowDeleted;
            CurrentDBClass.ShowDeleted = 0;
            // pError is nonzero when the engine reports a failure.
            hCursor = CurrentDBClass.ExecuteSqlStatement(hSql, out pError);
            if (pError != 0)
            {
                CurrentDBClass.GetError().Trim();
            }
            // A cancellation seen here releases both handles through ClearParams and restores
            // ShowDeleted before returning -1.
            if (FinishProcess)
            {
                pTimeExecute = 0;
                pTimeStart = 0;
                CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                CurrentDBClass.ClearParams(hSql, hCursor);
                return -1;
            }

            // Engine errors release hSql and the cursor, restore ShowDeleted and give the string
            // "Error" as the cell result.
            if (pError != 0)
            {
                pErrorSQL = MsgT(60) + "\r\n" + MsgT(50) + CurrentDBClass.GetError().Trim();
                CurrentDBClass.ClearParams(hSql, hCursor);
                pTimeExecute = 0;
                CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                return "Error";
            }
            nbr_rec = CurrentDBClass.GetRecordCount(hCursor, 1, out pError);
            nbrFields = CurrentDBClass.GetFieldsCount(hCursor);
            object pResult = "";
            // Only a 1x1 result counts as a cell value; zero rows, several rows or several fields
            // all give "Error".
            if(nbr_rec == 1 && nbrFields == 1)
            {
                // Date fields ('D') are converted to a dd/mm/yyyy string by
                // FormatValueToExcelString; other types are returned as GetFieldValue gives them.
                if (CurrentDBClass.GetFieldType(CurrentDBClass.GetFieldName(1,hCursor),hCursor) == "D")
                {
                    // on passe en format francais
                    string DstFormat ="dd/mm/yyyy";
                    pResult = Tools.Tools.FormatValueToExcelString(CurrentDBClass.GetFieldValue(hCursor, CurrentDBClass.GetFieldName(1, hCursor), true), DstFormat);
                }
                else
                {
                    pResult = CurrentDBClass.GetFieldValue(hCursor, CurrentDBClass.GetFieldName(1, hCursor), true);
                }
            }
            else
            {
                pResult = "Error";
            }

            // Reached on both the value and the "Error" branch, so the engine settings and handles
            // are released whatever the result.
            CurrentDBClass.ShowDeleted = bak_ShowDeleted;
            CurrentDBClass.ClearParams(hSql, hCursor);
            return pResult;

        }
        /// <summary>
        /// Prepares with PrepareSqlStatement instead of PrepareSqlStatement2, so the alias,
        /// variable and CELLVALUE rewriting of the other paths is not applied. Returns -1 when
        /// preparation fails, -2 when a forbidden keyword is found, -3 without a statement handle,
        /// -4 when execution fails and 0 otherwise; only TxtFile output writes anything, other
        /// formats just record the count.
        /// </summary>
        public int Execute(string QueryStatement)
        {
            if (m_SqlError == null)
            {
                Log.Error = "No sql object initialized";
                return -1;
            }

            // QueryStatement is passed by ref, so the text validated below is whatever
            // CreateSqlStatement left in it.
            if (!PrepareSqlStatement(ref QueryStatement))
            {
                m_SqlError.Description = "Cannot prepare statement: " + CurrentDBClass.LastErrorMessage;
                return -1;
            }

            if (false == ValidateQueryStatement(QueryStatement))
            {
                m_SqlError.Description = "Cannot validate statement: " + CurrentDBClass.LastErrorMessage;
                return -2;
            }
            if (hSqlStatement == IntPtr.Zero)
            {
                m_SqlError.Description = "Cannot xsdf statement: " + CurrentDBClass.LastErrorMessage;
                return -3;
            }

            nint pdbfCursor = CurrentDBClass.ExecuteSqlStatement(hSqlStatement);
            if (pdbfCursor == IntPtr.Zero)
            {
                CurrentDBClass.LastErrorMessage = CurrentDBClass.GetError();
                m_SqlError.Description = "Cannot execute statement: " + CurrentDBClass.LastErrorMessage;
                return -4;
            }
            // The count is stored in LastQueryRecCount before any output, so it is set even when
            // nothing is written.
            int nbrRecords = CurrentDBClass.GetRecordCount(pdbfCursor);
            int fieldsNumber = CurrentDBClass.GetFieldsCount(pdbfCursor);

            LastQueryRecCount = nbrRecords;

            if (OutputFileFormat == FileType.TxtFile)
            {
                FillTextFile(pdbfCursor, fieldsNumber);
            }
            // The statement handle and the cursor are closed separately here, where the
            // PrepareSqlStatement2 paths release both through ClearParams.
            CloseSqlStatement(hSqlStatement);
            CurrentDBClass.CloseAlias(pdbfCursor);
            
            return 0;
        }
        
        /// <summary>
        /// Main Excel output path: PrepareSqlStatement2 builds hSql, the statement is executed, and
        /// the cursor is written to a sheet. Returns -1 when preparation, cancellation, execution
        /// or the sheet fill fails, and 0 when the fill succeeds or the format is not Excel. A
        /// non-empty docname selects FillExcelSheet2, which writes one row per range assignment and
        /// can report progress; an empty one selects the cell-by-cell FillExcelSheet.
        /// </summary>
        public int ExecuteSqlQuery2(string QueryStatement, bool WithCallBack = false, string docname = "")
        {
            nint hCursor = IntPtr.Zero;
            int pError;
            long nbrFields = 0;
            string bak_LastError = "";
            int bak_ShowDeleted = 0;
            
            if (!PrepareSqlStatement2(QueryStatement, docname))
            {
                return -1;
            }
            if (false == ValidateQueryStatement(QueryStatement))
            {
                return 0;
            }
            if (hCursor != IntPtr.Zero)
            {
                CurrentDBClass.CloseAlias(hCursor);
            }
            // ShowDeleted is forced to 0 for the execution; every return below restores the saved
            // value.
            bak_ShowDeleted = CurrentDBClass.ShowDeleted;
            CurrentDBClass.ShowDeleted = 0;


            
            hCursor = CurrentDBClass.ExecuteSqlStatement(hSql, out pError);
            // The engine message is captured straight after execution, before the cancellation
            // check, so the error text built below belongs to this call.
            if (pError != 0)
            {
                bak_LastError = CurrentDBClass.GetError().Trim();
            }
            if (FinishProcess)
            {
                CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                CurrentDBClass.ClearParams(hSql, hCursor);
                return -1;
            }
            
            if (pError != 0)
            {
                // Message 60 and message 50 in the user's language, followed by the engine text.
                m_SqlError.Description = MsgT(60) + "\r\n" + MsgT(50) + bak_LastError;
                CurrentDBClass.ClearParams(hSql, hCursor);
                CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                return -1;
            }
            

            nbr_rec = CurrentDBClass.GetRecordCount(hCursor, 1, out pError);
            nbrFields = CurrentDBClass.GetFieldsCount(hCursor);
            // The record and field counts above are what the fill methods rely on to size the
            // header and the row loop.
            switch (OutputFileFormat)
            {
                case FileType.ExcelFile:
                    if (docname != "")
                    {
                        var sheetFilled=FillExcelSheet2(nbrFields, hCursor, WithCallBack, docname);
                        // Parameters and cursor are released straight after the fill, whether it
                        // succeeded or not, and ShowDeleted is restored on both branches.
                        CurrentDBClass.ClearParams(hSql, hCursor);
                        if(sheetFilled == true)
                        {
                            CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                            
                            return 0;
                        }
                        else
                        {
                            CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                            return -1;
                        }
                    }
                    else
                    {
                        var sheetFilled = FillExcelSheet(nbrFields, hCursor, WithCallBack);
                        CurrentDBClass.ClearParams(hSql, hCursor);
                        if(sheetFilled == true)
                        {
                            CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                            return 0;
                        }
                        else
                        {
                            CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                            return -1;
                        }
                    }
                case FileType.TxtFile:
                default:
                    // Text and other formats only release resources on this path; text output is
                    // written by Execute.
                    CurrentDBClass.ShowDeleted = bak_ShowDeleted;
                    CurrentDBClass.ClearParams(hSql, hCursor);
                    break;
            }

            return 0;
        }
        //Private Functions
        private bool FillExcelSheet(long nbrfield,nint PtrCursor, bool IsCallBack)
        {
            // Writes a header row of field names, then nbr_rec data rows cell by cell into the
            // active sheet, starting at the active cell or, in Append mode on the same sheet,
            // after the saved position. Example: with C5 active and three records of two fields,
            // headers go to C5:D5, data to C6:D8, and pLastCurRow becomes 8. 'C' columns get text
            // format before writing; 'N' and 'D' columns are formatted afterwards.
            long curX, curY;
            int NbrLoop = 100;
            string[] FieldName;
            long ColBegin;
            bool blnBreak;

            Excel.Workbook MyDestWorkbook = null;

            // A named output file must already exist; when it is not among the open workbooks it
            // is opened with alerts, screen updating and recalculation switched off for the
            // duration of the Open call.
            if (OutputFileName != "")
            {
                if (!File.Exists(OutputFileName))
                {
                    Log.Error="The target file doesn't exist !";
                    return false;
                }
                if (m_ExcelApp != null)
                {
                    // Only the part after the last backslash is compared, e.g. C:\Data\Report.xlsx
                    // is looked up as Report.xlsx; a match is activated by IsMyDestWorkbookIsOpen.
                    if (!IsMyDestWorkbookIsOpen(OutputFileName.Substring(OutputFileName.LastIndexOf(@"\") + 1)))
                    {
                        ExcelApp.ScreenUpdating = false;
                        ExcelApp.DisplayAlerts = false;
                        ExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual;

                        MyDestWorkbook = ExcelApp.Workbooks.Open(OutputFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
                                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                        ExcelApp.ScreenUpdating = true;
                        ExcelApp.DisplayAlerts = true;
                        ExcelApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
                    }

                    else
                    {
                        MyDestWorkbook = ExcelApp.ActiveWorkbook;
                    }
                }
            }
            else
            {
                // With no file name the output goes to the active workbook, which requires Excel
                // and at least one open workbook.
                if (m_ExcelApp == null)
                {
                    m_SqlError.Description = "Excel is not running !";
                    return false;
                }

                if (m_ExcelApp.Workbooks.Count != 0)
                {
                    MyDestWorkbook = ExcelApp.ActiveWorkbook;
                }
                else
                {
                    m_SqlError.Description = "No current workbook open !";
                    return false;
                }
            }
            // The 1-based row and column of the active cell are the default start position.
            curX = ExcelApp.ActiveWindow.ActiveCell.Row;
            curY = ExcelApp.ActiveWindow.ActiveCell.Column;

            // Overwrite may clear the sheet first; Append may add a new sheet, depending on
            // _Options.
            if(OverWriteFile == Mode.Overwrite)
            {
                if(_Options.ClearSheet)
                {
                    _Options.EraseContentAndFormatSheet(ExcelApp);
                }
            }
            else
            {
                if(_Options.NewSheet)
                {
                    MyDestWorkbook.Sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
            }
            Excel.Range MyCell=null;
            Excel.Range MyRange=null;

            // Read after any Sheets.Add, so a newly added sheet, which Excel activates, is the
            // destination.
            Excel.Worksheet MyDestSheet =(Excel.Worksheet)ExcelApp.ActiveSheet;
            
            // In Append mode a new sheet starts at its active cell; on the same sheet a saved
            // position replaces the active cell, so output continues right below the previous
            // block.
            if(OverWriteFile == Mode.Append)
            {
                if (_Options.NewSheet)
                {
                    curX = ExcelApp.ActiveWindow.ActiveCell.Row;
                    curY = ExcelApp.ActiveWindow.ActiveCell.Column;
                }
                else
                {
                    if (pLastCurRow != 0) curX = pLastCurRow;
                    if (pLastCurCol != 0) curY = pLastCurCol;
                }
            }

            NbrLoop = 100; //calcul le pourcentage d'execution a partir du nbr d'enregistrement dans la requet
                            // nbr_rec vas fois 100% = 100% NbrLoop
            ColBegin = curY; // initialise le nbr du debut de colonne 
            // A 0 column or row is treated as 1, and the window is scrolled to the start.
            if (ColBegin == 0)
            {
                ColBegin = 1;
                ExcelApp.ActiveWindow.ScrollColumn = 1;
            }
            

            if (curX == 0)
            {
                ExcelApp.ActiveWindow.ScrollRow = 1;
                curX = 1; //sinon comencce pas par 1 alors que la cellule etais vide !
            }
            long i = 1;
            // Holds the field names used to read values and types later, one entry per result
            // column in cursor order.
            FieldName = new string[nbrfield]; //column to fill

            // When continuing on the same sheet the header row is not written again; names are
            // read straight from the cursor, and the row after the saved one receives the first
            // record.
            if (_Options.NewSheet == false && OverWriteFile == Mode.Append && pLastCurRow!= 0)
            {
                //on prend la 1er ligne a partir du nanavigureau
                for (int k = 0; k < nbrfield; k++)
                    FieldName[k] = CurrentDBClass.GetFieldName(k + 1, PtrCursor);
                pLastCurRow--;
            }
            else
            {
                for (int k = 0; k < nbrfield; k++)
                {
                    // Character fields ('C') get the text format "@" on the whole column before
                    // any value is written, so Excel stores the written values as text.
                    if (CurrentDBClass.GetFieldType(CurrentDBClass.GetFieldName(k + 1, PtrCursor), PtrCursor) == "C")
                    {
                        MyRange = MyDestSheet.Columns[ColBegin, Type.Missing];
                        MyRange.NumberFormat = "@"; //met la colonne car chame, fini pour chaine
                        Marshal.ReleaseComObject(MyRange);
                        MyRange = null;
                    }
                    MyCell = MyDestSheet.Cells[curX, ColBegin];
                    MyCell.FormulaArray = CurrentDBClass.GetFieldName(k + 1, PtrCursor);
                    // Header cells get fill colour index 15, and the name is read back from the
                    // cell into FieldName.
                    MyCell.Interior.ColorIndex = 15;
                    FieldName[k] = MyCell.FormulaArray;
                    ColBegin = ColBegin + 1;
                    Marshal.ReleaseComObject(MyCell);
                    MyCell = null;
                }
            }
            // Data starts on the row below the header, or below the saved last row in the append
            // case.
            curX++; //n'efface pas et mets sur la ligne suivante


            // -------------------On a un chapeau de retour
            CurrentDBClass.MoveTop(PtrCursor);
            // Screen updating and automatic recalculation stay off during the row loop and are
            // switched back on after the column formatting.
            ExcelApp.ScreenUpdating = false;
            ExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual;
            blnBreak = false;
            Id_loop = 0;
            // Row Id_loop is written at sheet row curX + Id_loop, one cell per field from column
            // curY onward.
            while (Id_loop < nbr_rec)
            {
                ColBegin = curY;  //colonn on commence pour ecrire le nom de chap
                if (ColBegin == 0) ColBegin = 1;
                for (i = 1; i <= nbrfield; i++)
                {
                    MyCell = MyDestSheet.Cells[(Id_loop + curX), ColBegin];
                    MyCell.FormulaArray = CurrentDBClass.GetFieldValue(PtrCursor, FieldName[i - 1], true);
                    Marshal.ReleaseComObject(MyCell);
                    MyCell = null;
                    ColBegin = ColBegin + 1;
                }
                // Cancellation is only checked on every 100th record and only when callbacks are
                // on; the row just written is kept.
                if (IsCallBack && (((Id_loop + 1) % NbrLoop) == 0) && FinishProcess)
                {
                    blnBreak = true;
                }
                if (blnBreak)
                    break; // process interrompu
                CurrentDBClass.MoveNext(PtrCursor);
                // For the first 101 records, at 0, 20, ..., 100, screen updating is briefly
                // re-enabled and Windows messages are pumped so the sheet shows progress; later
                // records are written without refresh.
                if(Id_loop <101 && (Id_loop % 20) == 0)
                {
                    ExcelApp.ScreenUpdating = true;
                    Application.DoEvents();
                    ExcelApp.ScreenUpdating = false;
                }
                Id_loop++;
            }
            // With zero records this is curX - 1, the header row itself.
            pLastCurRow = Id_loop - 1 + curX; //on save la ligne actuelle
            pLastCurCol = curY; //on save la col actuelle

            ColBegin = curY; //element a ajuter les format des colonnes
            if (ColBegin == 0) ColBegin = 1;
            // Formats are applied after the data so AutoFit sizes each column to the written
            // values; 'N' columns get #,#0.00, 'D' columns dd/mm/yyyy, both right-aligned.
            for (int l = 0; l < nbrfield; l++)
            {
                MyRange = MyDestSheet.Columns[ColBegin, Type.Missing];

                if (CurrentDBClass.GetFieldType(FieldName[l], PtrCursor) == "N")
                {
                    MyRange.NumberFormat = "#,#0.00"; // format nbr
                    MyRange.HorizontalAlignment =Excel.XlHAlign.xlHAlignRight;
                    MyRange.AutoFit();
                }
                else if (CurrentDBClass.GetFieldType(FieldName[l], PtrCursor) == "D")
                {
                    MyRange.NumberFormat = "dd/mm/yyyy"; // format date
                    MyRange.HorizontalAlignment =Excel.XlHAlign.xlHAlignRight;
                    MyRange.AutoFit();
                }
                else
                {
                    MyRange.AutoFit();
                }
                Marshal.ReleaseComObject(MyRange);
                MyRange = null;
                ColBegin = ColBegin + 1;
            }
            FieldName= null;
            ExcelApp.ScreenUpdating = true;
            ExcelApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            return true;
        }

        private bool FillExcelSheet2(long nbrfield, nint PtrCursor, bool IsCallBack,string docname)
        {
            // Follows the same placement, header and column-format rules as FillExcelSheet, but
            // builds each record into an object array and writes it to its row range in a single
            // set_Value call. Null field values become empty strings. Progress is written to the
            // callback text box every 100 records and on the last one, and the sheet and workbook
            // COM objects are released at the end.
            int NbrLoop = 100;
            string[] FieldName;
            int idLoop;
            long ColBegin;
            long curX, curY;
            Excel.Workbook MyDestWorkbook;

            MyDestWorkbook = null;
            // A named output file must exist; when it is not already open it is opened with
            // alerts, screen updating and recalculation switched off for the Open call.
            if (OutputFileName != "")
            {
                if (!File.Exists(OutputFileName))
                {
                    m_SqlError.Description = "The target file doesn't exist !";
                    return false;
                }
                if (m_ExcelApp != null)
                {
                    //si le fichier n'est pas deja ouvert , on l'ouvre et l'édite en arrière plan
                    if (!IsMyDestWorkbookIsOpen(OutputFileName.Substring(OutputFileName.LastIndexOf(@"\") + 1)))
                    {
                        ExcelApp.ScreenUpdating = false;
                        ExcelApp.DisplayAlerts = false;
                        ExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual;

                        MyDestWorkbook = ExcelApp.Workbooks.Open(OutputFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
                                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                        ExcelApp.ScreenUpdating = true;
                        ExcelApp.DisplayAlerts = true;
                        ExcelApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
                    }
                    //sinon le fichier est déja la feuille de calcul de destination 
                    else
                        MyDestWorkbook = ExcelApp.ActiveWorkbook;
                }
            }
            else
            {
                if (m_ExcelApp == null)
                {
                    m_SqlError.Description = "Excel is not running !";
                    return false;
                }
                if (m_ExcelApp.Workbooks.Count != 0)
                {
                    MyDestWorkbook = ExcelApp.ActiveWorkbook;
                }
                else
                {
                    m_SqlError.Description = "No current workbook open !";
                    return false;
                }
            }

            // Alerts and automatic recalculation stay off for the whole fill and are switched back
            // on just before returning true.
            m_ExcelApp.DisplayAlerts = false;
            m_ExcelApp.ScreenUpdating = false;
            ExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual;


            //*************Positionnement et placement en fonction des options
            curX = ExcelApp.ActiveWindow.ActiveCell.Row;
            curY = ExcelApp.ActiveWindow.ActiveCell.Column;
            //gestions des options d'ouverture (en mode nouvelle feuille ou feuille courante)
            if (OverWriteFile == Mode.Overwrite)
            {
                // A null _Options in Overwrite mode is logged and the sheet is left as it is.
                if(_Options == null)
                {
                    Log.Error="No options initialized";

                }
                else
                {
                    if (_Options.ClearSheet)
                    {
                        _Options.EraseContentAndFormatSheet(ExcelApp);
                    }
                }
            }
            else
            {
                if (_Options != null && _Options.NewSheet)
                {
                    MyDestWorkbook.Sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
            }
            Excel.Range MyCell;
            Excel.Range MyRange;
            MyCell = null;
            MyRange = null;

            Excel.Worksheet MyDestSheet =(Excel.Worksheet)ExcelApp.ActiveSheet;

            // In Append mode a new sheet starts at its active cell; on the same sheet the saved
            // position is used so output continues below the previous block.
            if (OverWriteFile == Mode.Append)
            {
                if (_Options != null && _Options.NewSheet)
                {
                    curX = ExcelApp.ActiveWindow.ActiveCell.Row;
                    curY = ExcelApp.ActiveWindow.ActiveCell.Column;
                }
                else
                {
                    //si feuille courante --- insère reconstruction a la derniere position  
                    if (pLastCurRow != 0) curX = pLastCurRow;  //on ne prend pas la position actuelle cause risque d'inserer dans n'importe quoi si on a stopped..
                    if (pLastCurCol != 0) curY = pLastCurCol;
                }
            }
            NbrLoop = 100; //calcul le pourcentage d'execution a partir du nbr d'enregistrement dans la requet
                            // 100% tout les 100eme enregistrements

            ColBegin = curY; // initialise le nbr du debut de colonne 
            // A 0 column or row is treated as 1, and the window is scrolled to the start.
            if (ColBegin == 0)
            {
                ColBegin = 1;
                ExcelApp.ActiveWindow.ScrollColumn = 1;
            }
            if (curX == 0)
            {
                ExcelApp.ActiveWindow.ScrollRow = 1;
                curX = 1; //sinon comencce pas par 1 alors que la cellule etais vide !
            }
            idLoop = 1;
            FieldName = new string[nbrfield]; //column to fill
            // A null _Options counts as "no new sheet", so appending on the same sheet skips the
            // header row.
            if ((_Options == null || _Options.NewSheet == false) && OverWriteFile == Mode.Append && pLastCurRow != 0)
            {
                //on prend la 1er ligne a partir du nanavigureau
                for (int i = 0; i < nbrfield; i++)
                    FieldName[i] = CurrentDBClass.GetFieldName(i + 1, PtrCursor);
                pLastCurRow--;
            }
            else
            {
                for (int i = 0; i < nbrfield; i++)
                {
                    //tester le type de champs qu'on en train de remplir --------------
                    if (CurrentDBClass.GetFieldType(CurrentDBClass.GetFieldName(i + 1, PtrCursor), PtrCursor) == "C")
                    {
                        MyRange = MyDestSheet.Columns[ColBegin, Type.Missing];
                        MyRange.NumberFormat = "@"; //met la colonne car chame, fini pour chaine
                        Marshal.ReleaseComObject(MyRange);
                        MyRange = null;
                    }
                    MyCell = MyDestSheet.Cells[curX, ColBegin];
                    MyCell.FormulaArray = CurrentDBClass.GetFieldName(i + 1, PtrCursor);
                    MyCell.Interior.ColorIndex = 15;
                    FieldName[i] = MyCell.FormulaArray;
                    ColBegin = ColBegin + 1;
                    Marshal.ReleaseComObject(MyCell);
                    MyCell = null;
                }
            }
            // Data starts on the row below the header, or below the saved last row when appending.
            curX++; //n'efface pas et mets sur la ligne suivante


            //-------------------------On a un chapeau de retour
            CurrentDBClass.MoveTop(PtrCursor);
            ExcelApp.ScreenUpdating = true;

            // Each pass writes one record to sheet row curX + Id_loop, from column curY onward.
            Id_loop = 0;
            while (Id_loop < nbr_rec)
            {
                //On ecrit sur chaque ligne
                CurrentDBClass.RecNo(PtrCursor);
                ColBegin = curY;  //colonn on commence pour ecrire le nom de chap
                if (ColBegin == 0) ColBegin = 1;

                // first and last bound one row of nbrfield cells; e.g. row 6 from column 3 with
                // four fields covers C6:F6.
                Excel.Range first = MyDestSheet.Cells[curX + Id_loop, ColBegin] as Excel.Range;
                Excel.Range last = MyDestSheet.Cells[curX + Id_loop, ColBegin + nbrfield - 1] as Excel.Range;
                Excel.Range range = MyDestSheet.Range[first, last];

                // One slot per field, filled in cursor field order, so the array lines up with the
                // columns of range.
                object[] MyTable = new object[nbrfield];
                for (idLoop = 1; idLoop <= nbrfield; idLoop++)
                {
                    var FieldValue = CurrentDBClass.GetFieldValue(PtrCursor, FieldName[idLoop - 1], true);
                    MyTable[idLoop - 1] = "";
                    if (FieldValue != null)
                    {
                        MyTable[idLoop - 1] = FieldValue;
                    }
                    ColBegin = ColBegin + 1;
                }

                // One COM call per record instead of one per cell.
                range.set_Value(Type.Missing, MyTable); //copie d'un seul coup
                //we indicate the % in the call back textbox to refresh the progress bar
                if(IsCallBack == true)
                {
                    // Example with nbr_rec = 250: the text box shows "99;250", "199;250" and
                    // finally "249;250"; the index shown is zero-based.
                    if(((Id_loop+1) % NbrLoop == 0) || (Id_loop+1 == nbr_rec))
                    {
                        // Exceptions from the text box are swallowed, so progress reporting cannot
                        // stop the fill.
                        try
                        {
                            Microsoft.Vbe.Interop.Forms.TextBox textBox = m_pObj_callBack;
                            if (textBox != null)
                            {
                                textBox.Text = Id_loop.ToString() + ";" + nbr_rec.ToString();
                            }
                        }
                        catch
                        {
                            // Ignorer
                        }
                    }
                }
                CurrentDBClass.MoveNext(PtrCursor);
                // For the first 101 records, every 20th briefly re-enables screen updating and
                // pumps Windows messages so the sheet redraws.
                if(Id_loop < 101 && (Id_loop % 20)==0)
                {
                    ExcelApp.ScreenUpdating = true;
                    Application.DoEvents();
                    ExcelApp.ScreenUpdating = false;
                }
                // The three range objects are released on every row, so COM references do not pile
                // up over a large result.
                Marshal.ReleaseComObject(first);
                first = null;
                Marshal.ReleaseComObject(last);
                last= null;
                Marshal.ReleaseComObject(range);
                range = null;
                Id_loop++;
            }
            // With zero records this is curX - 1, the header row.
            pLastCurRow = Id_loop - 1 + curX; //on save la ligne actuelle
            pLastCurCol = curY; //on save la col actuelle
            ColBegin = curY; //element a ajuter les format des colonnes

            if (ColBegin == 0) ColBegin = 1;
            // Formats are applied after the data so AutoFit sizes each column to the written
            // values.
            for (int j = 0; j < nbrfield; j++)
            {
                MyRange = MyDestSheet.Columns[ColBegin, Type.Missing];
                if (CurrentDBClass.GetFieldType(FieldName[j], PtrCursor) =="N")
                {
                    MyRange.NumberFormat = "#,#0.00"; // format nbr
                    MyRange.HorizontalAlignment= Excel.XlHAlign.xlHAlignRight;
                    MyRange.AutoFit();
                }
                else if (CurrentDBClass.GetFieldType(FieldName[j], PtrCursor) == "D")
                {
                    MyRange.NumberFormat = "dd/mm/yyyy"; // format date
                    MyRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                    MyRange.AutoFit();
                }
                else
                {
                    MyRange.AutoFit();
                }
                Marshal.ReleaseComObject(MyRange);
                MyRange = null;
                ColBegin = ColBegin + 1;
            }
            FieldName = null;



            m_ExcelApp.DisplayAlerts = true;
            m_ExcelApp.ScreenUpdating = true;
            ExcelApp.Calculation =Excel.XlCalculation.xlCalculationAutomatic;
            // The sheet and workbook references are released here; the Excel application object
            // itself stays held in m_ExcelApp.
            Marshal.ReleaseComObject(MyDestSheet);
            MyDestSheet = null;
            Marshal.ReleaseComObject(MyDestWorkbook);
            MyDestWorkbook = null;
            return true;
        }




        /// <summary>
        /// Compares the name with each open workbook through the 1-based Workbooks collection using
        /// case-sensitive CompareTo, and activates the first match, so the caller's later
        /// ActiveWorkbook is that file. Returns false when ExcelApp is null or nothing matches.
        /// </summary>
        private bool IsMyDestWorkbookIsOpen(string MyDestFile)
        {
            if (ExcelApp != null)
            {
                for (int i=1;i<=ExcelApp.Workbooks.Count;i++)
                {
                    if (ExcelApp.Workbooks[i].Name.CompareTo(MyDestFile) == 0)
                    {
                        ExcelApp.Workbooks[i].Activate();
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Writes a header line of field names, then one line per record until SelectionEof, each
        /// value converted with ToString, trimmed and separated by ';'. Does nothing when
        /// OutputFileName is empty; StreamWriter replaces an existing file. Example: fields A and B
        /// with a record (1, "x ") give the lines "A;B" and "1;x".
        /// </summary>
        private void FillTextFile(nint cursor, int numfields)
        {
            int i;

            string szLine;
            IList<string> fields = new List<string>();

            if (string.IsNullOrEmpty(OutputFileName))
            {
                return;
            }

            StreamWriter writer = new StreamWriter(OutputFileName);
            szLine = "";
            for(i=1; i < numfields + 1; i++)
            {
                szLine += CurrentDBClass.GetFieldName(i,cursor) + ";";
                fields.Add(CurrentDBClass.GetFieldName(i,cursor));
            }
            // Drops the trailing ';' added after the last field.
            szLine=szLine.Substring(0,szLine.Length - 1);
            writer.WriteLine(szLine);

            // The cursor is rewound first, so the whole result is written whatever position
            // execution left it at.
            CurrentDBClass.MoveTop(cursor);
            while (CurrentDBClass.SelectionEof(cursor) == false)
            {
                szLine = "";
                for (i = 1; i < numfields + 1; i++)
                {
                    szLine +=CurrentDBClass.GetFieldValue(cursor, CurrentDBClass.GetFieldName(i, cursor), true).ToString().Trim() + ";";
                }
                szLine = szLine.Substring(0, szLine.Length - 1);
                writer.WriteLine(szLine);
                CurrentDBClass.MoveNext(cursor);
            }
            writer.Close();
        }

        /// <summary>
        /// Checks SQL QueryStatement
        /// </summary>
        /// <param name="QueryStatement"></param>
        /// <returns>false if the statement contains a forbidden command</returns>
        public bool ValidateQueryStatement(string QueryStatement)
        {
            // Upper-cases the statement and rejects it when any listed phrase occurs as a whole
            // word. Between the two words of a phrase any run of whitespace matches. Example:
            // "select * from t where note = 'update'" is rejected because \bUPDATE\b also matches
            // inside the quoted text, while a column UPDATED_AT passes because no word boundary
            // follows UPDATE.
            string[] TabFilter;

            TabFilter = "ALTER TABLE;COMMIT WORK;CREATE INDEX;CREATE PROCEDURE;CREATE TABLE;CREATE NEW;DELETE;DROP INDEX;DROP PROCEDURE;DROP TABLE;DROP NEW;EXECUTE PROCEDURE;GRANT;INSERT;REVOKE;ROLLBACK WORK;UPDATE".Split(';');
            QueryStatement = QueryStatement.ToUpper();

            // Each phrase becomes a pattern such as \bDROP\s+TABLE\b.
            var filters = from filter in TabFilter
                          where System.Text.RegularExpressions.Regex.IsMatch(QueryStatement, @"\b" + filter.Replace(" ", @"\s+") + @"\b")
                          select filter;

            // On rejection the Description is set when the error object exists, and false is
            // returned either way.
            if (filters.Any())
            {
                if (m_SqlError != null)
                {
                    m_SqlError.Description = "Only SELECT queries are allowed";
                }
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Creates a statement from the text on CurrentDBClass and stores the handle in
        /// hSqlStatement; statement is passed by ref, so the call can change the caller's text.
        /// Success means a non-zero handle.
        /// </summary>
        private bool PrepareSqlStatement(ref string statement)
        {

            hSqlStatement = CurrentDBClass.CreateSqlStatement(ref statement);

            return !hSqlStatement.Equals(IntPtr.Zero);
        }

        /// <summary>
        /// Turns the user's query into a prepared statement in hSql. It needs a dossier connection.
        /// Queries naming [ACF] or [ACT] without full account access run on the .add dictionary
        /// connection, once both views exist and the user agrees; the tokens become VIEWACF and
        /// VIEWACT. Other queries use the dossier connection. Each [ALIAS] of a listed table
        /// becomes its quoted full path with any password registered. Variables and CELLVALUE
        /// references are substituted, and the text is validated and prepared. hSql is IntPtr.Zero
        /// after any failure.
        /// </summary>
        private unsafe bool PrepareSqlStatement2(string SqlStatement, string docname)
        {
            nint hCursor = IntPtr.Zero;
            // User double quotes become single quotes before table paths wrapped in double quotes
            // are inserted below.
            SqlStatement = SqlStatement.Replace("\"", "'");
            string szPath;
            string szPardefaut;
            string szNomdossier;
            int iLength;
            hSql = IntPtr.Zero;


            if (CurrentDBClass == null)
            {
                Log.Error = "No DB class";
                return false;
            }

            // Without a dossier connection, message 70 ("no dossier opened") is stored and nothing
            // is prepared.
            if (
                CurrentDBClass.GetHandleDossierConnection() == IntPtr.Zero
            )
            {
                
                hSql = IntPtr.Zero;
                m_SqlError.Description = MsgT(70);
                return false;
            }

            szPath = SocParam.PathName; // path name
            szNomdossier = SocParam.SocShortName; // nom du fichier

            if (MustCreateView(SqlStatement))
            {
                // An open dictionary handle is closed before connecting again through the
                // dossier's .add file as SYSTEM with the ProtectBy password.
                if (CurrentDBClass.GetHandleDictionnary() != IntPtr.Zero)
                {
                    CurrentDBClass.CloseAlias(CurrentDBClass.GetHandleDictionnary());
                }
                //////						Note : the following code is taken from the WBSQL object example and has been adapted 
                ////                     Verify if the .add file is present
                if(File.Exists(szPath+ "\\" + szNomdossier.Trim()+ ".add"))
                {
                    // A return of 0 from ConnectWithUser means the dictionary connection is open.
                    if (CurrentDBClass.ConnectWithUser(szPath + "\\" + szNomdossier.Trim() + ".add", "SYSTEM", SocParam.ProtectBy, 1, 1) == 0)
                    {
                        // The 256-space buffer and its byte length are prepared for
                        // GetViewProperty, which returns both through out parameters; a nonzero
                        // result means the view cannot be read, and messages 80 and 90 ask for a
                        // reorganisation.
                        string szData = Tools.Tools.String(256, " ");
                        iLength = new ASCIIEncoding().GetBytes(szData).Length;
                        if (CurrentDBClass.GetViewProperty("VIEWACF", out szData, out iLength) != 0)
                        {
                            m_SqlError.Description = MsgT(80) + "\r\n" + MsgT(90);
                            if (CurrentDBClass.GetHandleDictionnary() != IntPtr.Zero)
                            {
                                CurrentDBClass.CloseAlias(CurrentDBClass.GetHandleDictionnary());
                            }
                            return false;
                        }

                        szData = Tools.Tools.String(256, " ");
                        iLength = new ASCIIEncoding().GetBytes(szData).Length;
                        // VIEWACT is checked the same way as VIEWACF, and on failure the
                        // dictionary handle is closed before returning.
                        if (CurrentDBClass.GetViewProperty("VIEWACT", out szData, out iLength) != 0)
                        {
                            m_SqlError.Description = MsgT(80) + "\r\n" + MsgT(90);
                            if (CurrentDBClass.GetHandleDictionnary() != IntPtr.Zero)
                            {
                                CurrentDBClass.CloseAlias(CurrentDBClass.GetHandleDictionnary());
                            }
                            return false;
                        }

                        // The user must confirm the slower filtered run; No returns false with an
                        // empty Description, so callers see a failure with no error text.
                        if (MessageBox.Show(MsgT(80) + "\r\n" + MsgT(100) + "\r\n" + MsgT(110), "", 
                            MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            m_SqlError.Description = "";
                            if (CurrentDBClass.GetHandleDictionnary() != IntPtr.Zero)
                            {
                                CurrentDBClass.CloseAlias(CurrentDBClass.GetHandleDictionnary());
                            }
                            return false;
                        }

                        // The statement is created on the dictionary connection rather than the
                        // dossier connection.
                        CurrentDBClass.CreateSQLStatement(CurrentDBClass.GetHandleDictionnary(), out hSql);

                        // The whole statement is upper-cased as part of these replacements.
                        SqlStatement = SqlStatement.ToUpper().Replace("[ACF]", "VIEWACF");
                        SqlStatement = SqlStatement.ToUpper().Replace("[ACT]", "VIEWACT");

                    }
                    else
                    {
                        m_SqlError.Description = MsgT(80) + "\r\n" + MsgT(90);
                        return false;
                    }
                }
                else
                {
                    m_SqlError.Description = MsgT(80) + "\r\n" + MsgT(90);
                    return false;
                }

            }
            else
            {
                // Without view filtering the statement is created on the dossier connection.
                CurrentDBClass.CreateSQLStatement(CurrentDBClass.GetHandleDossierConnection(), out hSql);
            }

            szPardefaut = szPath + "\\" + szNomdossier.Trim() + "_*.DBF";

            // count starts at the capacity of pointers and is passed by address, so the loop below
            // uses whatever count GetAllTables leaves in it.
            int count = 99;
            //initilialise the pointers array to 0 

            nint[] pointers= new nint[count];

            string pProtect = "";
            // list the tables of the folder.dbf file
            CurrentDBClass.GetAllTables(pointers, &count); // fill the pointers array
                                                              // for each table of the folder.dbf file
            for (int k = 0; k < count; k++)
            {
                // aliasLength is likewise passed by address, with 11 on entry, and the alias is
                // cut to the length left in it.
                int aliasLength = 11;
                Tools.Tools.String(aliasLength, " ");
                var tableAlias = CurrentDBClass.GetTableAliasFromHandle(pointers[k], &aliasLength);
                if (tableAlias != "")
                {
                    tableAlias = tableAlias.Substring(0, aliasLength).ToUpper();
                }
                // Example: with alias CLIENTS and "[clients]" in the query, the match is made on
                // the upper-cased text and the token becomes the table's universal path in double
                // quotes; the statement is upper-cased again by the replacement.
                if (SqlStatement.ToUpper().IndexOf("[" + tableAlias.ToUpper() + "]") != -1 )
                {
                    // to apply where asked in the query then we replace the alias by the absolute path name of the table
                    // replace [] by ""
                    SqlStatement = SqlStatement.ToUpper().Replace("[" + tableAlias.ToUpper() + "]", "\"" + Tools.Tools.GetUniversalPath(CurrentDBClass.BaseName(tableAlias)) + "\"");

                    // if the account are preotected and thet user is not a manager then put the password to avoid the error
                    // message from dbf engine that request the password                    

                    if (tableAlias.ToUpper() != "USERS")
                    {
                        // Tables other than USERS take the dossier's ProtectBy password when one
                        // is set.
                        if (SocParam.ProtectBy.Trim() != "" )
                        {
                            pProtect = SocParam.ProtectBy;
                        }
                    }
                    // Encryption and the table password are registered on hSql for each matched
                    // table.
                    if (pProtect.Trim() != "")
                    {
                        // needed for each statement
                        CurrentDBClass.EnableEncryption(hSql, pProtect);
                        CurrentDBClass.SetTablePassword(hSql, Tools.Tools.GetUniversalPath(CurrentDBClass.BaseName(tableAlias)), pProtect);
                    }
                }

            }

            //Process WB Parser
            string statement;

            // Upper-casing before substitution lets the upper-case [NAME] and CELLVALUE tokens
            // match; the substituted values keep their own case.
            SqlStatement = SqlStatement.ToUpper();

            statement = SqlStatement;

            //Replace variables
            statement = ReplaceVariables(statement);

            //Replace cellvalue by values
            ReplaceCellValueExcelbyValue2(ref statement,docname);
            SqlStatement = statement;

            // Validated after substitution, so keywords that arrive through variables or cell
            // values are rejected as well.
            if (!ValidateQueryStatement(SqlStatement))
            {
                hSql = IntPtr.Zero;
                IsStatementValidate = false;
                return false;
            }

            // PrepareSQL returning 0 with a non-zero hSql is the only success path; every other
            // outcome clears hSql and copies the engine error into the Description.
            if (CurrentDBClass.PrepareSQL(hSql, SqlStatement) == 0)
            {
                if (hSql != IntPtr.Zero)
                {
                    IsStatementValidate = true;
                    m_SqlError.Description = "";
                    return true;
                }
            }

            hSql = IntPtr.Zero;
            IsStatementValidate = false;
            m_SqlError.Description = CurrentDBClass.GetError();

            return false;

        }
        /// <summary>
        /// Replaces each upper-case [NAME] token with the value stored in VariablesSQL under its
        /// mixed-case key. Every token includes its closing bracket, so [PREVIOUSBOOKYEARCURRENCY]
        /// does not match inside [PREVIOUSBOOKYEARCURRENCYRATE]. Tokens not listed here stay in the
        /// text.
        /// </summary>
        private string ReplaceVariables(string Query_stat)
        {
            Query_stat = Query_stat.Replace("[CENTRALREPORTACCOUNT]", VariablesSQL.GetVariablesSQL("CentralReportAccount"));
            Query_stat = Query_stat.Replace("[CURRENTBOOKYEARNUMBER]", VariablesSQL.GetVariablesSQL("CurrentBookYearNumber"));
            Query_stat = Query_stat.Replace("[CURRENTBOOKYEARINDICE]", VariablesSQL.GetVariablesSQL("CurrentBookyearIndice"));
            Query_stat = Query_stat.Replace("[ISFULLBOOKYEARREPORT]", VariablesSQL.GetVariablesSQL("IsFullBookyearReport"));
            Query_stat = Query_stat.Replace("[PREVIOUSBOOKYEARCURRENCYRATE]", VariablesSQL.GetVariablesSQL("PreviousBookyearCurrencyRate"));
            Query_stat = Query_stat.Replace("[PREVIOUSBOOKYEARCURRENCY]", VariablesSQL.GetVariablesSQL("PreviousBookyearCurrency"));
            Query_stat = Query_stat.Replace("[CURRENTBOOKYEARCURRENCY]", VariablesSQL.GetVariablesSQL("CurrentBookyearCurrency"));
            return Query_stat;
        }
        /// <summary>
        /// Replaces each CELLVALUE(ref) in the query with the FormulaArray text of that range on
        /// the active sheet; spaces between CELLVALUE and '(' are allowed. Example: "WHERE X =
        /// CELLVALUE (B2)" with 42 in B2 becomes "WHERE X = 42". docname is not used to choose the
        /// sheet.
        /// </summary>
        private void ReplaceCellValueExcelbyValue2(ref string Query_stat, string docname)
        {
            int sPos, cellValueStart, cellRefStart;
            Excel.Worksheet currentSheet;

            if (Query_stat.Trim() == "")
                return;

            if (m_ExcelApp == null)
            {
                Log.Error="No Excell App";
                return;
            }
            
            // The sheet active at call time supplies the values, so the user's sheet selection
            // decides what is substituted.
            currentSheet = (Excel.Worksheet)ExcelApp.ActiveSheet;
            if (currentSheet == null)
            {
                Log.Error="No Excell sheet open";
                return;
            }

            sPos = 1;
            while (true)
            {
                cellValueStart = Query_stat.IndexOf("CELLVALUE", sPos);
                if (cellValueStart == -1)
                {
                    break;
                }

                // sPos moves past the token; any character other than a space or '(' ends the
                // inner scan and leaves that occurrence as it is.
                sPos = cellValueStart + "CELLVALUE".Length;
                bool loopbreak = false;
                while (sPos < Query_stat.Length & !loopbreak)
                {
                    switch (Query_stat.Substring(sPos, 1))
                    {
                        case "(":
                            cellRefStart = sPos + 1;
                            sPos++;
                            bool bloopbreak2 = false;
                            while (sPos < Query_stat.Length & !bloopbreak2)
                            {
                                if (Query_stat.Substring(sPos, 1) == ")")
                                {
                                    string cell = Query_stat.Substring(cellRefStart, (sPos - cellRefStart));
                                    // The text between the parentheses is passed to
                                    // Worksheet.Range as it stands, upper-cased like the rest of
                                    // the query.
                                    var range = ((Excel._Worksheet)currentSheet).Range[cell];
                                    string value = "";
                                    if (range != null)
                                    {
                                        // The cell's FormulaArray, not its computed Value, is
                                        // inserted; if reading it throws one of the two caught
                                        // exception types, the reference is replaced by an empty
                                        // string.
                                        try
                                        {
                                            value = range.FormulaArray;
                                        }
                                        catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException) { }
                                        catch (System.Reflection.TargetInvocationException ) { }
                                        Marshal.ReleaseComObject (range);
                                        range = null;
                                    }
                                    string part1 = Query_stat.Substring(0, cellValueStart) + value;
                                    string part2 = Query_stat.Substring(sPos + 1);
                                    Query_stat = part1 + part2;
                                    // The next search starts after the inserted value, so text
                                    // inside a value is not scanned for CELLVALUE.
                                    sPos = part1.Length;
                                    bloopbreak2 = true;
                                }
                                else
                                {
                                    sPos++;
                                }
                            }
                            
                            break;
                        case " ":   //ignore spaces.
                            sPos++;
                            break;
                        default:
                            loopbreak = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// True when the query names [ACF] or [ACT], in any case, and the user lacks access to all
        /// accounts; PrepareSqlStatement2 then routes the query through the restricted views.
        /// </summary>
        private bool MustCreateView(string SqlStatement)
        {
            if(IsAccessToAllAccounts == true)
            {
                return false;
            }
            
            if (SqlStatement.ToUpper().IndexOf("[ACF]")!= -1)
            {
                return true;
            }
            if (SqlStatement.ToUpper().IndexOf("[ACT]") != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the text of a message number in the current user language
        /// </summary>
        /// <param name="NumMsg"></param>
        /// <returns></returns>
        private string MsgT(int NumMsg)
        {
            // Picks the French, Dutch and English texts of a message number; an unknown number
            // leaves all three empty, so an empty string is returned.
            string MessageText_fra = "";
            string MessageText_nld = "";
            string MessageText_eng = "";
            string answer = "";

            switch (NumMsg)
            {
                case 30:
                    MessageText_fra = "La requête n'est pas valide, enregistrement annulé !";
                    MessageText_nld = "Het verzoek is niet geldig, registratie afgelast !";
                    MessageText_eng = "The request is not valid, registration is canceled !";
                    break;
                case 40:
                    MessageText_fra = "Requête SQL";
                    MessageText_nld = "SQL Verzoeken";
                    MessageText_eng = "SQL request";
                    break;
                case 50:
                    MessageText_fra = "Description de l'erreur: ";
                    MessageText_nld = "Beschrijving van de fout: ";
                    MessageText_eng = "Error description: ";
                    break;
                case 60:
                    MessageText_fra = "Une erreur s'est produite pendant l'exécution de la requête";
                    MessageText_nld = "Een fout is ontstaan tijdens het uitvoeren van het verzoek";
                    MessageText_eng = "An error has occurred during the execution of the query";
                    break;
                case 70:
                    MessageText_fra = "Pas de dossier ouvert";
                    MessageText_nld = "Geen dossier open";
                    MessageText_eng = "No dossier opened";
                    break;
                case 80:
                    MessageText_fra = "La requête concerne des tables qui contiennent des comptes confidentiels auxquels vous n'avez pas accès.";
                    MessageText_nld = "Het verzoek betreft tabellen met vertrouwelijke rekeningen en u heeft geen toegang tot deze rekeningen.";
                    MessageText_eng = "The request is for tables that contain confidential accounts to which you do not have access.";
                    break;
                case 90:
                    MessageText_fra = "Vous devez d'abord effectuer une réorganisation du dossier afin de pouvoir lancer ce type de requête";
                    MessageText_nld = "U moet het dossier reorganiseren alvorens dit type van verzoek te kunnen starten";
                    MessageText_eng = "You must first perform a reorganization of the file in order to run this type of query";
                    break;
                case 100:
                    MessageText_fra = "L'exécution de la présente requête va être ralentie par une opération de filtrage des données.";
                    MessageText_nld = "Het uitvoeren van het huidige verzoek gaat verdraagt worden door het filteren van de gegevens.";
                    MessageText_eng = "The execution of this query will be slowed by an operation of data filtering.";
                    break;
                case 110:
                    MessageText_fra = "Souhaitez-vous lancer la requête ?";
                    MessageText_nld = "Wenst u het verzoek te starten ?";
                    MessageText_eng = "Would you run the query ?";
                    break;
            }

            // 'N' selects Dutch, 'E' English, and any other value, including an empty one, French.
            switch (_user.Language)
            {
                case "N":
                    answer = MessageText_nld;
                    break;
                case "E":
                    answer = MessageText_eng;
                    break;
                default:
                    answer = MessageText_fra;
                    break;
            }
            return answer;
        }
        /// <summary>
        /// Close a pointer and the associated pointer  issued by ObdalinSqlStatement 
        /// Close Also a pointer with the same pointer
        /// </summary>
        /// <param name="hCursor"></param>
        private void CloseSqlStatement(nint hCursor)
        {
            // Execute calls this for hSqlStatement before closing the cursor alias separately.
            CurrentDBClass.CloseSqlStatement(hCursor);
        }
        private void CloseCursor(nint hCursor)
        {
            CurrentDBClass.CloseAlias(hCursor);
        }
        #endregion

        #region Special Functions
        /// <summary>
        /// Check if file Wsql.dbf exist in the specified path
        /// </summary>
        /// <param name="path_name"></param>
        /// <returns></returns>
        public bool IsFileWbSqlExist(string path_name)
        {
            // A trailing backslash is added when missing, so "C:\Data" and "C:\Data\" both check
            // C:\Data\WbSql.DBF.
            if (!path_name.EndsWith(@"\"))
            {
                path_name = path_name + @"\";
            }

            return File.Exists(path_name + "WbSql.DBF");
        }

        /// <summary>
        /// Creates WbSql.DBF in the given folder with alias SQL and three fields: IDSTR (C, 100),
        /// QUERYSTR (C, 255) and COMMENT (M, 10). Returns the result of CreateNewTable, or false
        /// with a logged error when CurrentDBClass is null.
        /// </summary>
        public bool CreateFileSql(string path_name)
        {
            if (!path_name.EndsWith(@"\"))
            {
                path_name = path_name + @"\";
            }

            string szpath = path_name;
            if (CurrentDBClass == null)
            {
                Log.Error = "No DB object";
                return false;
            }

            DbClass.FileStructure fileStructure = new DbClass.FileStructure();

            fileStructure.Path = szpath; // path name
            fileStructure.Name = "WbSql"; // nom du fichier
            fileStructure.Alias = "SQL"; //Pour avoir la sql

            fileStructure.sx_CreateField("IDSTR", "C", 100, 0);
            fileStructure.sx_CreateField("QUERYSTR", "C", 255, 0);
            fileStructure.sx_CreateField("COMMENT", "M", 10, 0);

            return CurrentDBClass.CreateNewTable(fileStructure, false);

        }

    #endregion
    }
}
