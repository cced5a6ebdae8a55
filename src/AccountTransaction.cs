/*
 * Exposes to COM an account-transaction object that builds keyed queries through Db from a Type
 * (0, 1 or 2, per its doc comment) and an account number or range. It then either writes the
 * matching rows into an Excel worksheet or sums amounts into a balance or turnover figure. Callers
 * set Type, ThePeriodRange, TheBookyearNum and WithMatched first, because the Number and Range
 * setters read them to build the filter and to fill the key bounds kept in pScope and pRange. Both
 * Excel exports run on a worker thread held in m_Thread. The balance and turnover members change
 * the active query while they iterate, and return asterisks instead of a number when their SECRET
 * check finds a confidential account.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Vbe.Interop.Forms;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using SolnoMex.Tools;
using System.Linq;
using SolnoMex.Classes.Inner_Object;

namespace SolnoMex
{
    /// <summary>
    /// The fixed GUID, ComVisible and the AutoDual class interface let COM clients create this
    /// class and call its public members. Changing the GUID gives COM clients a different class
    /// identity.
    /// </summary>
    [Guid("b353f61d-e931-49ce-9b98-5bb8eff0143e")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AccountTransaction : Data, IAccountTransaction
    {
        /// <summary>
        /// One from/to pair of account numbers per Type: row 0, 1 or 2, with column 0 as the lower
        /// bound and column 1 as the upper bound. Only the Range setter fills it, and Balance,
        /// FastBalance, Turnover, TurnoverAcc and the report export read it, so Range must be set
        /// before them. The array has three rows, so indexing it with a Type outside 0 to 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string[,] pScope = new string[3, 2];
        /// <summary>
        /// Lower and upper period bounds taken from ThePeriodRange by the Range setter, with single
        /// quotes removed. They are both emptied when TheBookyearNum is 0. Balance and Turnover
        /// append them to each transaction key, and a lower bound of "00" switches on the
        /// carried-balance branches in Balance, FastBalance and ExportXL2Thread.
        /// </summary>
        private string[] pRange = new string[2];
        /// <summary>
        /// Currency code compared with SocParam.SocCurrency and with the ACF-&gt;CURRENCY field.
        /// </summary>
        private const string CODEEURO = "EUR";
        /// <summary>
        /// CENTRALID value that marks the account which, in CalcReport and BalanceCur, takes the
        /// total computed by Solde67 instead of its own year-1 totals.
        /// </summary>
        private const string CENTRREP67 = "REP67";
        /// <summary>
        /// Copy of SocParam.IsYear1BEFYear2EUR, taken by Balance, FastBalance, Turnover and
        /// TurnoverAcc before they call CalcReport. CalcReport reads it only for a REP67 account
        /// when the report is full.
        /// </summary>
        private bool SocYear1BefYear2Eur;
        /// <summary>
        /// Running TOTDEB1 minus TOTCRE1 total written by Solde67 and read by CalcReport and
        /// BalanceCur. BalanceCur zeroes it before deciding whether to call Solde67, so there it
        /// stays 0 unless Solde67 runs.
        /// </summary>
        private Decimal TotClasse67;

        /// <summary>
        /// Backing field of SocIsFullReport. Balance, Turnover, TurnoverAcc and one branch of
        /// FastBalance overwrite it from SocParam.IsFullBookYearReport, so a value set by a caller
        /// lasts only until one of them runs.
        /// </summary>
        private bool m_SocIsFullReport;

        /// <summary>
        /// An empty string means no category filter. ExportXL2Thread compares it, trimmed, with
        /// each account's CATEGORY, and the report export turns it into a CATEGORY='...' scope.
        /// </summary>
        private string m_strCategoryFilter = "";
        /// <summary>
        /// Defaults to false. While false, the exports mask AMOUNT and AMOUNTEUR for SECRET
        /// accounts, and the balance and turnover members run their confidentiality check.
        /// </summary>
        private bool m_bIsAccessToAllAccounts;
        /// <summary>
        /// Must be non-null before either export starts; both thread bodies log an error and stop
        /// when it is null.
        /// </summary>
        private Options m_Options;
        /// <summary>
        /// Comma-separated "from,to" pair, split with Tools.Tools.GetItemFromList. The Range setter
        /// can rewrite it in place, turning period labels into period values.
        /// </summary>
        private string m_strThePeriodRange;
        /// <summary>
        /// 0 removes the bookyear clause in the Number and Range setters. Any other value is turned
        /// into a year string through SocParam and Tools.Tools.ValYear.
        /// </summary>
        private Int32 m_nTheBookyearNum;
        /// <summary>
        /// While false, both setters add the clause ISMATCHED =.F. to their filter.
        /// </summary>
        private Boolean m_bnWithMatched;
        /// <summary>
        /// Read only by TranformPeriodToVal, which needs its BookYears and CurrentBookYearNumber.
        /// </summary>
        private Param m_Param;
        /// <summary>
        /// Last value given to Number. It is stored before any query work, so the getter returns it
        /// whatever the lookups do.
        /// </summary>
        private string m_strAccountNumber;

        public bool SocIsFullReport
        {
            get { return m_SocIsFullReport; }
            set { m_SocIsFullReport = value; }
        }

        /// <summary>
        /// 0 -> GL 
        /// 1 -> CUST 
        /// 2 -> SUPP 
        /// </summary>
        public Int32 Type
        {
            // Reads m_Type from the base type. Only 0, 1 and 2 are handled by the switches in this
            // class; any other value falls through them without building a query.
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Gets or sets the boolean to se wheter all account are accessible or not
        /// </summary>
        public bool IsAccessToAllAccounts
        {
            get { return m_bIsAccessToAllAccounts; }
            set { m_bIsAccessToAllAccounts = value; }
        }

        /// <summary>
        /// Filters on the category of accouts / customers / suppliers
        /// </summary>
        public string CategoryFilter
        {
            get { return m_strCategoryFilter; }
            set { m_strCategoryFilter = value; }
        }

        /// <summary>
        /// Gets or sets the options chosen by le user
        /// <para> only ClearSheet and NewSheet are used</para>
        /// </summary>
        public Options Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        /// <summary>
        /// Gets or sets the range of period
        /// Warning -> it depends on the language
        /// Warning set to "" for all period
        /// </summary>
        public String ThePeriodRange
        {
            get { return m_strThePeriodRange; }
            set { m_strThePeriodRange = value; }
        }

        /// <summary>
        /// Gets or sets the bookyear to work on
        /// <para>Warning set to 0 to work on all the transaction</para>
        /// </summary>
        public Int32 TheBookyearNum
        {
            get { return m_nTheBookyearNum; }
            set { m_nTheBookyearNum = value; }
        }

        /// <summary>
        /// Gets or sets the boolean it it with or without the matched transaction 
        /// <para>Waring true if with the matched transaction else if false without</para>
        /// </summary>
        public Boolean WithMatched
        {
            get { return m_bnWithMatched; }
            set { m_bnWithMatched = value; }
        }

        /// <summary>
        /// Get or set the param object
        /// </summary>
        public Param Param
        {
            get { return m_Param; }
            set { m_Param = value; }
        }

        /// <summary>
        /// Converts a period label into its period value through the second entry (ElementAt(1),
        /// zero-based) of the Periods of the bookyear numbered Param.CurrentBookYearNumber. A null
        /// Param or a bookyear with fewer than two periods throws, and the Range setter catches
        /// such exceptions around its calls.
        /// </summary>
        private string TranformPeriodToVal(string per)
        {
            Bookyear activeBookyear = Param.BookYears.GetBookYearWithBookYearNum(Param.CurrentBookYearNumber);
            Period activePeriod = activeBookyear.Periods.ElementAt(1);
            return activePeriod.NumOfPeriod(per);
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public AccountTransaction()
        {
            // An empty period range is treated by both setters as no period filter. Matched
            // transactions stay excluded until WithMatched is set to true.
            m_strThePeriodRange = "";
            m_bnWithMatched = false;
        }

        /// <summary>
        /// Retrieves the value of a field regardless the type
        /// 
        /// Exemple To get the account number of an account transaction:
        /// AT->fieldvalue("ACCOUNTGL")
        /// ATC->fieldvalue("NUMBER")
        /// ATR->fieldvalue("ACCOUNTRP")
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public object fieldvalue(string FieldName)
        {

            // The name is upper-cased, LIST is activated and moved to its top, and the field is
            // read there, so the value always comes from LIST's first record and LIST is left
            // active. A null result becomes an empty string, so COM callers always get a value.
            string upperFieldName = FieldName.ToUpper();
            Db.ActivateQuery("LIST");
            Db.MoveTop();
            object val = null;
            val = Db.GetFieldValue(upperFieldName);
            if (val != null)
            {
                return val;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Exemple To get the FieldNum field of an account transaction:
        /// AT->fieldvalue(FieldNum)
        /// </summary>
        /// <param name="FieldNum"></param>
        /// <returns></returns>
        public object fieldvalue(int FieldNum)
        {
            // The field name is taken by position from m_FieldS (the export loops call Item with 1
            // through Count) and is not upper-cased. It is then read from the top of LIST exactly
            // like the string overload.
            string FieldName = m_FieldS.Item(FieldNum).Name;

            Db.ActivateQuery("LIST");
            Db.MoveTop();
            object val = null;
            val = Db.GetFieldValue(FieldName);
            if (val != null)
            {
                return val;
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Gets or sets the account number where the Type property determines the type of the account
        /// </summary>
        public string Number
        {

            get
            {
                return m_strAccountNumber;
            }
            // Order of work: store the number, position LIST on the master record for the Type,
            // then rebuild the EXTRACTTRANSACTION query from the current Type, bookyear, matched
            // flag and period range. Master keys are a prefix digit followed by the number: "1"
            // for Type 1, "2" for Type 2, "3" for Type 0. The seek key is trimmed, but the query
            // bounds are not.
            set
            {
                // -> set [AT]
                m_strAccountNumber = value;

                // Only the master lookup depends on this test; the filter and query below are
                // built after it in every case.
                if (!(Db == null))
                {
                    switch (Type)
                    {
                        case 1:
                            Db.AddQuery("CSF", "LIST", "NUMBER", "", 0, "1" + value, "1" + value, "");
                            Db.ActivateQuery("LIST");
                            Db.SeekKey("1" + value.Trim());
                            break;
                        case 2:
                            Db.AddQuery("CSF", "LIST", "NUMBER", "", 0, "2" + value, "2" + value, "");
                            Db.ActivateQuery("LIST");
                            Db.SeekKey("2" + value.Trim());
                            break;
                        case 0:
                            // The GL index name is "GLNUMBER" followed by
                            // SocParam.SigIndiceOfYear(0), for example GLNUMBER2 when that returns
                            // 2. Solde67, IsAccountNumberConfidential, GetAccountCategory,
                            // Balance, FastBalance and DetermineCompte use the same pattern.
                            Db.AddQuery("ACF", "LIST", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3" + value, "3" + value, "");
                            Db.ActivateQuery("LIST");
                            Db.SeekKey("3" + value.Trim());
                            break;
                    }
                }

                // The Query
                string[] Periode = new string[2];

                // Double quotes are removed from each bound because the filter below wraps the
                // bounds in double quotes. For example, ThePeriodRange "01,03" gives 01 and 03
                // unchanged.
                Periode[0] = Tools.Tools.GetItemFromList(ThePeriodRange, 1).Replace("\"", "");
                Periode[1] = Tools.Tools.GetItemFromList(ThePeriodRange, 2).Replace("\"", "");

                string DefScope = "";
                Db.sx_SetScope("", "");

                // The Bookyear

                if (TheBookyearNum != 0)
                {
                    // The bookyear number goes through SocParam.ShortLabel, then back to a
                    // bookyear number through GetBookyearNumFromName, and then through
                    // Tools.Tools.ValYear. This gives the year string that the FISCANNUS clause
                    // compares with.
                    string BookyearYear = Tools.Tools.ValYear(SocParam.GetBookyearNumFromName(SocParam.ShortLabel(TheBookyearNum)));

                    // Filters use xBase syntax (.AND., .F., =, >=, <=) with double-quoted
                    // literals. The Range setter builds the same kind of filter with single
                    // quotes.
                    DefScope = ConstVariables.FISCANNUS + "=\"" + BookyearYear + "\"";
                }

                if (WithMatched != true)
                {
                    // A clause is joined with " .AND. " only when DefScope already has text, so
                    // the filter never starts with an operator. With bookyear 0 and WithMatched
                    // false, DefScope is just ISMATCHED =.F..
                    DefScope = DefScope + (DefScope.Trim() == "" ? "" : " .AND. ") + "ISMATCHED =.F.";
                }

                // The periode range
                if (!(Periode[0].Trim() == "" | Periode[1].Trim() == ""))
                {
                    // The period clause is added only when both bounds are non-blank, so a single
                    // missing bound drops period filtering entirely. With periods 01 and 03 and no
                    // other clause, DefScope becomes PERIOD>="01" .AND. PERIOD<="03".
                    if (DefScope.Trim() == "")
                        DefScope = "PERIOD>=\"" + Periode[0] + "\" .AND. PERIOD<=\"" + Periode[1] + "\"";
                    else
                        DefScope = DefScope + " .AND. PERIOD>=\"" + Periode[0] + "\" .AND. PERIOD<=\"" + Periode[1] + "\"";
                }



                // EXTRACTTRANSACTION is built on alias ACT with DefScope as its filter. GL uses
                // the GL index with the bare number as both bounds; customer and supplier use
                // GLCUSTSUPP with the Type digit in front of the number. The query is activated
                // and left at its top record.
                switch (Type)
                {
                    case 0:
                        Db.AddQuery("ACT", "EXTRACTTRANSACTION", "GL", DefScope, 0, value, value, "NO COMMENT");
                        Db.ActivateQuery("EXTRACTTRANSACTION");
                        Db.MoveTop();
                        break;
                    case 1:
                        Db.AddQuery("ACT", "EXTRACTTRANSACTION", "GLCUSTSUPP", DefScope, 0, "1" + value, "1" + value, "NO COMMENT");
                        Db.ActivateQuery("EXTRACTTRANSACTION");
                        Db.MoveTop();
                        break;
                    case 2:
                        Db.AddQuery("ACT", "EXTRACTTRANSACTION", "GLCUSTSUPP", DefScope, 0, "2" + value, "2" + value, "NO COMMENT");
                        Db.ActivateQuery("EXTRACTTRANSACTION");
                        Db.MoveTop();
                        break;
                }
            }
        }

        /// <summary>
        /// set a range of account number
        /// <para>Avaible only for ExportExcelWithReport</para>
        /// </summary>
        public string Range
        {
            // Splits "from,to" into pScope for the current Type, may convert ThePeriodRange from
            // labels to period values, and fills pRange. It then rebuilds the LIST query on ACT
            // over the account range. Type must therefore be set before Range. Example: Type 1 and
            // "100,200" give the LIST bounds "1100" and "1200".
            set
            {
                pScope[Type, 0] = Tools.Tools.GetItemFromList(value, 1);
                pScope[Type, 1] = Tools.Tools.GetItemFromList(value, 2);
                // When the second item is blank, the range covers one account: "400" alone gives
                // pScope[Type,0] = pScope[Type,1] = "400".
                if (pScope[Type, 1].Trim() == "") { pScope[Type, 1] = pScope[Type, 0]; }

                // Transform the period in number
                // If there is a period range
                try
                {
                    int dummy;
                    // Conversion runs only when the first character is not a digit, that is when
                    // the range holds labels; "01,03" is kept as it is. An empty ThePeriodRange
                    // makes Substring throw, the catch handles it, and the range stays empty.
                    if ((!int.TryParse(ThePeriodRange.Substring(0, 1), out dummy) && ThePeriodRange.Substring(0, 1) != "0"))
                    {
                        string per1 = TranformPeriodToVal(Tools.Tools.GetItemFromList(ThePeriodRange, 1));
                        string per2 = TranformPeriodToVal(Tools.Tools.GetItemFromList(ThePeriodRange, 2));

                        // ThePeriodRange is overwritten, so later calls to Number, Range or the
                        // exports see the converted values, not the original labels.
                        ThePeriodRange = per1 + "," + per2;
                    }
                }
                catch
                {
                    // Any failure in the conversion leaves ThePeriodRange unchanged, except that a
                    // null range becomes an empty string.
                    if (ThePeriodRange == null) { ThePeriodRange = ""; }
                }


                // The Query
                pRange[0] = Tools.Tools.GetItemFromList(ThePeriodRange, 1).Replace("'", "");
                // Single quotes are removed because the filter below wraps each bound in single
                // quotes.
                pRange[1] = Tools.Tools.GetItemFromList(ThePeriodRange, 2).Replace("'", "");

                string DefScope = "";
                Db.sx_SetScope("", "");

                // The Bookyear

                if (TheBookyearNum != 0)
                {
                    string BookyearYear = Tools.Tools.ValYear(SocParam.GetBookyearNumFromName(SocParam.ShortLabel(TheBookyearNum)));
                    // Same year lookup as in the Number setter, quoted with single quotes here.
                    DefScope = ConstVariables.FISCANNUS + "='" + BookyearYear + "'";

                }
                else
                {
                    // With bookyear 0, records whose DBKCODE is REOPEN are left out and both
                    // period bounds are cleared. No period clause is added, and pRange stays empty
                    // for the key bounds that Balance and Turnover build later.
                    DefScope = "DBKCODE <> 'REOPEN'";
                    pRange[0] = "";
                    pRange[1] = "";
                }

                if (WithMatched != true)
                {
                    // Same joining rule as in the Number setter: " .AND. " only after existing
                    // text.
                    DefScope = DefScope + (DefScope.Trim() == "" ? "" : " .AND. ") + "ISMATCHED =.F.";
                }


                // The periode range
                if (!(pRange[0].Trim() == "" | pRange[1].Trim() == ""))
                {
                    // Example: with a bookyear set, WithMatched false and periods 01 to 03, the
                    // filter is the FISCANNUS clause, then .AND. ISMATCHED =.F. .AND. PERIOD>='01'
                    // .AND. PERIOD<='03'.
                    if (DefScope.Trim() == "")
                        DefScope = "PERIOD>='" + pRange[0] + "' .AND. PERIOD<='" + pRange[1] + "'";
                    else
                        DefScope = DefScope + " .AND. PERIOD>='" + pRange[0] + "' .AND. PERIOD<='" + pRange[1] + "'";
                }



                // LIST is registered here but not activated; ExportXL2Thread and the report export
                // activate it themselves. GL bounds are the bare numbers on the GL index. Customer
                // and supplier bounds carry the Type digit on GLCUSTSUPP.
                switch (Type)
                {
                    case 0:
                        Db.AddQuery("ACT", "LIST", "GL", DefScope, 0, pScope[0, 0], pScope[0, 1], "NO COMMENT");
                        break;
                    case 1:
                        Db.AddQuery("ACT", "LIST", "GLCUSTSUPP", DefScope, 0, "1" + pScope[1, 0], "1" + pScope[1, 1], "NO COMMENT");
                        break;
                    case 2:
                        Db.AddQuery("ACT", "LIST", "GLCUSTSUPP", DefScope, 0, "2" + pScope[2, 0], "2" + pScope[2, 1], "NO COMMENT");
                        break;
                }

            }
        }

        /// <summary>
        /// Export the transactions in excel sheet
        /// </summary> 
        public void ExportXL()
        {
            // Delegates to ExportXL2 with an empty document name, so it returns only when the
            // plain export has finished.
            ExportXL2("");
        }

        #region THREADS
        /// <summary>
        /// Optional TextBox that receives "line;total" progress text from the worker threads; null
        /// turns progress reporting off. It is written from the worker thread, not from the thread
        /// that set it.
        /// </summary>
        protected Microsoft.Vbe.Interop.Forms.TextBox m_pObj_callBack;

        /// <summary>
        /// Must be called before an export starts for that export to report progress.
        /// </summary>
        public void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject)
        {
            m_pObj_callBack = CallbackObject;
        }
        #endregion

        #region PRIVATE

        /// <summary>
        /// Computes the carried-forward balance of the current master record from its year-1 totals
        /// (totdeb1, totcre1, totcur1). For ACF, accounts whose number starts with 6 or 7 give 0
        /// unless the report is full, and a REP67 account takes the Solde67 total instead. CSF
        /// masters use plain debit minus credit. Amounts are divided by COURSEURO when
        /// IsYear1BEFYear2EUR is set. Total "D" keeps only positive results, and "C" keeps only
        /// negative ones.
        /// </summary>
        private Decimal CalcReport(string masterAlias, string QueryName = "", string Total = "")
        {

            Decimal Amount;
            Amount = 0;

            if (masterAlias == "ACF")
            {
                // "67".IndexOf on the first character is -1 for anything but "6" or "7". Example:
                // number "604000" without a full report leaves Amount at 0, while "400000" goes on
                // to the balance.
                if ("67".IndexOf(Db.sx_GetString("NUMBER").Substring(0, 1)) == -1 || SocIsFullReport == true)
                {
                    if (this.SocParam.IsYear1BEFYear2EUR == false)
                    {
                        // Year-1 debit minus credit, for example 1500.00 - 400.00 = 1100.00.
                        Amount = Db.sx_GetDouble("totdeb1") - Db.sx_GetDouble("totcre1");
                    }
                    else
                    {

                        // A euro account whose CENTRALID starts with F takes totcur1 as it is. The
                        // appended space stops Substring(0, 1) from throwing on an empty
                        // CENTRALID.
                        if (Db.sx_GetString("ACF->CURRENCY") == CODEEURO && ((Db.sx_GetString("ACF->CENTRALID") + " ").Substring(0, 1)) == "F")
                        {
                            Amount = Db.sx_GetDouble("totcur1");
                        }
                        else
                        {
                            // Other accounts are divided by COURSEURO and rounded to two decimals;
                            // for example, 403.399 gives 10.00.
                            Amount = Math.Round((Db.sx_GetDouble("totdeb1") - Db.sx_GetDouble("totcre1")) / COURSEURO, 2);
                        }
                    }
                }


                // This test comes after the amount above and replaces it. Without a full report,
                // the REP67 account takes TotClasse67 (divided by COURSEURO when
                // IsYear1BEFYear2EUR is set). With a full report and SocYear1BefYear2Eur set, it
                // is forced to 0; otherwise it keeps the amount computed above.
                if (Db.sx_GetString("CENTRALID").Trim() == CENTRREP67)
                {
                    if (SocIsFullReport == false)
                    {
                        if (this.SocParam.IsYear1BEFYear2EUR == false)
                        {
                            if (QueryName.Trim() != "")
                            {
                                // Solde67 reactivates the named query at its saved record, or LIST
                                // when no name is given, so a caller looping over that query can
                                // continue.
                                Solde67(QueryName);
                            }
                            else
                            {
                                Solde67();
                            }
                            Amount = TotClasse67;
                        }
                        else
                        {
                            Solde67(QueryName);
                            Amount = Math.Round(TotClasse67 / COURSEURO, 2);
                        }
                    }
                    else if (SocYear1BefYear2Eur == true)
                    {
                        Amount = 0;
                    }
                }
            }
            else
            {
                // CSF masters get no class 6/7 rule and no REP67 handling: only year-1 debit minus
                // credit, converted when IsYear1BEFYear2EUR is set.
                if (this.SocParam.IsYear1BEFYear2EUR == false)
                {
                    Amount = Amount + Db.sx_GetDouble("totdeb1") - Db.sx_GetDouble("totcre1");
                }
                else
                {
                    // Exchange at the euro rate
                    Amount += Math.Round((Db.sx_GetDouble("totdeb1") - Db.sx_GetDouble("totcre1")) / COURSEURO, 2);
                }
            }

            // Example with Amount -250: "D" gives 0, "C" gives -250, and any other Total gives
            // -250.
            switch (Total)
            {
                case "D":
                    if (Amount < 0) { Amount = 0; }
                    break;
                case "C":
                    if (Amount > 0) { Amount = 0; }
                    break;
                default:
                    break;
            }

            return Amount;
        }


        /// <summary>
        /// Sums TOTDEB1 - TOTCRE1 into TotClasse67 over an ACF query named UPD67 with key bounds
        /// "36" to "37". It then reactivates QueryName (or LIST when QueryName is empty) and moves
        /// back to the record number saved before. When Db is null it only logs an error, and
        /// TotClasse67 keeps its previous value.
        /// </summary>
        private void Solde67(string QueryName = "")
        {



            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No db object initialized";
                return;
            }

            // Save the Query
            int LastRecord;
            string ActQueryName = "";
            if (QueryName != "")
            {
                ActQueryName = QueryName;
            }

            // RecNo is saved before the query changes, so MoveAbsolute can put the caller's query
            // back on the same record afterwards.
            LastRecord = Db.RecNo();

            // Chaning the query
            Db.AddQuery("ACF", "UPD67", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "36", "37", "NO COMMENT");
            Db.ActivateQuery("UPD67");

            // Reset on every call, so the total is recomputed from scratch rather than added to an
            // earlier result.
            TotClasse67 = 0;


            // Boucle
            Db.MoveTop();
            while (Db.SelectionEof() == false)
            {
                TotClasse67 += Db.sx_GetDouble("TOTDEB1") - Db.sx_GetDouble("TOTCRE1");
                Db.MoveNext();
            }

            if (QueryName != "")
            {
                Db.ActivateQuery(ActQueryName);
            }
            else
            {
                Db.ActivateQuery("LIST");
            }
            // Restoring the record matters because CalcReport is called inside loops that call
            // MoveNext on the reactivated query right after.
            Db.MoveAbsolute(LastRecord);





        }

        //Exchange the euro in Franc
        private const Decimal COURSEURO = 40.3399m;

        /// <summary>
        /// Reads ACF-&gt;SECRET on the record that is current when it is called. It returns true
        /// only when the value's text converts to true. Convert.ToBoolean accepts only "True" or
        /// "False" in any case and throws FormatException on other text.
        /// </summary>
        private bool IsConfidential(string accountNumber)
        {
            object result = this.Db.GetFieldValue("ACF->SECRET");
            if (result != null && Convert.ToBoolean(result.ToString()) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans forward from the current record of the active query and stops at the first record
        /// whose ACF-&gt;SECRET is true, leaving the cursor there; otherwise it reads to the end.
        /// Callers activate the query and call MoveTop before the scan, and again before their own
        /// loop, because the scan uses up the position.
        /// </summary>
        private bool IsAccountConfidential()
        {
            while (Db.SelectionEof() == false)
            {
                object result = Db.GetFieldValue("ACF->SECRET");
                if (result != null)
                {
                    if (Convert.ToBoolean(result.ToString()) == true)
                    {
                        return true;
                    }
                }
                Db.MoveNext();
            }

            return false;
        }
        #endregion

        #region ExportationExcel

        /// <summary>
        /// Starts the report export on a new thread and returns at once, unlike ExportXL2, which
        /// waits. A failing Start is only written to the console. m_Thread and m_docname are shared
        /// with ExportXL2, so starting either export replaces the thread that IsThreadRunning
        /// reports on.
        /// </summary>
        public void ExportExcelWithReport2(string docname)
        {
            // Starts the worker thread
            m_docname = docname;
            m_Thread = LoggedThread(ExportExcelWithReport2Thread);

            try
            {
                m_Thread.Start();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The worker most recently started by either export entry point; IsThreadRunning and the
        /// wait loop in ExportXL2 read it.
        /// </summary>
        private System.Threading.Thread m_Thread;
        /// <summary>
        /// Set from the docname argument by both export entry points.
        /// </summary>
        private string m_docname;

        /// <summary>
        /// Worker-thread body of ExportExcelWithReport2. For each master account in "BROGEN", the
        /// account's transaction list is rebuilt through Range, a report line is written when the
        /// carried balance is not zero, and then its transactions are written row by row. Range and
        /// Type must be set before it runs. Screen updating and automatic calculation are turned
        /// off during the export and restored at the end.
        /// </summary>
        private void ExportExcelWithReport2Thread()
        {
            // Line is the next worksheet row to write, firstDataRow the first row used by the sort
            // and sum formulas, and firstColumn the active cell's column. columnOffset is reused
            // in each phase with a different starting value: -firstColumn for row slots, 0 for
            // column formatting, and firstColumn for the sum row.
            Int32 Line, firstDataRow, recordTotal, firstColumn, i;
            Int32 columnOffset = 0;
            string CategoryScope = "";
            string masterAlias = "";
            // Becomes true once any transaction row has AMOUNT or AMOUNTEUR masked. From then on,
            // every numeric total in the sum row is written as asterisks instead of a formula.
            bool amountMasked = false;

            Decimal solde;
            solde = 0;


            // When the Excel application or the options object is missing, the problem is logged
            // and the thread ends before touching any workbook.
            if (ExcelApp == null)
            {
                ObdalinObject64.Log.Error = "No excel object";
                return;
            }

            if (m_Options == null)
            {
                ObdalinObject64.Log.Error = "No option object";
                return;
            }

            // Open the excel file in the desktop
            Workbooks Wkbs = ExcelApp.Workbooks;

            // With no workbook open, one is added with three sheets, so ActiveWorkbook below
            // refers to a workbook.
            if (Wkbs.Count == 0)
            {
                ExcelApp.SheetsInNewWorkbook = 3;
                Wkbs.Add(System.Type.Missing);
            }

            // Screen updating and automatic calculation are turned off before any cell is written,
            // so Excel does not redraw or recalculate after each write.
            ExcelApp.ScreenUpdating = false;
            ExcelApp.Calculation = XlCalculation.xlCalculationManual;
            Workbook Wkb = ExcelApp.ActiveWorkbook;
            // Add a new worksheet

            Sheets Ssheet = Wkb.Sheets;

            // NewSheet takes priority over ClearSheet. With neither set, output goes into the
            // current sheet from the active cell. Sheets.Add with every argument missing inserts a
            // sheet before the active one and makes it active.
            if (this.Options.NewSheet == true)
            {
                Ssheet.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
            else if (this.Options.ClearSheet == true)
            {
                ResetSheet();
            }


            // Single quotes are removed because the scope wraps the value in single quotes; for
            // example, a filter A'B becomes CATEGORY='AB'.
            if (CategoryFilter != null && CategoryFilter.Trim() != String.Empty)
            {
                CategoryScope = "CATEGORY='" + CategoryFilter.Replace("'", "") + "'";
            }

            // BROGEN lists the master records of the current pScope range, filtered by category.
            // The GL case uses the index GLNUMBER2 directly instead of the year-dependent name
            // used elsewhere. masterAlias tells the loop below which alias to step through.
            switch (Type)
            {
                case 0:
                    Db.AddQuery("ACF", "BROGEN", "GLNUMBER2", CategoryScope, 0, "3" + pScope[Type, 0], "3" + pScope[Type, 1], "");
                    Db.ActivateQuery("BROGEN");
                    Db.MoveTop();
                    masterAlias = "ACF";
                    break;
                case 1:
                    Db.AddQuery("CSF", "BROGEN", "NUMBER", CategoryScope, 0, "1" + pScope[Type, 0], "1" + pScope[Type, 1], "");
                    Db.ActivateQuery("BROGEN");
                    Db.MoveTop();
                    masterAlias = "CSF";
                    break;
                case 2:
                    Db.AddQuery("CSF", "BROGEN", "NUMBER", CategoryScope, 0, "2" + pScope[Type, 0], "2" + pScope[Type, 1], "");
                    Db.ActivateQuery("BROGEN");
                    Db.MoveTop();
                    masterAlias = "CSF";
                    break;
            }

            // Ensures the workbook has at least two sheets; output still goes to the sheet that is
            // active.
            if (Ssheet.Count < 2)
            {
                Ssheet.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
            // The current worksheet
            Worksheet WkSheet;

            // The range

            WkSheet = (Worksheet)ExcelApp.ActiveWindow.ActiveSheet;

            Range ActiveCell = ExcelApp.ActiveCell;
            // Output starts at the user's active cell. firstDataRow keeps that first row for the sort
            // and the sum formulas.
            Line = ActiveCell.Row;
            firstDataRow = Line;
            firstColumn = ActiveCell.Column;
            // The wait cursor is shown from here until it is reset to the default near the end of
            // the method.
            Cursor.Current = Cursors.WaitCursor;

            //'Add the title row
            columnOffset = 0;
            // Each visible field writes its name into a cell, appends its caption to the cell's
            // comment, and gets fill ColorIndex 15. AddComment raises an error when the cell
            // already has a comment; the empty catch absorbs it, and the caption is appended to
            // the existing comment text.
            if (this.Options.WithTitle)
            {
                for (i = 1; i <= FieldS.Count; i++)
                {
                    if (FieldS.Item(i).Visible)
                    {
                        Range Cell = (Range)WkSheet.Cells[Line, firstColumn + columnOffset];
                        Cell.FormulaArray = FieldS.Item(i).Name;
                        try
                        {
                            Cell.AddComment();
                        }
                        catch
                        {

                        }
                        Cell.Comment.Text(Cell.Comment.Text() + FieldS.Item(i).Caption, System.Type.Missing, System.Type.Missing);
                        Cell.Interior.ColorIndex = 15;
                        columnOffset += 1;

                        // Each cell range is released as soon as it has been used, so Excel is not
                        // left holding one COM reference per title cell.
                        Marshal.ReleaseComObject(Cell);
                        Cell = null;
                    }
                }
                // Line now points below the title row, while firstDataRow still points at the
                // title row until the sort step moves it down.
                Line = Line + 1;
            }

            //'Export champ
            recordTotal = Db.SelectionRecCount;

            Range sheetCells = WkSheet.Cells;
            // For each BROGEN master, the loop rebuilds LIST for that one account through the
            // Range setter and computes the carried balance on the master. It writes a report line
            // when that balance is non-zero, writes every LIST transaction, and then steps the
            // master and checks for progress and cancellation.
            while (Db.SelectionEof() == false)
            {
                // Rows are written from the active column, so firstColumn + columnOffset starts at slot 0.
                columnOffset = -firstColumn;
                // Zero-based object array with one slot per field, visible or not, written across
                // the row from firstColumn to firstColumn + Count - 1. It is created once per
                // master account and reused for that account's report line and transaction rows.
                Array rowValues = System.Array.CreateInstance(typeof(object), m_FieldS.Count);
                Db.ActivateAlias("ACT");
                // The Range setter receives "N,N" for the master number N, for example
                // "400000,400000", so LIST covers only this account. It also runs the period
                // conversion on ThePeriodRange again each time. A null NUMBER gives ",", which is
                // an empty range.
                Range = Db.GetFieldValue(masterAlias + "->NUMBER")?.ToString() + "," + Db.GetFieldValue(masterAlias + "->NUMBER")?.ToString();
                Db.ActivateQuery("LIST");
                Db.MoveTop();
                // LIST is left at its top for the transaction loop, and the master alias is made
                // active so that CalcReport reads the master's totals.
                Db.ActivateAlias(masterAlias);
                // GL passes "BROGEN", so a Solde67 call inside CalcReport returns to BROGEN at its
                // saved record. CSF masters pass no query name; CalcReport calls Solde67 only for
                // ACF.
                switch (Type)
                {
                    case 0:

                        solde = CalcReport("ACF", "BROGEN");
                        break;
                    case 1:

                        solde = CalcReport("CSF");
                        break;
                    case 2:

                        solde = CalcReport("CSF");
                        break;
                }

                // ACT is made active again so the report line and transaction fields below are
                // read from the transaction side.
                Db.ActivateAlias("ACT");

                // The report line of the account
                if (solde != 0)
                {
                    Range reportRow;
                    Range reportRowFirst;
                    Range reportRowLast;

                    // Report and transaction rows span m_FieldS.Count cells from firstColumn, one
                    // per field, and each is written with a single set_Value call instead of one
                    // COM call per cell.
                    reportRowFirst = (Range)WkSheet.Cells[Line, firstColumn];
                    reportRowLast = (Range)WkSheet.Cells[Line, firstColumn + m_FieldS.Count - 1];

                    reportRow = WkSheet.Range[reportRowFirst, reportRowLast];
                    for (i = 1; i <= FieldS.Count; i++)
                    {
                        // The slot firstColumn + columnOffset starts at 0 and advances only for
                        // visible fields. Example with fields A visible, B hidden and C visible: A
                        // goes to slot 0, and C goes to slot 1.
                        rowValues.SetValue("", firstColumn + columnOffset);
                        if (FieldS.Item(i).Visible)
                        {
                            // On the report line, AMOUNTEUR shows the carried balance, COMMENT
                            // shows LanguageSwitcher.Translate(2020, "F"), and the account column
                            // shows the master number. Every other visible field stays empty.
                            if (FieldS.Item(i).Name.Trim() == "AMOUNTEUR")
                            {
                                // Masking the balance here does not set amountMasked, so the sum
                                // row is unaffected by it.
                                if (IsConfidential(Db.sx_GetString("ACCOUNTGL")))
                                {
                                    rowValues.SetValue("*************", firstColumn + columnOffset);
                                }
                                else
                                {
                                    rowValues.SetValue(solde, firstColumn + columnOffset);
                                }

                            }
                            else if (FieldS.Item(i).Name.Trim() == "COMMENT")
                            {
                                rowValues.SetValue(LanguageSwitcher.Translate(2020, "F"), firstColumn + columnOffset);
                            }
                            else if (FieldS.Item(i).Name.Trim() == "ACCOUNTGL" && Type == 0)
                            {
                                object rslt = Db.GetFieldValue("ACF->NUMBER");
                                if (rslt != null)
                                {
                                    // GL numbers are right-trimmed, while the customer or supplier
                                    // number below is written as read.
                                    rowValues.SetValue(rslt.ToString().TrimEnd(), firstColumn + columnOffset);
                                }
                            }
                            else if (FieldS.Item(i).Name.Trim() == "ACCOUNTRP" && Type != 0)
                            {
                                object rslt = Db.GetFieldValue("CSF->NUMBER");
                                if (rslt != null)
                                {
                                    rowValues.SetValue(rslt.ToString(), firstColumn + columnOffset);
                                }
                            }

                            columnOffset = columnOffset + 1;
                        }

                    }

                    // One COM call writes the whole row, then the three ranges are released.
                    reportRow.set_Value(System.Type.Missing, rowValues);
                    Marshal.ReleaseComObject(reportRow);
                    reportRow = null;

                    Marshal.ReleaseComObject(reportRowLast);
                    reportRowLast = null;

                    Marshal.ReleaseComObject(reportRowFirst);
                    reportRowFirst = null;
                    Line = Line + 1;
                }

                // The transactions of the account
                while (Db.SelectionEof() == false)
                {
                    Range transRow;
                    Range transRowFirst;
                    Range transRowLast;
                    // Inner loop over this account's LIST records, one sheet row per transaction.
                    transRowFirst = (Range)WkSheet.Cells[Line, firstColumn];
                    transRowLast = (Range)WkSheet.Cells[Line, firstColumn + m_FieldS.Count - 1];

                    transRow = WkSheet.Range[transRowFirst, transRowLast];
                    for (i = 1; i <= FieldS.Count; i++)
                    {
                        // Every slot is blanked first, so values from the report line or from the
                        // previous transaction do not remain in slots that this row does not fill.
                        rowValues.SetValue("", i - 1);
                    }
                    // Three branches: full access writes every visible field that has no
                    // Expression; a SECRET current ACF record masks AMOUNT and AMOUNTEUR;
                    // otherwise fields are written as in the full-access branch, with DUEDATE also
                    // treated as a date.
                    if (IsAccessToAllAccounts == true)
                    {
                        columnOffset = -firstColumn;
                        for (i = 1; i <= FieldS.Count; i++)
                        {
                            // Fields with a non-empty Expression are skipped and do not advance
                            // the slot index, so they never reach the sheet.
                            if (FieldS.Item(i).Visible && FieldS.Item(i).Expression.Trim() == "")
                            {

                                // Dates are passed to Excel as raw values, so the column's number
                                // format can display them. Numeric fields go through
                                // Tools.Tools.FormatValueToExcelString with the field's Format,
                                // and any other value becomes a right-trimmed string.
                                if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).GetFieldType == "Date")
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (rslt != null)
                                    {
                                        rowValues.SetValue(rslt, firstColumn + columnOffset);
                                    }
                                }
                                else
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (rslt != null)
                                    {
                                        if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                        {
                                            rowValues.SetValue(Tools.Tools.FormatValueToExcelString(rslt, FieldS.Item(i).Format), firstColumn + columnOffset);
                                        }
                                        else
                                        {
                                            rowValues.SetValue(rslt.ToString().TrimEnd(), firstColumn + columnOffset);
                                        }
                                    }
                                }


                                columnOffset = columnOffset + 1;
                            }


                        }
                    }
                    else if (IsConfidential(Db.sx_GetString("ACCOUNTGL")))
                    {
                        columnOffset = -firstColumn;
                        for (i = 1; i <= FieldS.Count; i++)
                        {
                            rowValues.SetValue("", firstColumn + columnOffset);
                            if (FieldS.Item(i).Visible && FieldS.Item(i).Expression.Trim() == "")
                            {
                                if (FieldS.Item(i).Name == "AMOUNT" || FieldS.Item(i).Name == "AMOUNTEUR")
                                {
                                    rowValues.SetValue("*************", firstColumn + columnOffset);
                                    // Once set, this stays true for the rest of the export.
                                    amountMasked = true;
                                }
                                else if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).GetFieldType == "Date")
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (rslt != null)
                                    {
                                        rowValues.SetValue(rslt, firstColumn + columnOffset);
                                    }
                                }
                                else
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (rslt != null)
                                    {
                                        if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                        {
                                            rowValues.SetValue(Tools.Tools.FormatValueToExcelString(rslt, FieldS.Item(i).Format), firstColumn + columnOffset);
                                        }
                                        else
                                        {
                                            rowValues.SetValue(rslt.ToString().TrimEnd(), firstColumn + columnOffset);
                                        }
                                    }
                                }
                                columnOffset = columnOffset + 1;
                            }

                        }
                    }
                    else
                    {
                        columnOffset = -firstColumn;
                        for (i = 1; i <= FieldS.Count; i++)
                        {
                            if (FieldS.Item(i).Visible && FieldS.Item(i).Expression.Trim() == "")
                            {
                                // Unlike the two branches above, this one also writes DUEDATE as a
                                // raw date value.
                                if (FieldS.Item(i).Name == "DATE" || FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DUEDATE" || FieldS.Item(i).GetFieldType == "Date")
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (rslt != null)
                                    {
                                        rowValues.SetValue(rslt, firstColumn + columnOffset);
                                    }
                                }
                                else
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (rslt != null)
                                    {
                                        if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                        {
                                            rowValues.SetValue(Tools.Tools.FormatValueToExcelString(rslt, FieldS.Item(i).Format), firstColumn + columnOffset);
                                        }
                                        else
                                        {
                                            rowValues.SetValue(rslt.ToString().TrimEnd(), firstColumn + columnOffset);
                                        }
                                    }
                                }
                                columnOffset = columnOffset + 1;
                            }

                        }
                    }

                    transRow.set_Value(System.Type.Missing, rowValues);
                    Marshal.ReleaseComObject(transRowLast);
                    transRowLast = null;
                    Marshal.ReleaseComObject(transRowFirst);
                    transRowFirst = null;
                    Marshal.ReleaseComObject(transRow);
                    transRow = null;
                    // Line advances once for each transaction row written, then MoveNext steps
                    // LIST.
                    Line = Line + 1;
                    Db.MoveNext();
                }

                // The master alias is made active before MoveNext, so the outer loop steps BROGEN
                // and not LIST.
                Db.ActivateAlias(masterAlias);
                Db.MoveNext();
                // Progress and cancellation are checked only after an account whose rows leave
                // Line on a multiple of 100. For example, Line going from 98 to 103 skips the
                // check. A cancellation ends the outer loop, but the formatting, sort and totals
                // below still run.
                if (Line % 100 == 0)
                {
                    if (m_pObj_callBack != null)
                    {
                        m_pObj_callBack.Text = Line.ToString() + ";" + recordTotal.ToString();
                    }
                    if (m_pCancelProcess == true)
                    {
                        break;
                    }
                }
            }


            // Second pass over the fields. Date columns get dd/mm/yyyy and right alignment, other
            // columns get the field's Format, and numeric columns are right-aligned. columnOffset
            // restarts at 0 and ends equal to the number of visible fields, which the sort area
            // uses.
            columnOffset = 0;
            for (i = 1; i <= FieldS.Count; i++)
            {
                if (FieldS.Item(i).Visible)
                {
                    Range RangeCol = (Range)WkSheet.Columns[firstColumn + columnOffset, System.Type.Missing];
                    if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).GetFieldType == "Date")
                    {
                        RangeCol.NumberFormat = "dd/mm/yyyy";
                        RangeCol.HorizontalAlignment = XlHAlign.xlHAlignRight;
                        RangeCol.AutoFit();
                    }
                    else
                    {
                        RangeCol.NumberFormat = FieldS.Item(i).Format;
                        RangeCol.WrapText = false;
                        RangeCol.AutoFit();
                    }

                    //Mise à droite des champs numériques
                    if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                    {
                        RangeCol.HorizontalAlignment = XlHAlign.xlHAlignRight;

                    }
                    columnOffset = columnOffset + 1;

                    Marshal.ReleaseComObject(RangeCol);
                    RangeCol = null;
                }


            }
            //'Sorting with a param
            if (SortOrder > 0)
            {
                // With a title row, the sort starts one row lower so the titles stay on top.
                // SortOrder picks a column inside the sort area, counting from 1.
                if (m_Options.WithTitle)
                {
                    firstDataRow = firstDataRow + 1;
                }

                Range sortFirstCell;
                Range sortLastCell;
                Range sortArea;

                sortFirstCell = (Range)WkSheet.Cells[firstDataRow, firstColumn];
                // The area runs from firstDataRow to row Line and from firstColumn to firstColumn
                // plus the count of visible fields. Example: start row 5 with a title and 3 rows
                // written gives rows 6 to 9.
                sortLastCell = (Range)WkSheet.Cells[Line, firstColumn + columnOffset];
                sortArea = WkSheet.Range[sortFirstCell, sortLastCell];
                // xlNo tells Excel there is no header row inside the area, because the title row
                // is already outside it.
                sortArea.Sort(sortArea.Columns[SortOrder, System.Type.Missing], XlSortOrder.xlAscending, System.Type.Missing,
                    System.Type.Missing, XlSortOrder.xlAscending, System.Type.Missing, XlSortOrder.xlAscending, XlYesNoGuess.xlNo,
                    System.Type.Missing, System.Type.Missing, XlSortOrientation.xlSortColumns, XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal,
                    XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);

                Marshal.ReleaseComObject(sortArea);
                sortArea = null;
                Marshal.ReleaseComObject(sortFirstCell);
                sortArea = null;
                Marshal.ReleaseComObject(sortLastCell);
                sortArea = null;
            }

            // The sum row addresses absolute column numbers, so columnOffset restarts at
            // firstColumn instead of 0.
            columnOffset = firstColumn;
            //Total

            if (this.nCalcSum == true)
            {
                for (i = 1; i <= this.FieldS.Count; i++)
                {
                    if (FieldS.Item(i).Visible)
                    {
                        // Totals go in row Line + 1, leaving row Line empty between the data and
                        // the totals.
                        Range RangeCol = (Range)WkSheet.Cells[Line + 1, columnOffset];
                        if (Db.sx_FieldType(FieldS.Item(i).Name) == "I" || Db.sx_FieldType(FieldS.Item(i).Name) == "N")
                        {
                            if (!amountMasked)
                            {
                                // Only fields whose sx_FieldType is "I" or "N" get a total. The
                                // text is in R1C1 form: for example, =SUM(R6C2:R9C2) for column 2,
                                // rows 6 to 9.
                                RangeCol.FormulaArray = "=SUM(R" + firstDataRow.ToString() + "C" + columnOffset.ToString() + ":R" + Line.ToString() + "C" + columnOffset.ToString() + ")";
                                RangeCol.Interior.ColorIndex = 15;
                            }
                        }

                        if ((Db.sx_FieldType(FieldS.Item(i).Name) == "I" || Db.sx_FieldType(FieldS.Item(i).Name) == "N") & (amountMasked == true))
                        {
                            RangeCol.FormulaArray = "***************";
                            RangeCol.Interior.ColorIndex = 15;
                        }


                        columnOffset = columnOffset + 1;

                        Marshal.ReleaseComObject(RangeCol);
                        RangeCol = null;
                    }
                }


            }

            // The cursor, screen updating and automatic calculation go back to normal before the
            // remaining COM references are released.
            Cursor.Current = Cursors.Default;
            ExcelApp.ScreenUpdating = true;
            ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;


            Marshal.ReleaseComObject(sheetCells);
            sheetCells = null;
            Marshal.ReleaseComObject(WkSheet);
            WkSheet = null;
            Marshal.ReleaseComObject(Ssheet);
            Ssheet = null;
            Marshal.ReleaseComObject(Wkb);
            Wkb = null;
            Marshal.ReleaseComObject(Wkbs);
            Wkbs = null;

        }

        /// <summary>
        /// Starts ExportXL2Thread and pumps Windows messages while the thread is alive, so the
        /// caller stays responsive but does not return until the export is finished. Start
        /// failures are only written to the console.
        /// </summary>
        public void ExportXL2(string docname)
        {
            // Starts the worker thread
            m_docname = docname;
            m_Thread = LoggedThread(ExportXL2Thread);

            try
            {
                m_Thread.Start();
                // The thread stays alive while it waits on Excel or sleeps, so the loop runs until
                // the export has ended.
                while (m_Thread.IsAlive)
                    System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns false before any export has started; afterwards it reports on the worker that
        /// was started most recently.
        /// </summary>
        public bool IsThreadRunning()
        {
            if (m_Thread == null) return false;
            return m_Thread.IsAlive;
        }



        /// <summary>
        /// Writes one sheet row per LIST record from the active cell, where LIST is the ACT query
        /// that the Range setter builds. It can filter rows by account category and masks amounts
        /// for SECRET GL accounts when access is restricted. It then formats the columns, sorts,
        /// and adds a total row. Unlike the report export, it writes no carried-balance lines.
        /// </summary>
        private void ExportXL2Thread()
        {
            Int32 Line, firstDataRow, recordTotal, firstColumn, i;
            // Holds the last category decision and is recomputed only when the account changes, so
            // consecutive rows of one account share it.
            bool categoryMatches = false;
            Int32 columnOffset = 0;
            bool amountMasked = false;

            if (ExcelApp == null)
            {
                ObdalinObject64.Log.Error = "No excel object";
                return;
            }

            if (m_Options == null)
            {
                ObdalinObject64.Log.Error = "No option object";
                return;
            }

            // Here screen updating and calculation are switched off before the workbook checks;
            // both are restored at the end of the method.
            ExcelApp.ScreenUpdating = false;
            ExcelApp.Calculation = XlCalculation.xlCalculationManual;

            // Open the excel file in the desktop
            Workbooks Wkbs = ExcelApp.Workbooks;

            if (Wkbs.Count == 0)
            {
                ExcelApp.SheetsInNewWorkbook = 3;
                Wkbs.Add(System.Type.Missing);
            }

            Workbook Wkb = ExcelApp.ActiveWorkbook;
            // Add a new worksheet

            Sheets Ssheet = Wkb.Sheets;

            if (this.Options.NewSheet == true)
            {
                Ssheet.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
            else if (this.Options.ClearSheet == true)
            {
                ResetSheet();
            }



            // The current worksheet

            Worksheet WkSheet;

            // In the case of all yea, we want the second period of the first bookyear
            if (this.SocParam.SigIndiceOfYear(0).ToString() == "2" & pRange[0] == "00")
            {
                // The bounds are only the prefix digit for the Type ("3", "1" or "2"), with no
                // account number.
                switch (Type)
                {
                    case 0:
                        Db.AddQuery("ACF", "BROGEN", "GLNUMBER2", "", 0, "3", "3", "");
                        Db.ActivateQuery("BROGEN");
                        Db.MoveTop();
                        break;
                    case 1:
                        Db.AddQuery("CSF", "BROGEN", "NUMBER", "", 0, "1", "1", "");
                        Db.ActivateQuery("BROGEN");
                        Db.MoveTop();
                        break;
                    case 2:
                        Db.AddQuery("CSF", "BROGEN", "NUMBER", "", 0, "2", "2", "");
                        Db.ActivateQuery("BROGEN");
                        Db.MoveTop();
                        break;
                }
            }

            if (Ssheet.Count < 2)
            {
                Ssheet.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }

            // Takes ExcelApp.ActiveSheet, the sheet made active by Sheets.Add or left active by
            // ResetSheet.
            WkSheet = (Worksheet)ExcelApp.ActiveSheet;

            // The range
            Range ActiveCell = ExcelApp.ActiveCell;
            Line = ActiveCell.Row;
            firstDataRow = Line;
            firstColumn = ActiveCell.Column;
            Cursor.Current = Cursors.WaitCursor;

            //'Add the title row
            columnOffset = 0;
            if (this.Options.WithTitle == true)
            {
                for (i = 1; i <= this.FieldS.Count; i++)
                {

                    if (this.FieldS.Item(i).Visible == true)
                    {
                        Range Cell = (Range)WkSheet.Cells[Line, firstColumn + columnOffset];
                        Cell.FormulaArray = FieldS.Item(i).Name;
                        try
                        {
                            Cell.AddComment();
                        }
                        catch
                        {
                        }

                        // Besides the title cells, this loop applies each field's Format to its
                        // whole column before any data is written. This is the only place that
                        // sets a number format for non-date columns in this export.
                        Range columnCells = (Range)WkSheet.Columns[firstColumn + columnOffset, System.Type.Missing];
                        columnCells.NumberFormat = m_FieldS.Item(i).Format;

                        Cell.Comment.Text(Cell.Comment.Text() + m_FieldS.Item(i).Caption, System.Type.Missing, System.Type.Missing);

                        Cell.Interior.ColorIndex = 15;
                        columnOffset = columnOffset + 1;
                        Marshal.ReleaseComObject(Cell);
                        Cell = null;
                    }
                }
                Line += 1;
            }


            // LIST is activated and moved to its top after the optional BROGEN step, so the loop
            // below walks LIST.
            Db.ActivateQuery("LIST");
            Db.MoveTop();
            //'Export champ
            recordTotal = Db.SelectionRecCount;

            // Starts empty, so when a filter is set the first record triggers a category lookup
            // unless its account number is blank.
            String previousAccount = "";
            Range sheetCells = WkSheet.Cells;
            while (Db.SelectionEof() == false)
            {
                // GL rows use ACCOUNTGL, and customer or supplier rows use ACCOUNTRP. The category
                // is looked up only when the account differs from the previous row's, so rows of
                // one account that are not consecutive trigger another lookup.
                if (CategoryFilter != null && CategoryFilter != "")
                {
                    if (previousAccount.Trim() != Db.sx_GetString(Type == 0 ? "ACCOUNTGL" : "ACCOUNTRP").Trim())
                    {
                        // The comparison is exact after both sides are trimmed: filter " A1 "
                        // matches category "A1" but not "a1". A failed lookup returns an empty
                        // category, which never matches a non-empty filter.
                        if (GetAccountCategory(Type, Db.sx_GetString(Type == 0 ? "ACCOUNTGL" : "ACCOUNTRP")) == CategoryFilter.Trim())
                        {
                            categoryMatches = true;
                        }
                        else
                        {
                            categoryMatches = false;
                        }
                    }
                }
                else
                {
                    categoryMatches = true;
                }

                if (categoryMatches == true)
                {
                    // Rows are written from the active column, so firstColumn + columnOffset starts at slot 0.
                    columnOffset = -firstColumn;
                    // Created for each written row, with one slot per field, using the same slot
                    // scheme as the report export.
                    Array rowValues = System.Array.CreateInstance(typeof(object), m_FieldS.Count);

                    Range transRow;
                    Range transRowFirst;
                    Range transRowLast;

                    transRowFirst = (Range)WkSheet.Cells[Line, firstColumn];
                    transRowLast = (Range)WkSheet.Cells[Line, firstColumn + m_FieldS.Count - 1];
                    transRow = WkSheet.Range[transRowFirst, transRowLast];


                    // Same three branches as the report export, but date fields are written as
                    // returned, null included. Other values pass through Convert.ToString, which
                    // turns null into an empty string. The SECRET test here looks the account up
                    // by number instead of reading the current ACF record.
                    if (IsAccessToAllAccounts == true)
                    {
                        for (i = 1; i <= FieldS.Count; i++)
                        {
                            rowValues.SetValue("", firstColumn + columnOffset);
                            if (FieldS.Item(i).Visible && FieldS.Item(i).Expression.Trim() == "")
                            {
                                if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).Name == "DUEDATE" || FieldS.Item(i).GetFieldType == "Date")
                                {
                                    rowValues.SetValue(Db.GetFieldValue(FieldS.Item(i).Name), firstColumn + columnOffset);
                                }
                                else
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                    {
                                        rowValues.SetValue(Tools.Tools.FormatValueToExcelString(rslt, FieldS.Item(i).Format), firstColumn + columnOffset);
                                    }
                                    else
                                    {
                                        rowValues.SetValue(Convert.ToString(rslt).TrimEnd(), firstColumn + columnOffset);
                                    }

                                }

                                columnOffset = columnOffset + 1;
                            }
                        }
                        transRow.set_Value(System.Type.Missing, rowValues);
                    }
                    else if (IsAccountNumberConfidential(Db.sx_GetString("ACCOUNTGL")))
                    {
                        for (i = 1; i <= FieldS.Count; i++)
                        {
                            rowValues.SetValue("", firstColumn + columnOffset);
                            if (FieldS.Item(i).Visible && FieldS.Item(i).Expression.Trim() == "")
                            {
                                if (FieldS.Item(i).Name == "AMOUNT" || FieldS.Item(i).Name == "AMOUNTEUR")
                                {
                                    rowValues.SetValue("*************", firstColumn + columnOffset);
                                    amountMasked = true;
                                }
                                else if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).Name == "DUEDATE" || FieldS.Item(i).GetFieldType == "Date")
                                {
                                    rowValues.SetValue(Db.GetFieldValue(FieldS.Item(i).Name), firstColumn + columnOffset);
                                }
                                else
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                    {
                                        rowValues.SetValue(Tools.Tools.FormatValueToExcelString(rslt, FieldS.Item(i).Format), firstColumn + columnOffset);
                                    }
                                    else
                                    {
                                        rowValues.SetValue(Convert.ToString(rslt).TrimEnd(), firstColumn + columnOffset);
                                    }
                                }

                                columnOffset = columnOffset + 1;
                            }
                        }
                        transRow.set_Value(System.Type.Missing, rowValues);
                    }
                    else
                    {
                        for (i = 1; i <= FieldS.Count; i++)
                        {
                            rowValues.SetValue("", firstColumn + columnOffset);
                            if (FieldS.Item(i).Visible && FieldS.Item(i).Expression.Trim() == "")
                            {
                                if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).Name == "DUEDATE" || FieldS.Item(i).GetFieldType == "Date")
                                {
                                    rowValues.SetValue(Db.GetFieldValue(FieldS.Item(i).Name), firstColumn + columnOffset);
                                }
                                else
                                {
                                    object rslt = Db.GetFieldValue(FieldS.Item(i).Name);
                                    if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                                    {
                                        rowValues.SetValue(Tools.Tools.FormatValueToExcelString(rslt, FieldS.Item(i).Format), firstColumn + columnOffset);
                                    }
                                    else if (rslt?.GetType().ToString().ToUpper() != "SYSTEM.DATETIME")
                                    {
                                        rowValues.SetValue(Convert.ToString(rslt).TrimEnd(), firstColumn + columnOffset);
                                    }
                                    else
                                    {
                                        rowValues.SetValue(rslt, firstColumn + columnOffset);
                                    }
                                }

                                columnOffset = columnOffset + 1;
                            }
                        }
                        transRow.set_Value(System.Type.Missing, rowValues);
                    }

                    Marshal.ReleaseComObject(transRow);
                    transRow = null;

                    Marshal.ReleaseComObject(transRowLast);
                    transRowLast = null;

                    Marshal.ReleaseComObject(transRowFirst);
                    transRowFirst = null;
                }

                // The account of the current row is remembered before MoveNext, so the next row
                // can detect a change of account.
                previousAccount = Db.sx_GetString(Type == 0 ? "ACCOUNTGL" : "ACCOUNTRP");
                Db.MoveNext();
                // Line advances only for written rows, so while Line sits on a multiple of 100,
                // each filtered-out record repeats this check. Any exception from setting the
                // callback text is swallowed.
                if (Line % 100 == 0)
                {
                    try
                    {
                        if (m_pObj_callBack != null)
                        {
                            m_pObj_callBack.Text = (Line).ToString() + ";" + recordTotal.ToString();
                        }
                    }
                    catch { }
                    if (m_pCancelProcess == true)
                    {
                        break;
                    }
                }

                if (categoryMatches == true)
                {
                    // Line moves down only when a row was written, so filtered-out records leave
                    // no blank rows.
                    Line = Line + 1;
                }
            }
            //When the data is show fit the column



            columnOffset = 0;
            // Date columns are left-aligned here, while the report export right-aligns them. Other
            // columns keep the format set while the title row was written, which happens only when
            // WithTitle is true.
            for (i = 1; i <= FieldS.Count; i++)
            {
                if (FieldS.Item(i).Visible)
                {
                    Range columnCells = (Range)WkSheet.Columns[firstColumn + columnOffset, System.Type.Missing];
                    if (FieldS.Item(i).Name == "DATEDOC" || FieldS.Item(i).Name == "DATE" || FieldS.Item(i).GetFieldType == "Date")
                    {
                        columnCells.NumberFormat = "dd/mm/yyyy";
                        columnCells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                        columnCells.AutoFit();
                    }
                    else
                    {
                        columnCells.WrapText = false;
                        columnCells.AutoFit();
                    }

                    // Mise à droite des champs numériques
                    if (FieldS.Item(i).GetFieldType.CompareTo("Numeric") == 0)
                    {
                        columnCells.HorizontalAlignment = XlHAlign.xlHAlignRight;

                    }

                    columnOffset = columnOffset + 1;
                    Marshal.ReleaseComObject(columnCells);
                    columnCells = null;
                }
            }



            //'Sorting with a param
            if (SortOrder > 0)
            {
                // Same sort area rule as in the report export: titles are excluded, and the area
                // ends at row Line.
                if (this.Options.WithTitle == true)
                {
                    firstDataRow = firstDataRow + 1;
                }

                Range sortFirstCell;
                Range sortLastCell;
                Range sortArea;

                sortFirstCell = (Range)WkSheet.Cells[firstDataRow, firstColumn];
                sortLastCell = (Range)WkSheet.Cells[Line, firstColumn + columnOffset];
                sortArea = WkSheet.Range[sortFirstCell, sortLastCell];
                sortArea.Sort(sortArea.Columns[SortOrder, System.Type.Missing], XlSortOrder.xlAscending, System.Type.Missing,
                    System.Type.Missing, XlSortOrder.xlAscending, System.Type.Missing, XlSortOrder.xlAscending, XlYesNoGuess.xlNo,
                    System.Type.Missing, System.Type.Missing, XlSortOrientation.xlSortColumns, XlSortMethod.xlPinYin, XlSortDataOption.xlSortNormal,
                    XlSortDataOption.xlSortNormal, XlSortDataOption.xlSortNormal);

                Marshal.ReleaseComObject(sortArea);
                sortArea = null;
                Marshal.ReleaseComObject(sortFirstCell);
                sortArea = null;
                Marshal.ReleaseComObject(sortLastCell);
                sortArea = null;
            }

            // Same sum row as in the report export, one row below Line, written here through
            // FormulaR1C1.
            columnOffset = firstColumn;
            //'To put the sum in last line

            if (this.nCalcSum == true)
            {
                for (i = 1; i <= this.FieldS.Count; i++)
                {
                    if (this.FieldS.Item(i).Visible == true)
                    {

                        Range RangeCol = (Range)WkSheet.Cells[Line + 1, columnOffset];
                        if (Db.sx_FieldType(FieldS.Item(i).Name) == "I" || Db.sx_FieldType(FieldS.Item(i).Name) == "N")
                        {
                            if (amountMasked == false)
                            {
                                RangeCol.FormulaR1C1 = "=SUM(R" + firstDataRow.ToString() + "C" + columnOffset.ToString() + ":R" + Line.ToString() + "C" + columnOffset.ToString() + ")";
                                RangeCol.Interior.ColorIndex = 15;
                            }
                        }

                        if ((Db.sx_FieldType(FieldS.Item(i).Name) == "I" || Db.sx_FieldType(FieldS.Item(i).Name) == "N") & (amountMasked == true))
                        {
                            RangeCol.FormulaArray = "***************";
                            RangeCol.Interior.ColorIndex = 15;
                        }


                        columnOffset = columnOffset + 1;
                        Marshal.ReleaseComObject(RangeCol);
                        RangeCol = null;
                    }
                }
            }


            Cursor.Current = Cursors.Default;
            ExcelApp.ScreenUpdating = true;
            ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;

            // A full garbage collection is forced before the remaining workbook COM objects are
            // released.
            GC.Collect();
            Marshal.ReleaseComObject(sheetCells);
            sheetCells = null;
            Marshal.ReleaseComObject(Ssheet);
            Ssheet = null;
            Marshal.ReleaseComObject(Wkb);
            Wkb = null;
            Marshal.ReleaseComObject(Wkbs);
            Wkbs = null;


        }

        /// <summary>
        /// Returns true when the account number equals the static CurrentValueOfAcf, with no
        /// lookup. Otherwise it seeks "3" plus the number in its own "SEEKSECRET" query, leaving
        /// "LIST" to the export loop, and returns true only when the SECRET field is set, caching
        /// that account number. It always ends with the "ACT" alias active. Because the cache is
        /// static, it is shared by every instance in the process.
        /// </summary>
        private bool IsAccountNumberConfidential(string accountNumber)
        {
            // Si le compte (GL ou CR ou DB) est confidential renvoie true sinon false

            if (CurrentValueOfAcf == accountNumber.Trim())
            {
                return true;
            }

            // The query and seek use the untrimmed number, while the cache stores and compares
            // trimmed text; for example, "400000 " is cached as "400000" and matches a later
            // "400000".
            Db.AddQuery("ACF", "SEEKSECRET", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3" + accountNumber, "3" + accountNumber, "");
            Db.ActivateQuery("SEEKSECRET");

            bool isSecret = false;
            if (Db.SeekKey("3" + accountNumber) == true)
            {
                object secretField = Db.GetFieldValue("ACF->SECRET");
                if (secretField != null && Convert.ToBoolean(secretField.ToString()) == true)
                {
                    isSecret = true;
                    CurrentValueOfAcf = Db.sx_GetString("ACF->NUMBER").Trim();
                }
            }

            Db.ActivateAlias("ACT");


            return isSecret;
        }
        #endregion

        /// <summary>
        /// Static cache of the last account number that IsAccountNumberConfidential found, compared
        /// after Trim. It survives between exports and across instances, and is only overwritten,
        /// never cleared.
        /// </summary>
        public static String CurrentValueOfAcf = "";
        /// <summary>
        /// Get the category from the account number
        /// </summary>
        private string GetAccountCategory(int pTypeAccount, string pAccountNumber)
        {

            // The alias active on entry is saved and reactivated before returning, so the caller
            // keeps its alias, although the active query has been changed by the lookup.
            string tempAlias = Db.GetCurrentAlias();
            //Store the result
            string tempCat = "";

            switch (Type)
            {
                case 1:
                    // Each case registers a query whose bounds are only the prefix digit, then
                    // seeks that prefix followed by the account number. When the seek fails, the
                    // category stays an empty string.
                    Db.AddQuery("CSF", "SEEKCATEGORYCLIENT", "NUMBER", "", 0, "1", "1", "");

                    Db.ActivateQuery("SEEKCATEGORYCLIENT");
                    //Activate the new temporary alias
                    Db.MoveTop();
                    //RAZ it

                    if (Db.SeekKey("1" + pAccountNumber))
                    {
                        //Look for the category in the account of that customer
                        tempCat = Db.GetFieldValue("CATEGORY").ToString().Trim();
                    }
                    break;
                case 2:
                    Db.AddQuery("CSF", "SEEKCATEGORYSUPP", "NUMBER", "", 0, "2", "2", "");

                    Db.ActivateQuery("SEEKCATEGORYSUPP");
                    //Activate the new temporary alias
                    Db.MoveTop();
                    //RAZ it

                    if (Db.SeekKey("2" + pAccountNumber))
                    {
                        //Look for the category in the account of that supplier
                        tempCat = Db.GetFieldValue("CATEGORY").ToString().Trim();
                    }
                    break;
                case 0:
                    Db.AddQuery("ACF", "SEEKCATEGORYACCOUNT", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3", "3", "");

                    Db.ActivateQuery("SEEKCATEGORYACCOUNT");
                    //Activate the new temporary alias
                    Db.MoveTop();
                    //RAZ it

                    if (Db.SeekKey("3" + pAccountNumber))
                    {
                        //Look for the category in the account
                        tempCat = Db.GetFieldValue("CATEGORY").ToString().Trim();
                    }
                    break;

            }

            Db.ActivateAlias(tempAlias);
            //Active the initial alias

            return tempCat;
            //Return the result
        }

        #region Balance

        /// <summary>
        /// For each master account in pScope for the current Type, sums the transaction amounts
        /// over the bookyear and period range, each amount clipped by Total. When
        /// SigIndiceOfYear(0) is 2 and pRange[0] is "00", each account's carried balance from
        /// CalcReport is added. Returns a decimal boxed as object, "**********" when a SECRET GL
        /// account is in range without full access, and "" with a logged error when SocParam or Db
        /// is null.
        /// </summary>
        public object Balance(String Total = "")
        {
            decimal balanceSum;
            balanceSum = 0;

            string AmountField = "";
            string paddedAccount = "";
            string yearKey = "";
            string Alias = "";
            string keyKind = "";
            bool isSecret = false;
            decimal Amount;

            //Parametres
            if (this.SocParam == null)
            {
                ObdalinObject64.Log.Error = "No Socparam initialized";
                return "";
            }

            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No Db initialized";
                return "";
            }


            // Retrieve the socparam
            this.SocParam.CurrentbookYearNum1 = this.SocParam.CurrentBookYearNum;

            // EUR and any unlisted currency read AMOUNTEUR; only BEF reads AMOUNT.
            switch (this.SocParam.SocCurrency(""))
            {
                case CODEEURO:
                    AmountField = "AMOUNTEUR";
                    break;
                case "BEF":
                    AmountField = "AMOUNT";
                    break;
                default:
                    AmountField = "AMOUNTEUR";
                    break;
            }

            // The master query covers pScope for the Type. GL uses the year index with the raw
            // bounds. Customer numbers are upper-cased, and customer and supplier numbers both
            // pass through Tools.Tools.UnTrim with length 10. keyKind selects how each master's
            // transaction key is built below.
            switch (Type)
            {
                case 0:
                    Db.AddQuery("ACF", "BROWSEING", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3" + pScope[Type, 0], "3" + pScope[Type, 1], "NO COMMENT");
                    keyKind = "NUMBER";
                    Alias = "ACF";
                    break;

                case 1:
                    Db.AddQuery("CSF", "BROWSEING", "NUMBER", "", 0, "1" + Tools.Tools.UnTrim(pScope[1, 0].ToUpper(), 10), "1" + Tools.Tools.UnTrim(pScope[1, 1].ToUpper(), 10), "NO COMMENT");
                    Alias = "CSF";
                    keyKind = "ACCOUNTRP1";
                    break;

                case 2:
                    Db.AddQuery("CSF", "BROWSEING", "NUMBER", "", 0, "2" + Tools.Tools.UnTrim(pScope[Type, 0], 10), "2" + Tools.Tools.UnTrim(pScope[Type, 1], 10), "NO COMMENT");
                    Alias = "CSF";
                    keyKind = "ACCOUNTRP2";
                    break;

            }

            // Ouvrir la requette
            if (!(IsAccessToAllAccounts == true) && Type == 0)
            {
                // SECRET accounts are checked only for GL and only when access is restricted; one
                // SECRET account in range hides the whole balance.
                Db.ActivateQuery("BROWSEING");
                Db.MoveTop();
                if (this.IsAccountConfidential())
                {
                    isSecret = true;
                }
            }

            if (isSecret == false)
            {
                // Transaction bounds are account, then year, then period. For a GL account read as
                // P after UnTrim(NUMBER, 8) and year string Y, the bounds are P + Y + pRange[0]
                // and P + Y + pRange[1].
                yearKey = Tools.Tools.ValYear(TheBookyearNum);
                Db.ActivateQuery("BROWSEING");
                Db.MoveTop();
                // Both flags are captured before the loop because CalcReport reads them.
                SocYear1BefYear2Eur = this.SocParam.IsYear1BEFYear2EUR;
                SocIsFullReport = this.SocParam.IsFullBookYearReport;
                while (!Db.SelectionEof())
                {
                    switch (keyKind)
                    {
                        case "NUMBER":
                            paddedAccount = Tools.Tools.UnTrim(Db.sx_GetString("NUMBER"), 8);
                            Db.AddQuery("ACT", "BROWSET", "GL", "", 0, paddedAccount + yearKey + pRange[0], paddedAccount + yearKey + pRange[1], "NO COMMENT");
                            break;
                        case "ACCOUNTRP1":
                            paddedAccount = Tools.Tools.UnTrim(Db.sx_GetString("NUMBER"), 10);
                            Db.AddQuery("ACT", "BROWSET", "GLCUSTSUPP", "", 0, "1" + paddedAccount + yearKey + pRange[0], "1" + paddedAccount + yearKey + pRange[1], "NO COMMENT");
                            break;
                        case "ACCOUNTRP2":
                            paddedAccount = Tools.Tools.UnTrim(Db.sx_GetString("NUMBER"), 10);
                            Db.AddQuery("ACT", "BROWSET", "GLCUSTSUPP", "", 0, "2" + paddedAccount + yearKey + pRange[0], "2" + paddedAccount + yearKey + pRange[1], "NO COMMENT");
                            break;
                        default:
                            break;
                    }

                    // BROWSET is rebuilt for each master and read to its end before the master
                    // alias is made active again.
                    Db.ActivateQuery("BROWSET");
                    Db.MoveTop();

                    while (!Db.SelectionEof())
                    {
                        // Clipping applies to each transaction, not to the total: amounts 100, -30
                        // and 50 give 150 with "D", -30 with "C", and 120 otherwise.
                        Amount = Db.sx_GetDouble(AmountField);
                        switch (Total)
                        {
                            case "D":
                                if (Amount < 0)
                                {
                                    Amount = 0;
                                }
                                break;
                            case "C":
                                if (Amount > 0)
                                {
                                    Amount = 0;
                                }
                                break;
                            default:
                                break;
                        }
                        balanceSum = balanceSum + Amount;
                        Db.MoveNext();
                    }

                    Db.ActivateAlias(Alias);
                    // CalcReport is given "BROWSEING", so a Solde67 call inside it returns the
                    // master query to its saved record before MoveNext.
                    if (this.SocParam.SigIndiceOfYear(0) == 2 && pRange[0] == "00")
                    {
                        balanceSum = balanceSum + CalcReport(Alias, "BROWSEING", Total);
                    }
                    Db.MoveNext();
                }
                return balanceSum;
            }
            else
            {
                return "**********";
            }
        }

        #endregion
        #region FastBalance

        /// <summary>
        /// Sums the amounts of ACTTOT records on the GL accounts in pScope for the current Type
        /// whose PERIOD falls numerically between pRange[0] and pRange[1], each clipped by Total.
        /// When SigIndiceOfYear(0) is 2 and pRange[0] is "00", it also adds every BROWSEACF
        /// account's carried balance from CalcReport. Its SECRET check runs whenever access is
        /// restricted, whatever the Type.
        /// </summary>
        public object FastBalance(String Total = "")
        {
            // Only for classe 6 and 7 in 1 bookyear

            // Warning: Do not work for 2 bookyears
            decimal Result = 0;
            String amountField = "";
            bool hasSecretAccount = false;
            String masterAlias;
            decimal Amount;
            Amount = 0;
            string periodText = "";

            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No Db object initialized";
                return "";
            }

            if (this.SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam initialized";
                return "";
            }

            // Only EUR and BEF select an amount field here.
            switch (this.SocParam.SocCurrency(""))
            {
                case CODEEURO:
                    amountField = "AMOUNTEUR";
                    break;
                case "BEF":
                    amountField = "AMOUNT";
                    break;
            }



            Db.AddQuery("ACF", "BROWSEACF", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3" + pScope[Type, 0], "3" + pScope[Type, 1], "NO COMMENT");
            // BROWSEACF walks the ACF masters and BROWSEING walks the ACTTOT records, both with
            // the same "3"-prefixed bounds.
            Db.AddQuery("ACTTOT", "BROWSEING", "GL", "", 0, "3" + pScope[Type, 0], "3" + pScope[Type, 1], "NO COMMENT");

            masterAlias = "ACF";

            // We need to verify que l'utilisateur as le droit de voir le compte
            if (!(IsAccessToAllAccounts == true))
            {
                // Open the query
                Db.ActivateQuery("BROWSEACF");
                Db.MoveTop();

                if (IsAccountConfidential())
                {
                    hasSecretAccount = true;
                }
            }

            if (!(hasSecretAccount))
            {

                // Open the query
                Db.ActivateQuery("BROWSEING");
                Db.MoveTop();

                while (!(Db.SelectionEof()))
                {
                    periodText = Db.sx_GetString("ACTTOT->PERIOD");
                    // A record is summed only when both bounds and its period are non-empty.
                    // Periods are compared as integers, so "05" counts as 5 and falls in "01" to
                    // "12". A non-numeric value makes Convert.ToInt32 throw, and the empty catch
                    // skips that record. With an empty pRange, nothing is summed here.
                    if (pRange[0] != "" && periodText != "" && pRange[1] != "")
                    {
                        try
                        {
                            if (Convert.ToInt32(pRange[0]) <= Convert.ToInt32(periodText) && Convert.ToInt32(pRange[1]) >= Convert.ToInt32(periodText))
                            {
                                Amount = Db.sx_GetDouble(amountField);
                                switch (Total)
                                {
                                    case "D":
                                        if (Amount < 0)
                                        {
                                            Amount = 0;
                                        }
                                        break;
                                    case "C":
                                        if (Amount > 0)
                                        {
                                            Amount = 0;
                                        }
                                        break;
                                    default:
                                        break;
                                }


                                Result = Result + Amount;
                            }
                        }
                        catch
                        { }
                    }

                    Db.MoveNext();
                }

                // BROWSEACF is walked again from its top for the carried balances, and the flags
                // CalcReport reads are refreshed only on this path.
                Db.ActivateQuery("BROWSEACF");
                Db.MoveTop();
                if (this.SocParam.SigIndiceOfYear(0).ToString() == "2" && pRange[0] == "00")
                {
                    this.SocYear1BefYear2Eur = this.SocParam.IsYear1BEFYear2EUR;
                    this.SocIsFullReport = this.SocParam.IsFullBookYearReport;
                    while (!(Db.SelectionEof()))
                    {
                        Result = Result + CalcReport(masterAlias, "BROWSEACF", Total);
                        Db.MoveNext();
                    }
                }
                return Result;
            }
            else
            {
                return "**********";
            }
        }

        #endregion
        #region DetermineCompte

        /// <summary>
        /// Gets or sets the account to to determine balance value
        /// </summary>
        public string DetermineCompte
        {
            // Positions a LIST query on one master record for the current Type, playing the system
            // beep when the seek fails; BalanceCur then reads this LIST. Customer and supplier
            // numbers that are not blank pass through Tools.Tools.UnTrim with CSF->NUMBER's
            // FieldLength, while GL numbers are used as given.
            set
            {
                if (Db == null)
                {
                    ObdalinObject64.Log.Error = "No db object initialized";
                    return;
                }

                switch (Type)
                {
                    case 1:
                        if (value.Trim() != "") { value = Tools.Tools.UnTrim(value, Db.FieldLength("CSF->NUMBER")); }
                        Db.AddQuery("CSF", "LIST", "NUMBER", "", 0, "1" + value, "1" + value, "");
                        Db.ActivateQuery("LIST");
                        // The seek key is trimmed, while the query bounds keep the value produced
                        // by UnTrim.
                        if (Db.SeekKey("1" + value.Trim()) == false)
                        {
                            System.Media.SystemSounds.Beep.Play();
                        }
                        break;

                    case 2:
                        if (value.Trim() != "") { value = Tools.Tools.UnTrim(value, Db.FieldLength("CSF->NUMBER")); }
                        Db.AddQuery("CSF", "LIST", "NUMBER", "", 0, "2" + value, "2" + value, "");
                        Db.ActivateQuery("LIST");
                        if (Db.SeekKey("2" + value.Trim()) == false)
                        {
                            System.Media.SystemSounds.Beep.Play();
                        }
                        break;

                    case 0:
                        Db.AddQuery("ACF", "LIST", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3" + value, "3" + value, "");
                        Db.ActivateQuery("LIST");
                        if (Db.SeekKey("3" + value.Trim()) == false)
                        {
                            System.Media.SystemSounds.Beep.Play();
                        }
                        break;
                }
            }
        }

        #endregion
        #region BalanceCur
        /// <summary>
        /// Sums current-year totals over the LIST records. The column suffix is SigIndiceOfYear(0):
        /// debit minus credit by default, debit only for "D", minus credit for "C". When that
        /// suffix is "2", year-1 carried balances are added in the same way as in CalcReport. A
        /// REP67 record then sets Result to TotClasse67 when the report is not full.
        /// </summary>
        public object BalanceCur(String Total = "")
        {
            // It depends on the following varibales
            // Scope
            // CurrentBookYearNum
            // Type
            decimal Result = 0;
            decimal carriedBalance;
            String CurrentAcYear;
            bool hasSecretAccount = false;
            decimal debit1, credit1;



            if (this.SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam initialized";
                return "";
            }

            if (Db == null)
            {
                ObdalinObject64.Log.Error = "No Db initialized";
                return "";
            }
            // Read the bookyear

            CurrentAcYear = this.SocParam.SigIndiceOfYear(0).ToString();
            // Zeroed here, so TotClasse67 is 0 unless Solde67 runs below.
            TotClasse67 = 0;

            if (!(IsAccessToAllAccounts == true) && Type == 0)
            {
                Db.ActivateQuery("LIST");
                Db.MoveTop();

                hasSecretAccount = IsAccountConfidential();
            }

            if (!(hasSecretAccount))
            {
                // Recalculate the amAount 67
                if (CurrentAcYear == "2" && !(this.SocParam.IsFullBookYearReport))
                {
                    // Solde67 without a query name reactivates LIST at its saved record; LIST is
                    // then moved to its top before the loop in any case.
                    Solde67();
                }
                // Open the query
                this.SocParam.CurrentbookYearNum1 = this.SocParam.CurrentBookYearNum;

                Db.ActivateQuery("LIST");
                Db.MoveTop();
                while (!(Db.SelectionEof()))
                {
                    // Example in year 2 with totdeb2 300 and totcre2 120: the default adds 180,
                    // "D" adds 300, and "C" subtracts 120.
                    switch (Total)
                    {
                        case "D":
                            Result = Result + Db.sx_GetDouble("totdeb" + CurrentAcYear);
                            break;
                        case "C":
                            Result = Result - Db.sx_GetDouble("totcre" + CurrentAcYear);
                            break;
                        default:
                            Result = Result + Db.sx_GetDouble("totdeb" + CurrentAcYear) - Db.sx_GetDouble("totcre" + CurrentAcYear);
                            break;
                    }


                    if (CurrentAcYear == "2")
                    {
                        // The year-1 part is skipped for account numbers starting with 6 or 7
                        // unless the report is full.
                        if (("67").IndexOf(Db.sx_GetString("NUMBER").Substring(0, 1)) == -1 || (this.SocParam.IsFullBookYearReport == true))
                        {
                            debit1 = Db.sx_GetDouble("totdeb1");
                            credit1 = Db.sx_GetDouble("totcre1");
                            carriedBalance = 0;
                            // For "D" and "C" the carried balance takes only one side of the
                            // year-1 totals, unlike the totcur1 path below, which clips a signed
                            // value.
                            switch (Total)
                            {
                                case "D":
                                    carriedBalance = Db.sx_GetDouble("totdeb1");
                                    break;
                                case "C":
                                    carriedBalance = -Db.sx_GetDouble("totcre1");
                                    break;
                                default:
                                    carriedBalance = debit1 - credit1;
                                    break;
                            }


                            if (!(this.SocParam.IsYear1BEFYear2EUR))
                            {
                                Result = Result + carriedBalance;
                            }
                            else
                            {
                                // Same euro test as in CalcReport; the appended space keeps
                                // Substring valid on an empty CENTRALID.
                                if (Db.sx_GetString("ACF->CURRENCY") == CODEEURO && ((Db.sx_GetString("ACF->CENTRALID") + " ").Substring(0, 1)) == "F")
                                {
                                    carriedBalance = Db.sx_GetDouble("totcur1");
                                    switch (Total)
                                    {
                                        case "D":
                                            if (carriedBalance < 0)
                                            {
                                                carriedBalance = 0;
                                            }
                                            break;
                                        case "C":
                                            if (carriedBalance > 0)
                                            {
                                                carriedBalance = 0;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    Result = Result + carriedBalance;
                                }
                                else
                                {
                                    Result = Result + Math.Round(carriedBalance / COURSEURO, 2);
                                }
                            }
                        }

                        // For REP67, the assignments below replace everything summed so far in
                        // Result instead of adding to it.
                        if (Db.sx_GetString("CENTRALID").Trim() == CENTRREP67)
                        {
                            if (!(this.SocParam.IsFullBookYearReport))
                            {
                                carriedBalance = TotClasse67;
                                switch (Total)
                                {
                                    case "D":
                                        if (carriedBalance < 0)
                                        {
                                            carriedBalance = 0;
                                        }
                                        break;
                                    case "C":
                                        if (carriedBalance > 0)
                                        {
                                            carriedBalance = 0;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                if (!(this.SocParam.IsYear1BEFYear2EUR))
                                {
                                    Result = carriedBalance;
                                }
                                else
                                {
                                    Result = Math.Round(carriedBalance / COURSEURO, 2);
                                }
                            }
                            else
                            {
                                // With a full report and IsYear1BEFYear2EUR set, Result is forced
                                // to 0; otherwise it keeps the sums made above.
                                if (this.SocParam.IsYear1BEFYear2EUR)
                                {
                                    Result = 0;
                                }
                            }

                        }
                    }

                    Db.MoveNext();
                }

                return Result;
            }
            else
            {
                return "*********";
            }
        }
        #endregion
        #region DataQueryXML
        #region TurnOverAcc

        /// <summary>
        /// For a customer (Type 1) or supplier (Type 2), walks the masters whose number equals the
        /// lower bound of pScope. For each master it sums AMOUNTEUR of the transactions in the
        /// bookyear and period range whose ACCOUNTGL starts with the trimmed upper bound. Customers
        /// count journal types 2 and 3, and suppliers count 0 and 1.
        /// </summary>
        public object TurnoverAcc
        {
            get
            {
                decimal Result = 0;
                String yearKey = "", accPrefix = "", masterAlias = "", tempAcc = "";
                bool hasSecretAccount = false;

                if (this.SocParam == null)
                {
                    ObdalinObject64.Log.Error = "No socparam initialized";
                    return "";
                }

                if (Db == null)
                {
                    ObdalinObject64.Log.Error = "No Db initialized";
                    return "";
                }
                // Read the bookyear
                this.SocParam.CurrentbookYearNum1 = this.SocParam.CurrentBookYearNum;


                switch (Type)
                {
                    case 1:
                        Db.AddQuery("CSF", "BROWSEING", "NUMBER", "", 0, "1" + Tools.Tools.UnTrim(pScope[1, 0].ToUpper(), 10), "1" + Tools.Tools.UnTrim(pScope[1, 0].ToUpper(), 10), "NO COMMENT");
                        masterAlias = "CSF";
                        break;
                    case 2:
                        Db.AddQuery("CSF", "BROWSEING", "NUMBER", "", 0, "2" + Tools.Tools.UnTrim(pScope[Type, 0], 10), "2" + Tools.Tools.UnTrim(pScope[Type, 0], 10), "NO COMMENT");
                        masterAlias = "CSF";
                        break;
                }

                // We need to verify que l'utilisateur as le droit de voir le compte
                if (!(IsAccessToAllAccounts == true) && Type == 0)
                {
                    //Access Account
                    Db.ActivateQuery("BROWSEING");
                    Db.MoveTop();

                    if (IsAccountConfidential())
                    {
                        hasSecretAccount = true;
                    }
                }



                if (hasSecretAccount == false)
                {
                    yearKey = Tools.Tools.ValYear(TheBookyearNum);
                    Db.ActivateQuery("BROWSEING");
                    Db.MoveTop();

                    this.SocYear1BefYear2Eur = this.SocParam.IsYear1BEFYear2EUR;
                    this.SocIsFullReport = this.SocParam.IsFullBookYearReport;

                    while (!(Db.SelectionEof()))
                    {
                        tempAcc = Tools.Tools.UnTrim(Db.sx_GetString("NUMBER"), 10);
                        // The upper bound of pScope serves as an ACCOUNTGL prefix. For example,
                        // Range "400,70" walks master 400 and keeps only transactions on GL
                        // accounts that start with "70".
                        accPrefix = Tools.Tools.UnTrim(pScope[Type, 1], 8);
                        // Transaction bounds are "3", the account after UnTrim(NUMBER, 10), the
                        // year, and then each period bound.
                        Db.AddQuery("ACT", "BROWSET", "GLCUSTSUPP", "", 0, "3" + tempAcc + yearKey + pRange[0], "3" + tempAcc + yearKey + pRange[1], "NO COMMENT");

                        Db.ActivateQuery("BROWSET");
                        Db.MoveTop();

                        while (!(Db.SelectionEof()))
                        {
                            // The prefix test takes a Substring of the prefix's length, so an
                            // ACCOUNTGL shorter than the prefix throws.
                            if (Db.GetFieldValue("ACCOUNTGL").ToString().Substring(0, accPrefix.Trim().Length) == accPrefix.Trim())
                            {
                                switch (Type)
                                {
                                    case 1:
                                        if (Db.GetFieldValue("DBKTYPE").ToString().Trim() == "2" || Db.GetFieldValue("DBKTYPE").ToString().Trim() == "3")
                                        {
                                            Result = Result + Db.sx_GetDouble("AMOUNTEUR");
                                        }
                                        break;
                                    case 2:
                                        if (Db.GetFieldValue("DBKTYPE").ToString().Trim() == "0" || Db.GetFieldValue("DBKTYPE").ToString().Trim() == "1")
                                        {
                                            Result = Result + Db.sx_GetDouble("AMOUNTEUR");
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            Db.MoveNext();
                        }

                        Db.ActivateAlias(masterAlias);
                        Db.MoveNext();
                    }

                    return Result;
                }
                else
                {

                    return "**********";
                }
            }
        }

        #endregion
        #region Turnover

        /// <summary>
        /// For each customer (Type 1) or supplier (Type 2) master in pScope, sums VATBASE over the
        /// transactions in the bookyear and period range. Transactions are keyed by the Type digit,
        /// the account after UnTrim(NUMBER, 10), the year string and the period bound. Returns ""
        /// with a logged error when SocParam or Db is null.
        /// </summary>
        public object Turnover
        {

            get
            {
                decimal Result = 0;
                string yearKey = "", masterAlias = "", keyKind = "", tempAcc = "";
                bool hasSecretAccount = false;

                if (this.SocParam == null)
                {
                    ObdalinObject64.Log.Error = "No socparam initialized";
                    return "";
                }

                if (Db == null)
                {
                    ObdalinObject64.Log.Error = "No Db initialized";
                    return "";
                }

                // Read the bookyear
                this.SocParam.CurrentbookYearNum1 = this.SocParam.CurrentBookYearNum;


                switch (Type)
                {
                    case 1:
                        Db.AddQuery("CSF", "BROWSEING", "NUMBER", "", 0, "1" + Tools.Tools.UnTrim(pScope[1, 0].ToUpper(), 10), "1" + Tools.Tools.UnTrim(pScope[1, 1].ToUpper(), 10), "NO COMMENT");
                        masterAlias = "CSF";
                        keyKind = "ACCOUNTRP1";
                        break;
                    case 2:
                        Db.AddQuery("CSF", "BROWSEING", "NUMBER", "", 0, "2" + Tools.Tools.UnTrim(pScope[2, 0].ToUpper(), 10), "2" + Tools.Tools.UnTrim(pScope[2, 1].ToUpper(), 10), "NO COMMENT");
                        masterAlias = "CSF";
                        keyKind = "ACCOUNTRP2";
                        break;
                }
                if (false == IsAccessToAllAccounts && 0 == Type)
                {
                    Db.ActivateQuery("BROWSEING");
                    Db.MoveTop();

                    if (IsAccountConfidential())
                    {
                        hasSecretAccount = true;
                    }
                }


                if (hasSecretAccount == false)
                {
                    yearKey = Tools.Tools.ValYear(TheBookyearNum);
                    Db.ActivateQuery("BROWSEING");
                    Db.MoveTop();

                    SocYear1BefYear2Eur = this.SocParam.IsYear1BEFYear2EUR;
                    SocIsFullReport = this.SocParam.IsFullBookYearReport;
                    while (!(Db.SelectionEof()))
                    {
                        // The master number is passed through Tools.Tools.UnTrim with length 10,
                        // the same length used for the master query bounds.
                        tempAcc = Tools.Tools.UnTrim(Db.sx_GetString("NUMBER"), 10);
                        switch (keyKind)
                        {
                            case "ACCOUNTRP1":
                                Db.AddQuery("ACT", "BROWSET", "GLCUSTSUPP", "", 0, "1" + tempAcc + yearKey + pRange[0], "1" + tempAcc + yearKey + pRange[1], "NO COMMENT");
                                break;
                            case "ACCOUNTRP2":
                                Db.AddQuery("ACT", "BROWSET", "GLCUSTSUPP", "", 0, "2" + tempAcc + yearKey + pRange[0], "2" + tempAcc + yearKey + pRange[1], "NO COMMENT");
                                break;
                            default:
                                break;
                        }

                        Db.ActivateQuery("BROWSET");
                        Db.MoveTop();

                        while (!(Db.SelectionEof()))
                        {
                            // Unlike TurnoverAcc, there is no journal-type or account filter:
                            // every transaction in the key range counts.
                            Result = Result + Db.sx_GetDouble("VATBASE");
                            Db.MoveNext();
                        }

                        Db.ActivateAlias(masterAlias);
                        Db.MoveNext();
                    }

                    return Result;
                }
                else
                {
                    return "**********";
                }
            }
        }
        #endregion
        #endregion
    }
}
