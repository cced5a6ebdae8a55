/*
 * Holds the settings of an account-transactions query and hands them to new AccountTransaction
 * objects built by Item and WichAccount. These settings include the book year, period range, type,
 * sort order, flags, and the database and parameter objects. Callers must set CurrentDB and
 * SocParam before LoadFieldDefs, the period members and the file members, because those read them;
 * the PeriodRange setter also needs Param. The PeriodRange setter turns a "from,to" pair of period
 * numbers or 8-character period labels into two two-digit codes. PrecCalcACT rebuilds a per-year
 * DBF of per-account, per-period totals summed from the ACT table, and IsFileTotPerExist checks
 * for that file.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SolnoMex.Tools;

namespace SolnoMex
{
    /// <summary>
    /// Exposed to COM under a fixed Guid. The class keeps no list of its own; each Item call builds
    /// a new AccountTransaction from the current settings.
    /// </summary>
    [Guid("0531ad55-ccff-487a-8083-93a27fee6855")]
    [ComVisible(true)]
    public class AccountTransactions : IAccountTransactions
    {
        #region Properties
        private int m_nSortOrder;
        private int m_Type;
        private int m_Genre;
        private bool m_bIsAccessToAllAccounts;
        /// <summary>
        /// The same Fields instance is given to every AccountTransaction that Item builds, so
        /// definitions loaded once by LoadFieldDefs are shared. The Type and Genre setters write
        /// into it, so it must exist when they run.
        /// </summary>
        private Fields m_Fields;
        /// <summary>
        /// Set by the host. It reaches Fields only through LoadFieldDefs, because the constructor
        /// runs before this can be set.
        /// </summary>
        private DbClass m_CurrentDB;
        private Param m_Param;
        private SocParam m_SocParam;
        /// <summary>
        /// Normally holds the converted "NN,NN" codes from the PeriodRange setter, or "1000" when
        /// Param is missing or validation fails.
        /// </summary>
        private string m_strThePeriodRange;
        /// <summary>
        /// A value of 0 stands for the company's current book year wherever a year's period labels
        /// are read.
        /// </summary>
        private int m_nTheBookyearNum;
        private bool m_bnWithMatched;
        private bool m_bnCalcSum;
        private Microsoft.Office.Interop.Excel.Application m_ExcelApp;
        private Options m_Options;
        public int SortOrder
        {
            set
            {
                m_nSortOrder = value;
            }
            get
            {
                return m_nSortOrder;
            }
        }
        public int Type
        {
            // Also written to Fields.pType, so m_Fields must already exist; the constructor
            // creates one.
            set
            {
                m_Type = value;
                m_Fields.pType = value;
            }
            get
            {
                return m_Type;
            }
        }
        public int Genre
        {
            // Also written to Fields.pGenre, with the same need for m_Fields.
            set
            {
                m_Genre = value;
                m_Fields.pGenre = value;
            }
            get
            {
                return m_Genre;
            }
        }

        public bool IsAccessToAllAccounts
        {
            set
            {
                m_bIsAccessToAllAccounts = value;
            }
            get
            {
                return m_bIsAccessToAllAccounts;
            }
        }

        public Fields FieldS
        {
            set
            {
                m_Fields = value;
            }
            get
            {
                return m_Fields;
            }
        }
        internal DbClass CurrentDB
        {
            set
            {
                m_CurrentDB = value;
            }
            get
            {
                return m_CurrentDB;
            }
        }
        public Param Param
        {
            set
            {
                m_Param = value;
            }
            get
            {
                return m_Param;
            }
        }

        internal SocParam SocParam
        {
            set
            {
                m_SocParam = value;
            }
            get
            {
                return m_SocParam;
            }
        }
        public string PeriodRange
        {
            set
            {
                // Assigned first; the early returns replace it with "1000", and the final step
                // replaces it with the two codes.
                m_strThePeriodRange = value;
                Periods yearPeriods = new Periods();
                string[] periodCodes = new string[2];
                int rangeSlot;
                string fromPeriod = "";
                string toPeriod = "";
                if(m_Param == null)
                {
                    m_strThePeriodRange = "1000";
                    ObdalinObject64.Log.Error = "No param object";
                    return;
                }
                // This is the static Tools.Tools.ValidatePeriod, not this class's own
                // ValidatePeriod. A rejected pair leaves "1000".
                if (!Tools.Tools.ValidatePeriod(value, m_Param))
                {
                    m_strThePeriodRange = "1000";
                    return;
                }
                int parsedDigit = 0;
                bool changed = false;
                // An item whose first character is not a digit is taken as a period name and
                // turned into a value by Param.TranformPeriodToVal for TheBookyearNum. Items that
                // start with a digit pass through as typed.
                if (!int.TryParse(value.Substring(0, 1), out parsedDigit) && value.Substring(0, 1) != "0")
                {
                    fromPeriod = this.Param.TranformPeriodToVal(Tools.Tools.GetItemFromList(value, 1), TheBookyearNum);
                    changed = true;
                }
                else
                {
                    fromPeriod = Tools.Tools.GetItemFromList(value, 1);
                }
                if (!int.TryParse(Tools.Tools.GetItemFromList(value, 2).Substring(0, 1), out parsedDigit) && Tools.Tools.GetItemFromList(value, 2).Substring(0, 1) != "0")
                {
                    toPeriod = this.Param.TranformPeriodToVal(Tools.Tools.GetItemFromList(value, 2), TheBookyearNum);
                    changed = true;
                }
                else
                {
                    toPeriod = Tools.Tools.GetItemFromList(value, 2);
                }
                
                // The pair is rebuilt only when a conversion happened. If both conversions give
                // blanks, it becomes "Error,Error", which the short branch below parses to 0,
                // giving "00,00".
                if(changed)
                {
                    if (fromPeriod.Trim() == "" && toPeriod.Trim()=="")
                    {
                        value = "Error,Error";
                    }
                    else
                    {
                        value = $"{fromPeriod},{toPeriod}";
                    }
                }
                // yearPeriods is set up for the SocParam's SigIndiceOfYear year and is used only
                // for its Count in the label branch.
                yearPeriods.SocParam = this.SocParam;
                yearPeriods.BookYearNum = this.SocParam.SigIndiceOfYear();
                // Only the first item's length chooses the branch. Under 8 characters, both items
                // are read as numbers: "3,12" becomes "03,12", and text that won't parse becomes
                // "00".
                if (Tools.Tools.GetItemFromList(value, 1).Length < 8)
                {
                    int i = 0;
                    string val = Tools.Tools.GetItemFromList(value, 1);
                    try
                    {
                        i = int.Parse(val);
                    }
                    catch
                    {
                    }
                    periodCodes[0] = i.ToString("00");
                    i = 0;
                    val = Tools.Tools.GetItemFromList(value, 2);
                    try
                    {
                        i = int.Parse(val);
                    }
                    catch
                    {
                    }
                    periodCodes[1] = i.ToString("00");
                }
                else
                {
                    // Otherwise each item is an 8-character label looked up in the year's PerLib
                    // string of 8-character labels, so the match offset divided by 8 is the period
                    // number. A label at offset 24 gives "03". A label that isn't found gives
                    // IndexOf -1, which integer division turns into 0, so "00".
                    for (rangeSlot = 0; rangeSlot <= 1; rangeSlot++)
                    {
                        var index = (TheBookyearNum == 0 ? this.SocParam.CurrentBookYearNum : TheBookyearNum).ToString();
                        int periodIndex = m_SocParam.PerLib(index).IndexOf(Tools.Tools.GetItemFromList(value,1+rangeSlot)) / 8;
                        periodCodes[rangeSlot] = periodIndex.ToString("00");
                        // The year's last label, at index Count minus one, is reported as the
                        // closing code "99" instead of its position.
                        if(System.Convert.ToInt32(periodCodes[rangeSlot]) + 1==yearPeriods.Count)
                        {
                            periodCodes[rangeSlot] = "99";
                        }                
                    }
                }
                m_strThePeriodRange = $"{periodCodes[0]},{periodCodes[1]}";
            }
            get
            {
                return m_strThePeriodRange;
            }
        }
        /// <summary>
        /// Only the part before the first comma is checked. A number must index a period label of
        /// the selected book year. Anything else goes through AdjustPeriode,
        /// except "0" and "00", which are always accepted.
        /// </summary>
        public bool ValidatePeriod( string strPeriod)
        {
            string adjustedPeriod;
            if(strPeriod.IndexOf(',')!=-1)
            {
                strPeriod = strPeriod.Substring(0, strPeriod.IndexOf(','));
            }
            if (strPeriod == "")
            {
                return false;
            }
            try
            {
                // When the number is out of range, for example "40" with 13 labels, Substring
                // throws. The catch then runs with strPeriod still holding the digits, so the
                // value goes to AdjustPeriode instead of failing here.
                int i = System.Convert.ToInt32(strPeriod);
                // The year's period labels are read by its number (0: the current year), listed or not.
                strPeriod = m_SocParam.PerLib((TheBookyearNum == 0 ? m_SocParam.CurrentBookYearNum : TheBookyearNum).ToString()).Substring(i * 8, 8);
                if (strPeriod == "")
                {
                    return false;
                }
            }
            catch (Exception)
            {
                if (strPeriod != "00" && strPeriod != "0")
                {
                    adjustedPeriod = this.Param.AdjustPeriode(strPeriod);
                    if (adjustedPeriod == "Error")
                    {
                        return false;
                    }
                }
            }
            
            return true;
        }
        public int TheBookyearNum
        {
            set
            {
                m_nTheBookyearNum = value;
            }
            get
            {
                return m_nTheBookyearNum;
            }
        }
        public bool WithMatched
        {
            set
            {
                m_bnWithMatched = value;
            }
            get
            {
                return m_bnWithMatched;
            }
        }
        public bool CalcSum
        {
            set
            {
                m_bnCalcSum = value;
            }
            get
            {
                return m_bnCalcSum;
            }
        }
        public  Microsoft.Office.Interop.Excel.Application ExcelApp
        {
            set
            {
                m_ExcelApp = value;
            }
            get
            {
                return m_ExcelApp;
            }
        }
        public Options Options
        {
            set
            {
                m_Options = value;
            }
            get
            {
                return m_Options;
            }
        }
        /// <summary>
        /// Write-only. A book year name is turned into TheBookyearNum through SocParam; with no
        /// SocParam, the assignment is ignored.
        /// </summary>
        public string YearTransaction
        {
            set
            {
                if (this.SocParam != null)
                {
                    TheBookyearNum = this.SocParam.GetBookyearNumFromName(value);
                }
            }
        }

        /// <summary>
        /// Passed unchanged to each AccountTransaction from Item; empty by default.
        /// </summary>
        public string CategoryFilter { set; get; } = "";

        /// <summary>
        /// Builds the path from PathName, a backslash, SocParam.Name, "_TOTPER0" and the
        /// SigIndiceOfYear index. It returns that path plus ".DBF" when the file exists, otherwise
        /// "". IsFileTotPerExist and PrecCalcACT build their name from SocShortName instead.
        /// </summary>
        public string GetThePathofExisintFile
        {
            get
            {
                string yearIndex = "";
                string strPathFile = "";

                if (m_SocParam != null)
                {

                    yearIndex = m_SocParam.SigIndiceOfYear().ToString();
                    strPathFile = m_SocParam.PathName + "\\" + m_SocParam.Name.Trim() + "_TOTPER0" + yearIndex;
                }
                if (System.IO.File.Exists(strPathFile + ".DBF") == true)
                {
                    return strPathFile + ".DBF";
                }
                else
                {
                    return "";
                }
            }
        }
        #endregion

        /// <summary>
        /// The Fields created here gets CurrentDB and SocParam while both are still null.
        /// LoadFieldDefs copies the real ones later, so call it after setting them.
        /// </summary>
        public AccountTransactions() : base()
        {
            FieldS = new Fields();
            FieldS.CurrentDB = m_CurrentDB;
            FieldS.CurrentSocParam = this.SocParam;
        }
        public void LoadFieldDefs()
        {
            // The references are copied at call time; setting CurrentDB or SocParam later does not
            // reach Fields until this runs again.
            m_Fields.CurrentDB = CurrentDB;
            m_Fields.CurrentSocParam = this.SocParam;
            m_Fields.LoadFieldDefs();
        }

        /// <summary>
        /// Each call returns a new AccountTransaction loaded with the current settings, including
        /// the already converted period range and the shared Fields object.
        /// </summary>
        public AccountTransaction Item(string range)
        {
            var LocalTrans = new AccountTransaction();
            LocalTrans.Type = m_Type;
            LocalTrans.SocParam = m_SocParam;
            LocalTrans.Db = m_CurrentDB;
            LocalTrans.FieldS = FieldS;
            LocalTrans.TheBookyearNum = TheBookyearNum;
            LocalTrans.ThePeriodRange = m_strThePeriodRange;
            LocalTrans.Param = m_Param;
            LocalTrans.WithMatched = WithMatched;
            LocalTrans.nCalcSum = CalcSum;
            LocalTrans.Range = "";
            LocalTrans.ExcelApp = m_ExcelApp;
            LocalTrans.Options = m_Options;
            LocalTrans.CategoryFilter = CategoryFilter;
            LocalTrans.SortOrder = SortOrder;
            LocalTrans.IsAccessToAllAccounts = IsAccessToAllAccounts;
            // Text with a comma goes to Range. Anything else is taken as a single Number, and
            // Range keeps the "" set above.
            if (range.IndexOf(",") != -1)
            {
                LocalTrans.Range = range;
            }
            else
            {
                LocalTrans.Number = range;
            }
            return LocalTrans;
        }

        /// <summary>
        /// Adds a trailing backslash to PathName when it lacks one, then appends Name and
        /// "_ACT.DBF". Returns "" without SocParam, and does not check whether the file exists.
        /// </summary>
        public string GetPathOfactFile
        {
            get
            {
                string strPath = "";
                if (m_SocParam != null)
                {
                    strPath = m_SocParam.PathName;
                    if (!strPath.EndsWith("\\"))
                    {
                        strPath = strPath + "\\";
                    }
                    strPath = strPath + m_SocParam.Name.Trim() + "_ACT.DBF";
                }
                return strPath;
            }
        }
        /// <summary>
        /// Teste si le fichier TotPer existe
        /// </summary>
        public bool IsFileTotPerExist
        {
            // Checks the current book year's index (SigIndiceOfYear), as PrecCalcACT names the file.
            get
            {
                if(m_SocParam !=null)
                {
                    string yearIndex = m_SocParam.SigIndiceOfYear().ToString();
                    string strFilterFile = m_SocParam.PathName + "\\" + m_SocParam.SocShortName.Trim() + "_TOTPER0" + yearIndex + ".DBF";
                    if(System.IO.File.Exists(strFilterFile))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a lighter AccountTransaction than Item: only type, database, SocParam and the
        /// access flag are set. DetermineCompte receives the account last, after those are in
        /// place.
        /// </summary>
        public AccountTransaction WichAccount(string Account, int ty)
        {
            var accountLookup = new AccountTransaction();
            accountLookup.Type = ty;
            accountLookup.Db = CurrentDB;
            accountLookup.SocParam = this.SocParam;
            accountLookup.IsAccessToAllAccounts = IsAccessToAllAccounts;
            accountLookup.DetermineCompte = Account;
            return accountLookup;
        }
        /// <summary>
        /// Creates the totals table with columns ACCTYPE (1 character), ACCOUNT (8), PERIOD (2) and
        /// a numeric 17,3 amount, then reopens it exclusively under alias ACTTOT. On success it
        /// stays open. Returns false if the database or SocParam is missing, or if creation or
        /// reopening fails.
        /// </summary>
        private bool BlnCreateFile(string the_path, string dbName)
        {
            if (m_CurrentDB == null)
            {
                ObdalinObject64.Log.Error = "No currentDB object";
                return false;
            }

            if (m_SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socParam object";
                return false;
            }
            if (!the_path.EndsWith("\\")) the_path = the_path + "\\";
            DbClass.FileStructure TheStructure = new DbClass.FileStructure();
            TheStructure.Path = the_path;
            TheStructure.Name = dbName;

            TheStructure.Alias = "ACTTOT";

            TheStructure.sx_CreateField("ACCTYPE", "C", 1, 0);
            TheStructure.sx_CreateField("ACCOUNT", "C", 8, 0);
            TheStructure.sx_CreateField("PERIOD", "C", 2, 0);

            // Euro book years get an AMOUNTEUR column, others an AMOUNT column.
            if (m_SocParam.IsBookYearInEuro())
            {
                TheStructure.sx_CreateField("AMOUNTEUR", "N", 17, 3);
            }
            else
            {
                TheStructure.sx_CreateField("AMOUNT", "N", 17, 3);
            }
            // The new table is closed and reopened so it is held under the ACTTOT alias with an
            // exclusive open.
            if (!m_CurrentDB.CreateNewTable(TheStructure, true)) { return false; }
            m_CurrentDB.FileClose("ACTTOT");
            if (!m_CurrentDB.OpenFileExternal("ACTTOT", the_path + dbName + ".dbf", "EXCLUSIVE", true, true)) { return false; }
            return true;
        }
        /// <summary>
        /// SI on choisit l'option pré-calculer des totaux ACT.
        /// </summary>
        /// <param name="TypeChoice"> TypeChoice: 0 supprime seulement le fichier des totaux, sinon lance le pré-calcul.</param>
        /// <param name="CallbackObject">  CallbackObject: Zone de texte qui affiche le compte en cours de pré-calcul.</param>
        /// <returns></returns>
        public bool PrecCalcACT(byte TypeChoice, Microsoft.Vbe.Interop.Forms.TextBox CallbackObject=null)
        {
            if (m_SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam object";
                return false;
            }
            if (m_CurrentDB == null)
            {
                ObdalinObject64.Log.Error = "No currentDB object";
                return false;
            }
            // Here yearPart is the SigIndiceOfYear index used in the file name; index 2 gives the
            // base name ending "_TOTPER02".
            string yearPart = m_SocParam.SigIndiceOfYear().ToString();
          string strPathFile = m_SocParam.PathName + "\\" + m_SocParam.SocShortName.Trim() + "_TOTPER0" + yearPart;
            string paddedAccount;
            string periodCode;
            string strField = "";
            decimal periodTotal;
            try
            {
                // Si le fichier total périodique existe on le détruit
                if (System.IO.File.Exists(strPathFile + ".DBF"))
                {
                    // ACTTOT is closed before the files are deleted. The .CDX is deleted along
                    // with the .DBF, so no old index remains for the new table.
                    m_CurrentDB.CloseAlias("ACTTOT");
                    System.IO.File.Delete(strPathFile + ".DBF");
                    System.IO.File.Delete(strPathFile + ".CDX");
                }
                // A TypeChoice of 0 stops after the deletion and leaves no totals file; any other
                // value rebuilds it.
                if (TypeChoice == 0)
                {
                    return true;
                }
                if (!BlnCreateFile(m_SocParam.PathName, m_SocParam.SocShortName.Trim() + "_TOTPER0" + yearPart))
                {
                    return false;
                }
                // BlnCreateFile leaves the table open, so it is closed here and reopened below
                // together with its .CDX.
                m_CurrentDB.CloseAlias("ACTTOT");
                // The same test as BlnCreateFile, so the totals go to the column the table has.
                if (m_SocParam.IsBookYearInEuro())
                {
                    strField = "AMOUNTEUR";
                }
                else
                {
                    strField = "AMOUNT";
                }
                m_CurrentDB.ActivateAlias("ACT");
                // The table is opened exclusively to build the index, then closed and reopened
                // SHARED for the writes.
                if (!m_CurrentDB.FileOpenExternal("ACTTOT", strPathFile + ".DBF", "EXCLUSIVE", strPathFile + ".CDX", false))
                {
                    return false;
                }
                // The GL tag keys live rows on ACCTYPE plus ACCOUNT (1 + 8 characters). Deleted
                // rows get 9 spaces, which keeps the same key width.
                DbClass.IndexStructure TheIndexStructure = new DbClass.IndexStructure("ACTTOT", "GL", strPathFile + ".CDX", "iif (.not. deleted(),acctype+account,space(9))", DbClass.IndexStructure.IndexType.idxNone, DbClass.IndexStructure.IndexDirection.idxAscend);
                IntPtr noTableHandle = IntPtr.Zero;
                m_CurrentDB.CreateNewIndexes(TheIndexStructure, noTableHandle);
                m_CurrentDB.CloseAlias("ACTTOT");
                if (!m_CurrentDB.FileOpenExternal("ACTTOT", strPathFile + ".DBF", "SHARED", strPathFile + ".CDX", false))
                {
                    return false;
                }
                // The ACF query uses the GLNUMBER tag for this file index and is bounded to "3" at
                // both ends; "3" is also the ACCTYPE written into every totals row.
                m_CurrentDB.AddQuery("ACF", "BROWACF", "GLNUMBER" + yearPart, "", 0, "3", "3", "NO COMMENT");
                m_CurrentDB.ActivateQuery("BROWACF");
                m_CurrentDB.MoveTop();
                // yearPart is reused from here on as the year part of the ACT key, not the file
                // suffix.
                yearPart = Tools.Tools.ValYear(m_SocParam.CurrentBookYearNum);
                // Period 0 is included, so 12 periods per year give passes 0 to 12, then the last
                // pass is the closing period 99.
                int closingPass = m_SocParam.NbrPerByYear() + 1;

                // Runs once per ACF record in that query; for each account, every period's total
                // is recomputed from ACT.
                while (!m_CurrentDB.SelectionEof())
                {
                    paddedAccount = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), 8);

                    if(CallbackObject!=null)
                    {
                        CallbackObject.Text= paddedAccount;
                    }
                    // With closingPass = 13, i runs from 0 to 12, then 13 is replaced by 99. The
                    // loop increment then makes i 100, which exceeds closingPass and ends the
                    // loop.
                    for (int i = 0; i <= closingPass; i++)
                    {
                        if (i == closingPass)
                        {
                            i = 99;
                        }
                        periodCode = Tools.Tools.AdjustPer(i.ToString());
                        //compte + exercice + période
                        string key = paddedAccount + yearPart + periodCode;
                        // ACT is queried on its GL tag from key to key, so only rows for this
                        // account, year and period are summed.
                        m_CurrentDB.AddQuery("ACT", "ACTRES", "GL", "", 0, key, key, "NO COMMENT");
                        m_CurrentDB.ActivateQuery("ACTRES");
                        m_CurrentDB.MoveTop();
                        periodTotal = 0;
                        while (!m_CurrentDB.SelectionEof())
                        {
                            // Rows whose amount can't be read are skipped instead of ending the
                            // run.
                            try
                            {
                                periodTotal = periodTotal + m_CurrentDB.sx_GetDouble(strField);
                            }
                            catch (Exception)
                            {
                            }
                            m_CurrentDB.MoveNext();
                        }
                        // Only nonzero totals get a row. Periods with no movements, or with
                        // movements that cancel out, leave no record.
                        if (periodTotal != 0)
                        {
                            m_CurrentDB.ActivateAlias("ACTTOT");
                            if (m_CurrentDB.RecordAdd("ACTTOT"))
                            {
                                // PutFieldValue takes field names and values in alternating order;
                                // the amount is written as text from decimal.ToString.
                                List<Object> vals = new List<Object>();
                                vals.Add("ACCTYPE"); vals.Add("3");
                                vals.Add("PERIOD"); vals.Add(periodCode);
                                vals.Add(strField);vals.Add( periodTotal.ToString());
                                vals.Add("ACCOUNT");vals.Add(paddedAccount);

                                m_CurrentDB.PutFieldValue(vals.ToArray());
                            }
                          

                        }
                    }
                    // The inner queries left ACTRES or ACTTOT active, so the ACF work area is
                    // activated again before moving to the next account.
                    m_CurrentDB.ActivateAlias("ACF");
                    m_CurrentDB.MoveNext();
                }
                // Runs once, after every account has been processed.
                m_CurrentDB.FlushAndUnLock("ACTTOT");
                return true;
            }
            catch (Exception)
            {
                // Any exception from the deletion, the table setup or the loops is caught here and
                // reported as false.
                return false;
            }
        }
    }
}
