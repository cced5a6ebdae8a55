using System;
using System.Runtime.InteropServices;
using SolnoMex.Tools;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace SolnoMex
{

    [Guid("12e4f048-f8e8-472b-9d91-8f9f1fa98d01")]
    [ComVisible(true)]
    public class Analyticals : IAnalyticals
    {
        private int m_Type;
        private int m_Genre;
        private Fields m_Fields;

        private DbClass m_CurrentDB;
        private Param m_Param;
        private SocParam m_SocParam;
        private int m_nTheBookyearNum;
        private string m_ThePeriodRange;
        private string m_strLanguage = "E";

        private string m_WbLanguage = "F";
        private Options m_Options;        // les options de la page wforms officeapi
        private Application m_ExcelApp;            // l'application excel
        private SocParamAnalytical m_ParamAna;    // la classe des paramètres analytiques 

        public Analyticals()
        {//default constructor
            m_Fields = new Fields();
            m_Fields.CurrentDB = this.CurrentDB;
            m_Fields.CurrentSocParam = this.SocParam;
        }

        /// <summary>
        /// Specifies a type of use for the analytical accounts class<br/>
        /// 0 = Code <br/>
        /// 1 = Name <br/>
        /// 2 = NAfLongCompta <br/>
        /// 3 = NAfXmlCompta <br/>
        /// 4 = NAfParameter<br/>
        /// 5 = DOS
        /// </summary>
        public int Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                if (m_Fields != null)
                {
                    m_Fields.pType = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of data to be provided in the Analytic class<br/>
        /// Used with Type property 
        /// </summary>
        public int Genre
        {
            get { return m_Genre; }
            set
            {
                m_Genre = value;
                m_Fields.pGenre = value;
            }
        }

        /// <summary>
        /// reading the class of field selections
        /// </summary>
        public Fields FieldS
        {
            get { return m_Fields; }
            set { m_Fields = value; }
        }
        /// <summary>
        /// Gets or sets the name of the alias file in the same category and name <br/>
        /// as the file that is opened.
        /// Correspond au ACTIVEFILE dans vbfox
        /// </summary>

        internal DbClass CurrentDB
        {
            get { return m_CurrentDB; }
            set { m_CurrentDB = value; }
        }
        /// <summary>
        /// Parameter of the active accounting file 
        /// </summary>
        public Param Param
        {
            get
            {
                return m_Param;
            }
            set { m_Param = value; }
        }


        /// <summary>
        /// reading the parameters of the active accounting file
        /// </summary>
        internal SocParam SocParam
        {
            set { m_SocParam = value; }
            get { return m_SocParam; }
        }
        /// <summary>
        /// Gets or sets the position of the book year to take into account <br/>
        /// corresponds ACTIVEYEAR dans vbfox
        /// </summary>
        public int TheBookyearNum
        {
            set { m_nTheBookyearNum = value; }
            get { return m_nTheBookyearNum; }
        }
        /// <summary>
        /// Gets or sets the period range, filter must filter movements between these two dates<br/>
        /// Example : 01,02 
        /// </summary>
        public string ThePeriodRange
        {
            set { m_ThePeriodRange = value; }
            get { return m_ThePeriodRange; }

        }
        /// <summary>
        /// Gets or sets the language used in the file <br/>
        /// Example: E, D, F
        /// </summary>
        public string Language
        {
            set { m_strLanguage = value; }
            get { return m_strLanguage; }
        }
        /// <summary>
        /// Gets or Sets the Period range according to the NUM produced at the level of the VB object <br/>
        /// Example : Account.PeriodRange = "1, 3" is equivalent to account.PeriodRange="01/2008, 03/2008" 
        /// In the case of a call setting, the bookyear is taken into account // if it has not been filled<br/>
        /// then the php variable TheBookyearNum is used.
        /// </summary>
        public string PeriodRange
        {
            get { return ThePeriodRange; }
            set
            {
                Periods _periods = new Periods();
                string[] tb = new string[2];
                tb[0] = "";
                tb[1] = "";

                // An invalid period leaves the sentinel "1000" in ThePeriodRange instead of
                // throwing, so callers must test for it.
                if (Tools.Tools.ValidatePeriod(value, m_Param) == false)
                {
                    ThePeriodRange = ConstVariables.ERROR_PERIOD;
                    return;
                }

                if (m_SocParam == null)
                {
                    ObdalinObject64.Log.Error = "Error no socparam initialized";
                    return;
                }

                _periods.BookYearNum = m_SocParam.SigIndiceOfYear(0);

                // A value that does not start with a digit is taken as period names and translated
                // to period numbers first, e.g. "January,March" becomes "01,03" when both are
                // known.
                if (!(Tools.Tools.IsNumeric(value.Substring(0, 1))))
                {
                    string period_1 = TranformPeriodToVal(Tools.Tools.GetItemFromList(value, 1));
                    string period_2 = TranformPeriodToVal(Tools.Tools.GetItemFromList(value, 2));

                    // When neither name translates, "Error,Error" is carried on and ends up in
                    // ThePeriodRange padded as given.
                    if (period_1.Trim() == "" && period_2.Trim() == "")
                    {
                        value = "Error,Error";
                    }
                    else
                    {
                        value = period_1 + "," + period_2;
                    }
                }

                // Items shorter than 8 characters are used as period numbers directly, padded to
                // width 2; longer ones are looked up as 8-character period labels.
                if (Tools.Tools.GetItemFromList(value, 1).Length < 8)
                {
                    tb[0] = Tools.Tools.GetItemFromList(value, 1).PadLeft(2);
                    tb[1] = Tools.Tools.GetItemFromList(value, 2).PadLeft(2);
                }
                else
                {
                    for (int i = 0; i <= 1; i++)
                    {
                        // PerLib returns all period labels of the year concatenated in 8-character
                        // slots, so the position of the label divided by 8 is its zero-based
                        // index: a label at offset 24 gives 3. A label not found gives IndexOf -1,
                        // which divides to 0.
                        tb[i] = (m_SocParam.PerLib(((TheBookyearNum == 0) ? m_SocParam.CurrentBookYearNum : TheBookyearNum).ToString()).IndexOf(Tools.Tools.GetItemFromList(value, 1 + i)) / 8).ToString().PadLeft(2);
                        //adjust position depending on the type of the balance

                        if ((tb[1] != "") && Convert.ToInt32(tb[1]) + 1 == _periods.Count)
                        {
                            tb[i] = "99";
                        }
                    }
                }
                ThePeriodRange = tb[0] + "," + tb[1];
            }
        }



        /// <summary>
        /// This function calculates the intern cumulative balance of account of accountancy integrating the analytical accounts <br/>
        /// This function makes VB/FoxPro fox_balance equivalent.
        /// </summary>
        /// <param name="PlanAna">Indicated plan code to use for the balance of accounts</param>
        /// <param name="StartAccount">Code of the General account start (for example "4"), (default=Beginning)</param>
        /// <param name="EndAccount">Code of the ending general account (for example "4"), (by default=End)</param>
        /// <param name="StartAccountG">Code of Initial Intern</param>
        /// <param name="EndAccountG">Code of reasoned End</param>
        /// <param name="Typeofbal">Choice of Accounting Account Balance Structure: 1=New Structure In (Returns the Debit - Credit of Month)<br/>
        /// 0 = Old Method of Creating a Balance of the Months (Returns the Debit - Credit of Month)</param>
        /// <param name="Total"></param>
        /// <returns>Balance of the account develops today by integrating a secondary analytical account</returns>
        public object BalanceCum(string PlanAna, string Periode, string StartAccount = "", string EndAccount = "", string StartAccountG = "", string EndAccountG = "", byte Typeofbal = 0, string Total = "")
        {
            decimal fAMOUNT = 0;
            string lcGeneralAccountFilter = "";
            string lcStartAccountE = "";
            string lcEndAccountE = "";
            decimal lfAmount;
            string lcAmount = "";
            string lcPlanCode = "";
            string lcSectionLength = "";
            string lcAnaNumber = "";
            string lcYear = "";
            //amounts
            decimal lfAmountD = 0;
            decimal lfAmountC = 0;
            string lcTypeOfBal = "";
            lcEndAccountE = EndAccount;
            lcStartAccountE = StartAccount;

            // With Typeofbal 0 the lower key suffix is period "00", so the range covers from the
            // year's opening period up to Periode; otherwise it starts at Periode itself and
            // covers only that period.
            if (Typeofbal == 0)
            {
                lcTypeOfBal = "00";
            }
            else
            {
                lcTypeOfBal = Periode.Trim();
            }
            if (m_SocParam == null)
            {
                ObdalinObject64.Log.Error = "No soc param initialized";
                return "";
            }
            if (m_CurrentDB == null)
            {
                ObdalinObject64.Log.Error = "No current DB initialized";
                return "";
            }
            // Only the current book year's currency is checked, so the same amount field is read
            // for every movement whatever its year.
            if (m_SocParam.IsBookYearInEuro(0))
            {
                lcAmount = "AMOUNTEUR";
            }
            else
            {
                lcAmount = "AMOUNT";
            }

            // The general account filter is applied only when both bounds are given; one bound
            // alone means no filter at all.
            if (StartAccountG.Trim() != "" && EndAccountG.Trim() != "")
            {
                lcGeneralAccountFilter = "ACCOUNTGL>='" + ToFilterLiteral(StartAccountG) + "' .AND. ACCOUNTGL<='" + ToFilterLiteral(EndAccountG) + "'";
            }
            else
            {
                lcGeneralAccountFilter = "";
            }
            lcPlanCode = PlanAna.Trim();
            try
            {
                // A non-numeric plan code is logged and ends the balance here, as the UnTrim calls
                // below need the section length.
                lcSectionLength = m_SocParam.AnalyticalSectionLength(Convert.ToInt32(lcPlanCode));
            }
            catch (Exception e)
            {
                ObdalinObject64.Log.Error = e.Message;
                return "";
            }
            if (lcStartAccountE.Trim() != "")
            {
                // Account bounds are padded to the plan's section length so they compare correctly
                // with the fixed-width NUMBER keys.
                lcStartAccountE = Tools.Tools.UnTrim(lcStartAccountE, Convert.ToInt32(lcSectionLength));
            }
            else
            {
                lcStartAccountE = "";
            }
            if (lcEndAccountE.Trim() != "")
            {
                lcEndAccountE = Tools.Tools.UnTrim(lcEndAccountE, Convert.ToInt32(lcSectionLength));
            }
            else
            {
                lcEndAccountE = "";
            }
            // The plan code is prefixed to both bounds because NUMBER keys begin with the section;
            // empty bounds give the section alone as both limits.
            m_CurrentDB.AddQuery("ANF", "BROWSEANF", "NUMBER", "", 0, lcPlanCode + lcStartAccountE.ToUpper(), lcPlanCode + lcEndAccountE.ToUpper(), "NO COMMENT");
            m_CurrentDB.ActivateQuery("BROWSEANF");
            m_CurrentDB.MoveTop();
            // The first account number is read before the loop so the inner query key can be built
            // from it; it is refreshed after each MoveNext on ANF.
            lcAnaNumber = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), Convert.ToInt32(lcSectionLength));
            lcYear = Tools.Tools.ValYear(m_SocParam.CurrentBookYearNum);
            while (m_CurrentDB.SelectionEof() != true)
            {
                // Movement keys are account + year + period, so the range runs from this account's
                // start suffix up to the given period; with Typeofbal 1 the start suffix "000"
                // reaches before any year.
                m_CurrentDB.AddQuery("ANT", "BROWSEANT", "GLANA" + lcPlanCode, lcGeneralAccountFilter, 0, lcAnaNumber + (Typeofbal == 1 ? "000" : lcYear + lcTypeOfBal), lcAnaNumber + lcYear + Periode, "");
                m_CurrentDB.ActivateQuery("BROWSEANT");
                m_CurrentDB.MoveTop();
                while (m_CurrentDB.SelectionEof() != true)
                {
                    lfAmount = m_CurrentDB.sx_GetDouble(lcAmount);
                    // "D" drops credit amounts and "C" drops debit amounts before they are split;
                    // any other value keeps both.
                    switch (Total)
                    {
                        case "D":
                            if (lfAmount < 0)
                            {
                                lfAmount = 0;
                            }
                            break;
                        case "C":
                            if (lfAmount > 0)
                            {
                                lfAmount = 0;
                            }
                            break;
                    }
                    if (lfAmount > 0)
                    {
                        lfAmountD += lfAmount;
                    }
                    else
                    {
                        lfAmountC += lfAmount;
                    }
                    m_CurrentDB.MoveNext();
                }
                // Credits are summed as negatives, so subtracting their absolute value gives debit
                // minus credit: 200 and -75 give 125.
                fAMOUNT += lfAmountD - System.Math.Abs(lfAmountC);
                // The ANT query is still active after the inner loop, so ANF must be reactivated
                // before advancing to the next account.
                m_CurrentDB.ActivateAlias("ANF");
                m_CurrentDB.MoveNext();
                lfAmountD = 0;
                lfAmountC = 0;
                try
                {
                    // After the last account there is no record to read; the guard stops the loop
                    // from rereading the NUMBER field past the end.
                    if (m_CurrentDB.SelectionEof() != true)
                    {
                        lcAnaNumber = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), Convert.ToInt32(lcSectionLength));
                    }
                }
                catch
                {
                }
            }
            return fAMOUNT;

        }
        /// <summary>
        /// This function calculates the intern cumulative balance of account of accountancy integrating the analytical accounts.<br/>
        ///  This also includes a second analytical plan<br/>
        /// This function makes VB/FoxPro fox_balance equivalent.
        /// </summary>
        /// <param name="PlanAna">Indicated plan code to use for the balance of accounts (For example: A, B, etc.)</param>
        /// <param name="StartAccount">Code of the initial analytical account (For example: 1, (by default=beginning))</param>
        /// <param name="EndAccount">Code of the final analytical account (For example: 00ZZ999, (by default=End))</param>
        /// <param name="StartAccountG">Code of the General account start (For example: 4)</param>
        /// <param name="EndAccountG">Code of the General account start (For example: 4)</param>
        ///  <param name="Typeofbal">Method of creating the balance: <br/>
        /// 1 = new method of creating a balance of the month <br/>
        /// 0 = Old method of creating a balance up to the month</param> 
        /// <param name="PlanAna2">Indicated plan code to use for the balance of accounts</param> 
        /// <param name="StartAccount2">Code of the Initial Secondary Analytical Account (For example: A, (by default=beginning))</param>
        /// <param name="EndAccount2">Code of Balance Pun Study End Analytical Intern (For example: ZZZZ, (by default=End))</param>
        /// <returns>Balance of the account develops today by integrating an analytical account</returns>
        public object BalanceCum2(string PlanAna, string Periode, string StartAccount = "", string EndAccount = "", string StartAccountG = "", string EndAccountG = "", byte Typeofbal = 0, string PlanAna2 = "", string StartAccount2 = "", string EndAccount2 = "")
        {
            string lcGeneralAccountFilter = "";
            string lcStartAccountE = "";
            string lcEndAccountE = "";
            decimal lfMovementAmount;
            string lcPlanCode = "";
            string lcPlanCode2 = "";
            string lcSectionLength = "";
            string lcSectionLength2 = "";
            string lcAnaAccountKey = "";
            string lcAmount = "";
            string lcStartAccountNum = "";
            string lcEndAccountNum = "";
            string lcZonAna = "";
            string lcBookYearKey;
            decimal lfAmountPlus;
            decimal lfAmountMinus;
            string lcTypeOfBal = "";
            decimal lfDebitAmount = 0;
            if (m_SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam initialized";
                return "";
            }
            if (m_CurrentDB == null)
            {
                ObdalinObject64.Log.Error = "No db initiliazed";
                return "";
            }
            lcStartAccountE = StartAccount;
            lcEndAccountE = EndAccount;
            lcStartAccountNum = StartAccount2;
            lcEndAccountNum = EndAccount2;

            if (Typeofbal == 0)
            {
                lcTypeOfBal = "00";
            }
            else
            {
                lcTypeOfBal = Periode.Trim();
            }
            if (m_SocParam.IsBookYearInEuro(0))
            {
                lcAmount = "AMOUNTEUR";
            }
            else
            {
                lcAmount = "AMOUNT";
            }
            if (StartAccountG.Trim() != "" && EndAccountG.Trim() != "")
            {
                lcGeneralAccountFilter = "ACCOUNTGL>='" + ToFilterLiteral(StartAccountG) + "' .AND. ACCOUNTGL<='" + ToFilterLiteral(EndAccountG) + "'";
            }
            else
            {
                lcGeneralAccountFilter = "";
            }

            lcPlanCode = PlanAna.Trim();
            lcPlanCode2 = PlanAna2.Trim();
            try
            {
                // The secondary plan's section length is resolved first, so a bad primary plan
                // code still leaves the secondary length set; an empty plan code leaves its length
                // empty and the later Convert.ToInt32 calls throw FormatException, which is
                // logged.
                if ((lcPlanCode2 != null) && lcPlanCode2 != "")
                {
                    lcSectionLength2 = m_SocParam.AnalyticalSectionLength(Convert.ToInt32(lcPlanCode2));
                }
                if ((lcPlanCode != null) && lcPlanCode != "")
                {
                    lcSectionLength = m_SocParam.AnalyticalSectionLength(Convert.ToInt32(lcPlanCode));
                }
            }
            catch (FormatException e)
            {
                ObdalinObject64.Log.Error = e.Message;
            }
            catch
            {
                ObdalinObject64.Log.Error = "error converting to in";
            }

            m_CurrentDB.AddQuery("ANF", "BROWSEANF", "NUMBER", "", 0, lcPlanCode + lcStartAccountE.ToUpper(), lcPlanCode + lcEndAccountE.ToUpper(), "NO COMMENT");
            m_CurrentDB.ActivateQuery("BROWSEANF");
            m_CurrentDB.MoveTop();
            try
            {
                lcAnaAccountKey = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), Convert.ToInt32(lcSectionLength));
            }
            catch (FormatException e)
            {
                ObdalinObject64.Log.Error = e.Message;
            }
            catch
            {
                ObdalinObject64.Log.Error = "error converting to in";
            }
            lcBookYearKey = Tools.Tools.ValYear(m_SocParam.CurrentBookYearNum);
            lfAmountPlus = 0;
            lfAmountMinus = 0;
            try
            {
                // BROWSEANT2 is the lookup query over the secondary plan that
                // IsCrossWithTheSecondaryPlan seeks in; it must be built before the BROWSEANT loop
                // starts, and its keys are secondary account + year + period.
                m_CurrentDB.AddQuery("ANT", "BROWSEANT2", "GLANA" + lcPlanCode2, lcGeneralAccountFilter, 0, Tools.Tools.UnTrim(lcStartAccountNum, Convert.ToInt32(lcSectionLength2)) + (Typeofbal == 1 ? "000" : lcBookYearKey + lcTypeOfBal), Tools.Tools.UnTrim(lcEndAccountNum, Convert.ToInt32(lcSectionLength2)) + lcBookYearKey + Periode, "");
            }
            catch (FormatException e)
            {
                ObdalinObject64.Log.Error = e.Message;
            }
            catch
            {
                ObdalinObject64.Log.Error = "error converting to in";
            }
            // BROWSEANT2 became active when it was added, so the outer loop must be switched back
            // to the ANF selection before testing for its end.
            m_CurrentDB.ActivateAlias("ANF");
            while (m_CurrentDB.SelectionEof() != true)
            {
                m_CurrentDB.AddQuery("ANT", "BROWSEANT", "GLANA" + lcPlanCode, lcGeneralAccountFilter, 0, lcAnaAccountKey + (Typeofbal == 1 ? "000" : lcBookYearKey + lcTypeOfBal), lcAnaAccountKey + lcBookYearKey + Periode, "");
                m_CurrentDB.ActivateQuery("BROWSEANT");
                m_CurrentDB.MoveTop();
                while (m_CurrentDB.SelectionEof() != true)
                {
                    // Movements with no secondary section are skipped entirely, so they count
                    // neither as debit nor as credit.
                    lcZonAna = m_CurrentDB.sx_GetString("ANT->ZONANA" + lcPlanCode2).Trim();
                    if (lcZonAna != "")
                    {
                        try
                        {
                            // The cross check seeks on the movement's own book year and period, so
                            // only movements whose secondary account, year and period all exist in
                            // BROWSEANT2 are summed.
                            if (IsCrossWithTheSecondaryPlan(Tools.Tools.UnTrim(lcZonAna, Convert.ToInt32(lcSectionLength2)), Tools.Tools.ValYear(Convert.ToInt32(m_CurrentDB.sx_GetString("ANT->BOOKYEAR"))), m_CurrentDB.sx_GetString("ANT->PERIOD")) == true)
                            {
                                lfMovementAmount = m_CurrentDB.sx_GetDouble(lcAmount);
                                if (lfMovementAmount > 0)
                                {
                                    lfAmountPlus += lfMovementAmount;
                                }
                                else
                                {
                                    lfAmountMinus += lfMovementAmount;
                                }
                            }
                        }
                        catch (FormatException e)
                        {
                            ObdalinObject64.Log.Error = e.Message;
                        }
                        catch
                        {
                            ObdalinObject64.Log.Error = "error converting to in";
                        }
                    }
                    m_CurrentDB.MoveNext();
                }
                // Credits are accumulated as negatives, so subtracting their absolute value adds
                // them back with their sign: debits 150 and credits -40 give 110 for this account.
                lfDebitAmount += lfAmountPlus - System.Math.Abs(lfAmountMinus);
                // The inner loop left the ANT query active; the outer account query must be
                // reactivated before MoveNext, or the outer cursor never advances.
                m_CurrentDB.ActivateAlias("ANF");
                m_CurrentDB.MoveNext();
                lfAmountPlus = 0;
                lfAmountMinus = 0;
                /* update the current record */
                try
                {
                    lcAnaAccountKey = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), Convert.ToInt32(lcSectionLength));
                }
                catch (FormatException e)
                {
                    ObdalinObject64.Log.Error = e.Message;
                }
                catch
                {
                    ObdalinObject64.Log.Error = "error converting to in";
                }
            }
            return lfDebitAmount;
        }
        /// <summary>
        /// This function calculates the balance integrating the ranges of analytical accounts and validating them by chosen operations
        /// </summary>
        /// <param name="PlanAna">Indicated plan code to use for the balance of accounts (For example: A, B, etc.)</param>
        /// <param name="StartAccount">Code of the Initial Intern (For example: 1, (by default=beginning))</param>
        /// <param name="EndAccount">Code of the analytical end (For example: 00ZZ999, (by default=End))</param>
        /// <param name="StartAccountG">Code of the General account start (For example: 4)</param>
        /// <param name="EndAccountG">Code of the General account start (For example: 4)</param>
        /// <param name="PlanAna2">Secondary plan code used for computing</param>
        /// <param name="StartAccount2">Code of the Initial Intern (For example: A, (by default=beginning))</param>
        /// <param name="EndAccount2">Code of Balance Pun Intern (For example: ZZZZ, (by default=End))</param>
        /// <param name="Typeofbal">Method of creating the balance: <br/>
        /// 1 = New Method of Creating a Balance of the Month <br/>
        /// 0 = Old Method of Creating a Balance of the Months</param>
        /// <param name="Total">Type O of balance: <br/>
        /// = N - only the balances that result in the debit are chosen<br/></param>
        /// <returns>Accounting account balance-analytic account range with balance operator</returns>
        public object BalancePerEx(string PlanAna, string Periode, string StartAccount = "", string EndAccount = "", string StartAccountG = "", string EndAccountG = "", string PlanAna2 = "", string StartAccount2 = "", string EndAccount2 = "", byte Typeofbal = 0, string Total = "")
        {
            string lcGeneralAccountFilter = "";
            string lcStartAccountE = "";
            string lcStartAccountNum = "";
            string lcEndAccountE = "";
            string lcEndAccountNum = "";
            string lcPlanCode = "";
            string lcPlanCode2 = "";
            string lcAnaAccountKey = "";
            string lcAmount = "";
            string lcSectionLength = "";
            string lcSectionLength2 = "";
            string lcZonAna = "";
            string lcTypeOfBal = "";
            decimal lfMovementAmount;
            decimal lfAmountPlus = 0;
            decimal lfAmountMinus = 0;
            decimal lfDebitAmount = 0;
            string lcBookYearKey = "";

            if (m_SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam initialized";
                return "";
            }
            if (m_CurrentDB == null)
            {
                ObdalinObject64.Log.Error = "No db initiliazed";
                return "";
            }
            lcEndAccountE = EndAccount;
            lcStartAccountE = StartAccount;
            lcEndAccountNum = EndAccount2;
            lcStartAccountNum = StartAccount2;

            // The meaning of Typeofbal is inverted compared with BalanceCum and BalanceCum2: here
            // 1 selects "00" and 0 selects the period as the start suffix.
            if (Typeofbal == 1)
            {
                lcTypeOfBal = "00";
            }
            else
            {
                lcTypeOfBal = Periode.Trim();
            }
            if (m_SocParam.IsBookYearInEuro(0))
            {
                lcAmount = "AMOUNTEUR";
            }
            else
            {
                lcAmount = "AMOUNT";
            }
            if (StartAccountG.Trim() != "" && EndAccountG.Trim() != "")
            {
                lcGeneralAccountFilter = "ACCOUNTGL>='" + ToFilterLiteral(StartAccountG) + "' .AND. ACCOUNTGL<='" + ToFilterLiteral(EndAccountG) + "'";
            }
            else
            {
                lcGeneralAccountFilter = "";
            }

            lcPlanCode = PlanAna.Trim();
            lcPlanCode2 = PlanAna2.Trim();
            try
            {
                lcSectionLength = m_SocParam.AnalyticalSectionLength(Convert.ToInt32(lcPlanCode));
                lcSectionLength2 = m_SocParam.AnalyticalSectionLength(Convert.ToInt32(lcPlanCode2));
            }
            catch (FormatException e)
            {
                ObdalinObject64.Log.Error = e.Message;
            }
            catch
            {
                ObdalinObject64.Log.Error = "error converting to in";
            }


            m_CurrentDB.AddQuery("ANF", "BROWSEANF", "NUMBER", "", 0, lcPlanCode + lcStartAccountE.ToUpper(), lcPlanCode + lcEndAccountE.ToUpper(), "NO COMMENT");
            m_CurrentDB.ActivateQuery("BROWSEANF");
            m_CurrentDB.MoveTop();
            try
            {
                lcAnaAccountKey = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), Convert.ToInt32(lcSectionLength));
            }
            catch (FormatException e)
            {
                ObdalinObject64.Log.Error = e.Message;
            }
            catch
            {
                ObdalinObject64.Log.Error = "error converting to in";
            }
            lcBookYearKey = Tools.Tools.ValYear(m_SocParam.CurrentBookYearNum);
            try
            {
                // Unlike BalanceCum2, the secondary lookup range always uses year + lcTypeOfBal as
                // the start suffix, never "000".
                m_CurrentDB.AddQuery("ANT", "BROWSEANT2", "GLANA" + lcPlanCode2, lcGeneralAccountFilter, 0, Tools.Tools.UnTrim(lcStartAccountNum, Convert.ToInt32(lcSectionLength2)) + lcBookYearKey + lcTypeOfBal, Tools.Tools.UnTrim(lcEndAccountNum, Convert.ToInt32(lcSectionLength2)) + lcBookYearKey + Periode, "");
            }
            catch (FormatException e)
            {
                ObdalinObject64.Log.Error = e.Message;
            }
            catch
            {
                ObdalinObject64.Log.Error = "error converting to in";
            }
            // BROWSEANT2 became active when it was added, so the outer loop must be switched back
            // to the ANF selection before testing for its end.
            m_CurrentDB.ActivateAlias("ANF");
            while (m_CurrentDB.SelectionEof() != true)
            {
                // With Typeofbal 0 the start key ends in "000", so the range opens before any year
                // and period of this account.
                m_CurrentDB.AddQuery("ANT", "BROWSEANT", "GLANA" + lcPlanCode, lcGeneralAccountFilter, 0, lcAnaAccountKey + (Typeofbal == 0 ? "000" : lcBookYearKey + lcTypeOfBal), lcAnaAccountKey + lcBookYearKey + Periode, "");
                m_CurrentDB.ActivateQuery("BROWSEANT");
                m_CurrentDB.MoveTop();
                while (m_CurrentDB.SelectionEof() != true)
                {
                    lcZonAna = m_CurrentDB.sx_GetString("ANT->ZONANA" + lcPlanCode2).Trim();
                    if (lcZonAna != "")
                    {
                        try
                        {
                            // Here the cross check uses the current book year rather than the
                            // movement's own BOOKYEAR field, unlike BalanceCum2.
                            if (IsCrossWithTheSecondaryPlan(Tools.Tools.UnTrim(lcZonAna, Convert.ToInt32(lcSectionLength2)), lcBookYearKey, m_CurrentDB.sx_GetString("ANT->PERIOD")) == true)
                            {
                                lfMovementAmount = m_CurrentDB.sx_GetDouble(lcAmount);
                                // "D" keeps only positive amounts and "C" keeps only negative
                                // ones; any other value, including empty, keeps both.
                                switch (Total)
                                {
                                    case "D":
                                        if (lfMovementAmount < 0)
                                        {
                                            lfMovementAmount = 0;
                                        }
                                        break;
                                    case "C":
                                        if (lfMovementAmount > 0)
                                        {
                                            lfMovementAmount = 0;
                                        }
                                        break;
                                }
                                if (lfMovementAmount > 0)
                                {
                                    lfAmountPlus += lfMovementAmount;
                                }
                                else
                                {
                                    lfAmountMinus += lfMovementAmount;
                                }
                            }
                        }
                        catch (FormatException e)
                        {
                            ObdalinObject64.Log.Error = e.Message;
                        }
                        catch
                        {
                            ObdalinObject64.Log.Error = "error converting to in";
                        }
                    }
                    m_CurrentDB.MoveNext();
                }
                lfDebitAmount += lfAmountPlus - System.Math.Abs(lfAmountMinus);
                m_CurrentDB.ActivateAlias("ANF");
                m_CurrentDB.MoveNext();
                lfAmountPlus = 0;
                lfAmountMinus = 0;
                /* update the current record */
                try
                {
                    lcAnaAccountKey = Tools.Tools.UnTrim(m_CurrentDB.sx_GetString("NUMBER"), Convert.ToInt32(lcSectionLength));
                }
                catch (FormatException e)
                {
                    ObdalinObject64.Log.Error = e.Message;
                }
                catch
                {
                    ObdalinObject64.Log.Error = "error converting to in";
                }
            }
            return lfDebitAmount;
        }

        /// <summary>
        /// Single quotes are removed rather than escaped because the value is embedded inside a
        /// quoted filter expression; null becomes an empty string.
        /// </summary>
        private static string ToFilterLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "");
        }

        /// <summary>
        /// Checks whether a key exists in the secondary plan query without disturbing the caller's
        /// position in BROWSEANT: the record number is saved, BROWSEANT2 is sought, then BROWSEANT
        /// is reactivated and repositioned.
        /// </summary>
        private bool IsCrossWithTheSecondaryPlan(string Name, string Year, string _Period)
        {// This function checks if the analytical cross (secondary account) exists in the secondary plan or not<br/>
            // used for the reversal of the accounting

            int currentrec;
            bool keyFound = false;
            // The record number must be read before switching queries, because after SeekKey the
            // active record belongs to BROWSEANT2.
            currentrec = m_CurrentDB.RecNo();
            m_CurrentDB.ActivateQuery("BROWSEANT2");
            if (m_CurrentDB.SeekKey(Name + Year + _Period))
            {
                keyFound = true;
            }
            else
            {
                keyFound = false;
            }
            m_CurrentDB.ActivateQuery("BROWSEANT");
            // Without this MoveAbsolute the caller's MoveNext would continue from a different
            // record and skip or repeat movements.
            m_CurrentDB.MoveAbsolute(currentrec);

            return keyFound;
        }




        /// <summary>
        /// This function returns the value in decimals of a period of the book year in progress <br/>
        /// Example: January = 01, February = 02, ...
        /// </summary>
        /// <param name="per">The period to translate</param>
        /// <returns>Decimal value of the transferred period</returns>
        public string TranformPeriodToVal(string per)
        {
            if (m_Param == null)
            {
                ObdalinObject64.Log.Error = "No Param initialized";
                return "";
            }

            // Translation always uses the first period object of the current book year in Param,
            // regardless of TheBookyearNum.
            return this.m_Param.BookYears.Item(this.m_Param.CurrentBookYearNumber).getPeriod(1).NumOfPeriod(per);
        }
        /// <summary>
        /// This procedure makes it possible to recover from which account is born the analytical numbering<br/>
        /// Ex, from the account 6, we can draw up tables in the sections 1, 2, 3 ... <br/>
        /// Example: FromWichAccount ()
        /// </summary>
        /// <returns>Table of accounts from which it is possible to create tables</returns>
        public string[] FromWichAccount()
        {
            string[] t = null;
            object value;

            // Selects general accounts whose key is exactly "3" in the current year's GLNUMBER
            // index.
            this.m_CurrentDB.AddQuery("ACF", "SEEKGEN", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3", "3", "");
            this.m_CurrentDB.ActivateQuery("SEEKGEN");
            this.m_CurrentDB.MoveTop();

            int nItems = 0;
            // Grows the array one slot per non-null value, so null is returned when nothing
            // matches rather than an empty array.
            while (this.m_CurrentDB.SelectionEof() != true)
            {
                value = this.m_CurrentDB.GetFieldValue("ACF->NUMBER");

                if (value != null)
                {
                    if ((t == null))
                    {
                        t = new string[1];
                    }
                    else
                    {
                        t = ((string[])Tools.Tools.ResizeArray(t, t.Length + 1));
                    }
                    t[nItems] = value.ToString();
                    nItems++;
                }
                this.m_CurrentDB.MoveNext();
            }
            return t;
        }
        /// <summary>
        /// This function fills the Analytical class <br/>
        /// Par exemple sa.Item(“1”)
        /// </summary>
        /// <param name="Range">Passed parameter</param>
        /// <returns></returns>
        public Analytical Item(string Range)
        {
            // The returned object shares this instance's database, field selection, Excel
            // application and options rather than receiving copies of its own.
            Analytical MyAnalytical = new Analytical();
            // give him the current db 
            MyAnalytical.Db = this.m_CurrentDB;
            MyAnalytical.Type = this.Type;
            MyAnalytical.SocParam = this.SocParam;
            MyAnalytical.ThePeriodRange = this.ThePeriodRange;
            MyAnalytical.FieldS = this.FieldS;
            MyAnalytical.Range = "";
            MyAnalytical.Number = "0";

            MyAnalytical.ExcelApp = this.m_ExcelApp;
            MyAnalytical.Options = this.m_Options;
            MyAnalytical.Language = this.Language;

            // A comma marks a range "from,to"; anything else is taken as a single account number
            // and the range stays empty.
            if ((Range.IndexOf(",") != -1))
            {
                MyAnalytical.Range = Range;
            }
            else
            {
                MyAnalytical.Number = Range;
            }

            return MyAnalytical;
        }


        //Parcourt toutes les catégories et rempli le tableau
        public string[] EnumCategory
        {
            get
            {
                string[] t = null;

                this.m_CurrentDB.AddQuery("TABLE", "CATANA", "IDCAT", "", 0, "CATANA", "CATANA", "");
                this.m_CurrentDB.ActivateQuery("CATANA");
                this.m_CurrentDB.MoveTop();

                int nItems = 0;
                object value;
                while (this.m_CurrentDB.SelectionEof() != true)
                {
                    value = this.m_CurrentDB.GetFieldValue("TABLE->TID");

                    if (value != null)
                    {
                        if ((t == null))
                        {
                            t = new string[1];
                        }
                        else
                        {
                            t = ((string[])Tools.Tools.ResizeArray(t, t.Length + 1));
                        }

                        t[nItems] = value.ToString();

                        nItems++;
                    }
                    this.m_CurrentDB.MoveNext();
                }
                // Returns null, not an empty array, when no category exists.
                return t;
            }
        }

        public string[] FromPeriods
        {
            get
            {
                string[] t = null;

                if (m_SocParam == null)
                {
                    return null;
                }

                // The loop runs NbrPerByYear + 2 times, producing one more slot than the number of
                // periods plus the opening slot.
                for (int i = 0; i <= this.SocParam.NbrPerByYear(this.m_SocParam.CurrentBookYearNum.ToString()) + 1; i++)
                {
                    string periodLabel = this.m_SocParam.PerLib(this.m_SocParam.CurrentBookYearNum.ToString());
                    if ((t == null))
                    {
                        t = new string[1];
                    }
                    else
                    {
                        t = ((string[])Tools.Tools.ResizeArray(t, t.Length + 1));
                    }
                    // When a slot lies beyond the label string, the whole concatenated label
                    // string is stored in that entry instead of an 8-character slice.
                    if (i * 8 + 8 <= periodLabel.Length)
                    {
                        periodLabel = periodLabel.Substring(i * 8, 8);
                    }
                    t[i] = periodLabel;
                }

                return t;
            }
        }
        /// <summary>
        /// This procedure makes it possible to recover from which account is born the analytical numbering<br/>
        /// Ex, from account 6, we can retrieve tables from tables 1, 2, 3 ... <br/>
        /// Example: FromWichNumber("2")
        /// </summary>
        /// <returns>Table of sections used for an analytical table</returns>
        public string[] FromWichNumber(string tipe)
        {
            string[] t = null;
            this.m_CurrentDB.AddQuery("ANF", "Typeofnumber", "NUMBER", "", 0, tipe, tipe, "");
            this.m_CurrentDB.ActivateQuery("Typeofnumber");
            this.m_CurrentDB.MoveTop();

            int nItems = 0;
            while (this.m_CurrentDB.SelectionEof() != true)
            {
                object value = this.m_CurrentDB.GetFieldValue("ANF->NUMBER");
                // Null values are skipped but the cursor still advances, so the loop cannot stall
                // on them.
                if (value == null)
                {
                    this.m_CurrentDB.MoveNext();
                }
                else
                {
                    if ((t == null))
                    {
                        t = new string[1];
                    }
                    else
                    {
                        t = ((string[])Tools.Tools.ResizeArray(t, t.Length + 1));
                    }
                    t[nItems] = value.ToString();

                    nItems++;
                    this.m_CurrentDB.MoveNext();
                }
            }
            return t;
        }

        public string WbLanguage
        {//getter and setter 

            set { m_WbLanguage = value; }
            get { return m_WbLanguage; }
        }


        public Options Options
        {
            get { return this.m_Options; }
            set { this.m_Options = value; }
        }

        public Application ExcelApp
        {
            get { return m_ExcelApp; }
            set { m_ExcelApp = value; }
        }

        private void EraseContentAndFormatSheet()
        {
            // Alerts, screen updating and automatic calculation are switched off for the
            // whole-sheet reformat and restored at the end of this method.
            this.m_ExcelApp.DisplayAlerts = false;
            this.m_ExcelApp.ScreenUpdating = false;
            this.ExcelApp.Calculation = XlCalculation.xlCalculationManual;

            Range ActiveCell = this.ExcelApp.ActiveCell;
            _ = ActiveCell.get_Address(System.Type.Missing, System.Type.Missing, XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing);

            Microsoft.Office.Interop.Excel.Window activeWindow = m_ExcelApp.ActiveWindow;

            Worksheet activeSheet = (Worksheet)m_ExcelApp.ActiveWindow.ActiveSheet;

            Range myCells = activeSheet.Cells;

            // The entire sheet is selected so that the content, comments and background are
            // cleared and reset in one pass.
            myCells.Select();
            Range mySelection = (Range)m_ExcelApp.Selection;

            mySelection.ClearContents();
            mySelection.ClearComments();
            activeSheet.Columns.UseStandardHeight = true;
            Interior myInterior = mySelection.Interior;

            myInterior.ColorIndex = 2;
            myInterior.Pattern = Microsoft.Office.Interop.Excel.Constants.xlBoth;
            myInterior.PatternColorIndex = Microsoft.Office.Interop.Excel.Constants.xlAutomatic;



            myCells.Borders.ColorIndex = 15;
            myCells.Borders.LineStyle = XlLineStyle.xlContinuous;
            myCells.Borders.Weight = XlBorderWeight.xlThin;

            activeWindow.ScrollRow = 1;
            activeWindow.ScrollColumn = 1;
            mySelection.Select();
            m_ExcelApp.DisplayAlerts = true;
            m_ExcelApp.ScreenUpdating = true;
            this.ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;

            // Each COM wrapper taken here is released explicitly so Excel does not keep references
            // alive after the export.
            Marshal.ReleaseComObject(myInterior);
            myInterior = null;

            Marshal.ReleaseComObject(ActiveCell);
            ActiveCell = null;

            Marshal.ReleaseComObject(myCells);
            myCells = null;

            Marshal.ReleaseComObject(mySelection);

            Marshal.ReleaseComObject(activeSheet);
            activeSheet = null;


            Marshal.ReleaseComObject(activeWindow);
            activeWindow = null;
        }

        public SocParamAnalytical ParamAna
        {
            set { m_ParamAna = value; }
            get { return m_ParamAna; }

        }
        /// <summary>
        /// This function allows to export the analytical plan of Section. <br/> 
        /// The StartingAccount and EndAccount must be entered without the section code specified.
        /// </summary>
        /// <param name="SectionAna">The section code to use (ex: ANF_TYPE = 0)</param>
        /// <param name="StartAccount">The starting ANF_NUMBER (ex: ANF_NUMBER = 100). (default = Beginning) </param>
        /// <param name="EndAccount">The ending ANF_NUMBER (ex: ANF_NUMBER = 999). (default = End) </param>
        /// <param name="Category">A cost account Category. (default = no condition on category) </param>
        /// <param name="docname">Name of worksheet that is parking the report (default = analytical date_hours (can't be changed))</param>
        public void ExportListeOfAnalyticalPlan2(int SectionAna, string StartAccount = "", string EndAccount = "", string Category = "", string docname = "")
        {
            int nItems;
            string strConcat;
            int Row = 0;
            int Column = 0;

            if (m_ExcelApp == null)
            {
                return;
            }

            if (m_ParamAna == null)
            {
                return;
            }

            // A workbook is created when none is open, because the writes below need an active
            // sheet.
            if (ExcelApp.Workbooks.Count == 0)
            {
                ExcelApp.SheetsInNewWorkbook = 2;
                ExcelApp.Workbooks.Add();
            }

            // On a new sheet, Row and Column stay 0 and become 1 below, so output starts at A1;
            // otherwise it starts at the active cell.
            if (Options.NewSheet == true)
            {
                ExcelApp.Sheets.Add();
            }
            else
            {
                /* on efface la feuille */
                if (Options.ClearSheet == true)
                {
                    EraseContentAndFormatSheet();
                }
                //on récupère la cel active courante Row et Column
                Row = ExcelApp.ActiveWindow.ActiveCell.Row;
                Column = ExcelApp.ActiveWindow.ActiveCell.Column;
            }

            //on commence à écrire sur la feuille active depuis le début
            if (Row == 0)
            {
                Row = 1;

            }

            if (Column == 0)
            {
                Column = 1;
            }


            Worksheet ActiveSheet = (Worksheet)ExcelApp.ActiveSheet;
            //calculer le titre chaine apres a donné a ActiveWorkSheet.Name
            nItems = 0;
            ExcelApp.DisplayAlerts = false;
            //si on a choisi d'écrire le titre des colonnes à l'export
            if (Options.WithTitle == true)
            {
                // The header row is three rows below the start, leaving room for the file name and
                // book year lines written at the end.
                Range cell = ActiveSheet.Cells[Row + 3, Column] as Range;
                cell.FormulaArray = "Section";
                cell.Interior.ColorIndex = 15;

                cell = ActiveSheet.Cells[Row + 3, Column + 1] as Range;
                cell.FormulaArray = "Referency";
                cell.Interior.ColorIndex = 15;

                cell = ActiveSheet.Cells[Row + 3, Column + 2] as Range;
                cell.FormulaArray = "Name";
                cell.Interior.ColorIndex = 15;

                cell = ActiveSheet.Cells[Row + 3, Column + 3] as Range;
                cell.FormulaArray = "Category";
                cell.Interior.ColorIndex = 15;
            }
            // Data starts one row below the header row whether or not the header was written.
            nItems = Row + 4;


            if (Category.Trim() == "")
            {
                strConcat = "";
            }
            else
            {
                strConcat = "CATEGORY = '" + ToFilterLiteral(Category.Trim()) + "' ";
            }

            // Section 0 means every section: both bounds are empty and StartAccount and EndAccount
            // are ignored.
            if (SectionAna == 0)
            {
                m_CurrentDB.AddQuery("ANF", "BROWSEANF", "NUMBER", strConcat, 0, "", "", "NO COMMENT");
            }
            else
            {
                m_CurrentDB.AddQuery("ANF", "BROWSEANF", "NUMBER", strConcat, 0, SectionAna.ToString() + StartAccount, SectionAna.ToString() + EndAccount, "NO COMMENT");
            }
            m_CurrentDB.ActivateQuery("BROWSEANF");
            m_CurrentDB.MoveTop();
            while (m_CurrentDB.SelectionEof() != true)
            {
                Range cell1 = ActiveSheet.Cells[nItems, Column] as Range;
                string cellText = "0";
                object fieldValue = m_CurrentDB.GetFieldValue("ANF->TYPE");
                if (fieldValue != null)
                {
                    cellText = fieldValue.ToString();
                }

                // A null TYPE field falls back to section 0 for the section name.
                cell1.FormulaArray = ParamAna.SectionName(Convert.ToInt32(cellText));

                cell1 = ActiveSheet.Cells[nItems, Column + 1] as Range;

                cell1.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                cellText = "";
                fieldValue = m_CurrentDB.GetFieldValue("ANF->NUMBER");

                if (fieldValue != null)
                {
                    cell1.FormulaArray = fieldValue;
                }

                cell1 = ActiveSheet.Cells[nItems, Column + 2] as Range;
                cellText = "";
                fieldValue = m_CurrentDB.GetFieldValue("ANF->NAME1");
                if (fieldValue != null)
                {
                    cellText = fieldValue.ToString();
                }
                cell1.FormulaArray = cellText;

                cell1 = ActiveSheet.Cells[nItems, Column + 3] as Range;
                cellText = "";
                fieldValue = m_CurrentDB.GetFieldValue("ANF->CATEGORY");
                if (fieldValue != null)
                {
                    cellText = fieldValue.ToString();
                }

                cell1.FormulaArray = cellText;
                m_CurrentDB.MoveNext();
                nItems++;
            }


            for (int i = Column; i <= Column + 3; i++)
            {
                (ActiveSheet.Columns[i, System.Type.Missing] as Range).AutoFit();
            }

            strConcat = MsgT(100) + Tools.Tools.InsertCharInString("", ' ', 1) + MsgT(80) + Tools.Tools.InsertCharInString("", ' ', 1) + DateTime.Now.ToString("HH mm ss");

            // Excel rejects sheet names longer than 31 characters, so the title is cut to that
            // length, keeping the time at its end.
            if (strConcat.Length >= 31)
            {
                strConcat = strConcat.Remove(22, strConcat.Length - 31);

            }
            // The time is part of the name so repeated exports in one workbook get distinct sheet
            // names, down to the second.
            ActiveSheet.Name = strConcat;

            (ActiveSheet.Cells[Row, Column] as Range).FormulaArray = MsgT(40) + m_SocParam.SocName;

            (ActiveSheet.Cells[Row + 1, Column] as Range).FormulaArray = MsgT(50) + m_SocParam.CurrentBookYearName;

            ExcelApp.DisplayAlerts = true;

        }
        private string MsgT(int NumMsg)
        {//message

            string englishText = "";
            string dutchText = "";
            string frenchText = "";
            switch (NumMsg)
            {
                case 40:
                    frenchText = "Dossier ";
                    dutchText = "Dossier ";
                    englishText = "Dossier ";
                    break;
                case 50:
                    frenchText = "Exercice ";
                    dutchText = "Boekjaar ";
                    englishText = "Bookyear ";
                    break;
                case 80:
                    frenchText = "à";
                    dutchText = "tot";
                    englishText = "to";
                    break;
                case 100:
                    frenchText = "Liste des comptes analytiques";
                    dutchText = "Lijst van de analytische rekeningen";
                    englishText = "Cost accounts list";
                    break;

            }
            string MsgTReturn = "";
            // "N" and "E" pick their texts; any other language code, including the default "F",
            // uses frenchText.
            switch (WbLanguage)
            {
                case "N":
                    MsgTReturn = dutchText;
                    break;
                case "E":
                    MsgTReturn = englishText;
                    break;
                default:
                    MsgTReturn = frenchText;
                    break;
            }
            return MsgTReturn;

        }

        /// <summary>
        /// Function that fills the Analytical class by specifying what we want to go get in :<br/>
        ///  = use of a section and a planned <br/>
        ///  = use of the BALANCE method <br/>
        ///  Arguments to pass === The section number, then the name of the selected plan
        /// </summary>
        /// <param name="Section">Selected section number</param>
        /// <param name="Plan">Plan selected</param>
        /// <returns></returns>
        public Analytical WichSectionPlan(string Section, string Plan)
        {
            return new Analytical { FieldS = this.FieldS, Db = this.m_CurrentDB, DetermineSection = Section + Plan.Trim() };
        }
        /// <summary>
        /// This procedure makes it possible to recover the range of the SelectIn, SelectTo, PeriodRange parameters
        /// </summary>
        /// <param name="vNewValue">Passed parameter of periods (ex: January, December/December = 12)</param>
        /// <returns></returns>
        public void NotPeriodRange(string vNewValue)
        {
            Periods period = new Periods();
            string[] tb = new string[2];
            // Throws if SocParam has not been set, since there is no null check here.
            period.BookYearNum = m_SocParam.SigIndiceOfYear(0);

            int pos = 0;

            string str = Tools.Tools.GetItemFromList(vNewValue, 1);
            try
            {
                // Each item that parses as an integer is formatted to two digits, e.g. "3" becomes
                // "03"; an item that does not parse becomes empty.
                pos = int.Parse(str);
                tb[0] = pos.ToString("00");
            }
            catch
            {
                tb[0] = "";
            }
            pos = 0;
            str = Tools.Tools.GetItemFromList(vNewValue, 2);
            try
            {
                pos = int.Parse(str);
                tb[1] = pos.ToString("00");
            }
            catch
            {
                tb[1] = "";
            }
            ThePeriodRange = tb[0] + "," + tb[1];
        }
        /// <summary>
        /// This function must be called at the beginning of the functions if you use the Analytic variable FIELDS . LoadFieldDefs
        /// </summary>

        public void LoadFieldDefs()
        {

            // The field definitions need the current database, file parameters and analytical
            // parameters, so they are assigned before loading.
            if (FieldS != null)
            {
                FieldS.CurrentDB = this.CurrentDB;
                FieldS.CurrentSocParam = this.SocParam;
                FieldS.ParamAnalytical = this.m_ParamAna;
                FieldS.LoadFieldDefs();
            }
        }





    }
}
