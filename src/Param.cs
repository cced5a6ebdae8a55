/*
 * Keeps the current SocParam, database, login result and module number for COM callers, and
 * answers their questions: whether a folder is open, the asset flag, the network label, named
 * parameter values, and book-year and period lookups. Setting CurrentSocParam swaps in an empty
 * BookYears bound to it. FillCollectionOfBookyears must then run to load the years from the
 * BOOKYEARn parameters, and through FillCollectionOfPeriods their eight-character period names.
 * Index lookups search that loaded collection. Period conversions instead build a throwaway Period
 * that reads the year's PerLib directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace SolnoMex
{
    [Guid("1e62b38d-467f-4a2c-b24c-2d1e84a996a8")]
    [ComVisible(true)]
    public class Param : IParam
    {
        /// <summary>
        /// Set through CurrentSocParam; several members below dereference it without a null check,
        /// so it must be assigned before they run.
        /// </summary>
        SocParam m_CurrentSocParam = null;
        /// <summary>
        /// IsAsset compares this with 2, where 2 adds the module registration check.
        /// </summary>
        long m_nLoginSucceeded = 0;
        long m_ModuleNumber = 0;
        Tools.DbClass m_currentDB = null;
        string m_MainPath = "";
        BookYears m_Bookyears = null;
        bool m_bShowArchivedBookyears = false;

        public bool IsFolderOpen
        {
            get
            {
                // Counts as open only with a SocParam whose Name is non-null and not blank after
                // trimming; a whitespace-only name reads as closed.
                if ((m_CurrentSocParam != null) &&
                    m_CurrentSocParam.Name != null)
                {
                    if (m_CurrentSocParam.Name.Trim() != "")
                        return true;
                }
                return false;
            }
        }
        public string MainPath
        {
            get
            {
                return m_MainPath;
            }
            set
            {
                m_MainPath = value;
            }
        }
        internal Tools.DbClass CurrentDB
        {
            get
            {
                return m_currentDB;
            }
            set
            {
                m_currentDB = value;
            }
        }
        public long ModuleNumber
        {
            get { return m_ModuleNumber; }
            set { m_ModuleNumber = value; }
        }
        public long LoginSucceeded
        {
            get { return m_nLoginSucceeded; }
            set { m_nLoginSucceeded = value; }
        }
        internal SocParam CurrentSocParam
        {
            get { return m_CurrentSocParam; }
            // Each assignment, even of the same object or null, discards the loaded book years for
            // a new empty collection, so FillCollectionOfBookyears must run again before BookYears
            // or the index lookups return anything.
            set {
                m_CurrentSocParam = value;
                m_Bookyears = new BookYears();
                m_Bookyears.CurSocParam = m_CurrentSocParam;
            }
        }
        public string PathName
        {
            get {
                if (m_CurrentSocParam != null)
                    return m_CurrentSocParam.PathName;
                else
                    return "";
            }
        }
        public string PathExcel
        {
            // Plain concatenation: with an empty MainPath this yields "\DataExcel".
            get { return MainPath + "\\DataExcel"; }
        }
        public bool IsAsset
        {
            get
            {
                if (m_CurrentSocParam == null)
                    return false;
                // For any login result other than 2, the ISASSET parameter alone decides; with 2
                // the module number must also be registered with flag 2048 in the SocParam.
                if (m_nLoginSucceeded != 2)
                    return (m_CurrentSocParam.GetParamValue("ISASSET") == "1");

                if (LoginSucceeded == 0)
                    return false;

                return ((m_CurrentSocParam.GetParamValue("ISASSET") == "1")
                      && (m_CurrentSocParam.IsModuleRegistered(m_ModuleNumber, 2048L) == true));
            }
        }
        public BookYears BookYears
        {
            get { return m_Bookyears; }
        }
        public bool ShowArchivedBookyears
        {
            get
            {
                return m_bShowArchivedBookyears;
            }
            set
            {
                m_bShowArchivedBookyears = value;
            }
        }


        public Param()
        {
            ObdalinObject64.Log.Info("Param()");
        }
        //Fill collection of Bookyears from the socparam
        public void FillCollectionOfBookyears()
        {
            ObdalinObject64.Log.Info("Param.FillCollectionOfBookyears");
            ObdalinObject64.Log.Debug(string.Format("_CurrentSocParam.BookyearCount={0}", m_CurrentSocParam.BookyearCount));
            bool bArchive = false;
            m_Bookyears.Clear();

            // Years are numbered from 1 to BookyearCount inclusive, matching the BOOKYEARn
            // parameter keys.
            for (int i = 1; i < m_CurrentSocParam.BookyearCount + 1; i++)
            {
                Bookyear exer = new Bookyear();
                exer.LongName = m_CurrentSocParam.GetParamValue(string.Format("BOOKYEAR{0}.LONGLABEL", i));
                exer.ShortName = m_CurrentSocParam.GetParamValue(string.Format("BOOKYEAR{0}.SHORTLABEL", i));
                exer.CurSocParam = m_CurrentSocParam;
                exer.Num = i;
                string lsSoc = m_CurrentSocParam.SocShortName;
                // True when SocShortName is longer than four characters and ends in a dash plus
                // exactly four characters that parse above 1900, e.g. "ABC-2015" gives 8-3-1=4 and
                // 2015>1900; a non-numeric ending makes Convert throw, which the catch turns into
                // false.
                try
                {
                    if (lsSoc.Length > 4)
                    {
                        bArchive = ((lsSoc.Length - lsSoc.LastIndexOf("-") - 1) == 4 && Convert.ToInt32(lsSoc.Substring(lsSoc.Length - 4)) > 1900 && lsSoc.LastIndexOf("-") != -1);
                    }
                }
                catch (Exception)
                {
                    bArchive = false;
                }

                // With more than two years, each year numbered below BookyearCount-2 is archived
                // whatever its status, e.g. years 1 and 2 of five; the others, and all years when
                // there are at most two, are archived only when STATUS reads CLOSED, ignoring case
                // and surrounding spaces.
                if (m_CurrentSocParam.BookyearCount > 2)
                {
                    if (i < m_CurrentSocParam.BookyearCount - 2)
                    {
                        exer.IsArchive = true;
                    }
                    else
                    {

                        exer.IsArchive = (m_CurrentSocParam.GetParamValue(string.Format("BOOKYEAR{0}.STATUS", i))).Trim().ToUpper().Equals("CLOSED");
                    }
                }
                else
                {
                    exer.IsArchive = (m_CurrentSocParam.GetParamValue(string.Format("BOOKYEAR{0}.STATUS", i))).Trim().ToUpper().Equals("CLOSED");
                }

                // Years without a short label are never added; unless archived years are
                // requested, archived years are skipped except when bArchive is set, and periods
                // are loaded only for years that are added.
                if (string.IsNullOrEmpty(exer.ShortName) == false)
                {
                    if (ShowArchivedBookyears == false)
                    {
                        if (!exer.IsArchive || bArchive)
                        {
                            IList<Period> periods = FillCollectionOfPeriods(i);
                            exer.Periods = periods;
                            m_Bookyears.Add(exer);
                        }
                    }
                    else
                    {
                        IList<Period> periods = FillCollectionOfPeriods(i);
                        exer.Periods = periods;
                        m_Bookyears.Add(exer);
                    }
                }
            }
            ObdalinObject64.Log.Debug(string.Format("Collection of Bookyears={0}",m_Bookyears.Count));
        }

        /// <summary>
        /// Cuts the year's PERLIB value into consecutive eight-character names from offset 0, each
        /// given a zero-based index; a trailing piece shorter than eight is dropped, e.g. 100
        /// characters give 12 periods. Names are set explicitly, so Period.Name never slices PerLib
        /// itself.
        /// </summary>
        IList<Period> FillCollectionOfPeriods(int exercice)
        {
            IList<Period> periods = new List<Period>();
            string perlib = m_CurrentSocParam.GetParamValue(string.Format("BOOKYEAR{0}.PERLIB", exercice));
            ObdalinObject64.Log.Info(string.Format("Param.FillCollectionOfPeriods({0})", exercice));
            ObdalinObject64.Log.Debug(string.Format("Periods={0}", perlib.Length / 8));
            periods.Clear();
            for (int i = 0; i < perlib.Length / 8; i++)
            {
                Period period = new Period();
                period.Name = perlib.Substring(i * 8, 8);
                period.index = i;
                period.SocParam = m_CurrentSocParam;
                period.BookYearNum = exercice;
                periods.Add(period);
            }
            ObdalinObject64.Log.Debug(string.Format("Collection of Periods={0}", periods.Count));
            return periods;
        }

        public int CurrentBookYearNumber
        {   
            get { return m_CurrentSocParam.CurrentBookYearNum; }
        }

        public int BookYearNumFromName(string name)
        {
            return m_CurrentSocParam.GetBookyearNumFromName(name);
        }

        /// <summary>
        /// Linear search of the loaded collection for the year with that Num, returning its
        /// position, e.g. with years 3, 4 and 5 loaded, Num 4 gives 1; a year not loaded, or no
        /// collection, also yields 0, the same as the first position.
        /// </summary>
        public int BookyearIndiceFromBookyearNum(int exernum) //exernum = bookyear.Num
        {
            if(m_Bookyears != null)
            {
                for (int i = 0; i < m_Bookyears.Count; i++)
                {
                    if (m_Bookyears.Item(i).Num.Equals(exernum))
                        return i;
                }
            }

            return 0;

        }
        /// <summary>
        /// Turns the letter into a number with Tools.YearVal before searching, so it shares the 0
        /// fallback above.
        /// </summary>
        public int BookyearIndiceFromBooyearLetter(string exerletter)
        {
            return BookyearIndiceFromBookyearNum(Tools.Tools.YearVal(exerletter));
        }

        public string CurrentValYear
        {
            get { return Tools.Tools.ValYear(m_CurrentSocParam.CurrentBookYearNum); }
        }

        public string ValYearFromNum(int exernum)
        {
            return Tools.Tools.ValYear(exernum);
        }

        public int ValYearFromLetter(string exerletter)
        {
            return Tools.Tools.YearVal(exerletter);
        }
        /// <summary>
        /// Returns a suffix label, or empty without a database. An APOLLO database gets lower-case
        /// local or network from the SocParam flag; any other checks the flag, then client/server
        /// before internet server, so a database answering true to both is labelled C/S.
        /// </summary>
        public string IsNetwork()
        {
            if (m_currentDB == null)
                return "";

            if (m_currentDB.Version() == "APOLLO")
            {
                if (m_CurrentSocParam.IsNetwork == false)
                    return " [local]";
                else
                    return " [network]";
            }

            if (m_CurrentSocParam.IsNetwork == false)
                    return " [LOCAL]";

            if (m_currentDB.IsClientServer())
                    return " [C/S]";

            if (m_currentDB.IsInternetServer())
                    return " [INTERNET]";

            return " [NETWORK]";
        }
        /// <summary>
        /// Returns NumOfPeriod's answer: a two-digit zero-based slot number, "99" for closing
        /// names, or empty when the name is not in that year's list.
        /// </summary>
        public string TranformPeriodToVal(string per, int BookYearNum = -1)
        {
            // -1, or 0 as AccountTransactions passes it, means the current book year.
            if (BookYearNum <= 0)
                BookYearNum = CurrentBookYearNumber;
            // NumOfPeriod reads only the SocParam and bookyear number, which all periods of a year
            // share, so a period is made from the number, whether or not the year is listed.
            return new Period() { SocParam = m_CurrentSocParam, BookYearNum = BookYearNum }.NumOfPeriod(per);

        }
        /// <summary>
        /// Trailing spaces are stripped from the name before lookup; without a SocParam the error
        /// is logged and 0 returned.
        /// </summary>
        public int CurrentBookYearNumBis(string ExName)
        {
            if (m_CurrentSocParam == null)
            {
                ObdalinObject64.Log.Error = "No soc param";
                return 0;
            }
            return m_CurrentSocParam.GetBookyearNumFromName(ExName.TrimEnd());
        }

        public string AdjustPeriode(string per)
        {
            // Only the current book year's period list is consulted.
            string per_lib = m_CurrentSocParam.PerLib(CurrentBookYearNumber.ToString());
            // Keeps only the first four characters with the first one upper-cased, e.g. "JUILLET"
            // becomes "Juil", which the switch below knows. Input shorter than three characters is
            // an "Error".
            per = per.Substring(0, 1).ToUpper() + per.Substring(1, Math.Min(per.Length, 4) - 1).ToLower();
            if (per.Length < 3)
                return "Error";
            // A hit on the first three characters anywhere in the list, position 0 included, is
            // returned at once.
            if (per_lib.IndexOf(per.Substring(0, 3)) != -1)
            {
                return per.Substring(0, 3);
            }
            // Otherwise known alternate spellings are mapped to the accented or short forms, then
            // cut to three characters, e.g. "Repo" becomes "Répé" and then "Rép".
            switch (per)
            {
                case "Clot":
                    per = "Clô";
                    break;
                case "Clo":
                    per = "Clô";
                    break;
                case "Juin":
                    per = "Jun";
                    break;
                case "Aout":
                    per = "Aoû";
                    break;
                case "Juil":
                    per = "Jul";
                    break;
                case "Repo":
                    per = "Répé";
                    break;
                case "Rep":
                    per = "Répé";
                    break;
                case "Dece":
                    per = "Déc";
                    break;
            }
            per = per.Substring(0, 3);
            string lib = "";
            // This second search starts at position 1, skipping the list's first character, and
            // returns the three characters found there; no match gives "Error".
            if (per_lib.IndexOf(per, 1) != -1)
            {
                lib = per_lib.Substring(per_lib.IndexOf(per, 1), 3);
            }
            if (lib == "")
            {
                return "Error";
            }
            return lib;
        }
        /// <summary>
        /// Returns empty without a database, a PARAM alias or a SocParam, logging an error only for
        /// the first and last. Keys are trimmed and upper-cased, so " city " matches; unknown keys
        /// return the text "bad parameter".
        /// </summary>
        public string GetParamValue(string StrID)
        {
            if (m_currentDB == null)
            {
                ObdalinObject64.Log.Error = "No Db initialized";
                return "";
            }
            if (!m_currentDB.IsAlias("PARAM"))
                return "";

            if (m_CurrentSocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam initialized";
                return "";
            }

            string strVal = "";

            switch (StrID.Trim().ToUpper())
            {
                case "SHORTNAME":
                    strVal = m_CurrentSocParam.SocShortName;
                    break;
                case "LONGNAME":
                    strVal = m_CurrentSocParam.SocName;
                    break;
                case "ADDRESS":
                    strVal = m_CurrentSocParam.SocAdr;
                    break;
                case "ZIPCODE":
                    strVal = m_CurrentSocParam.SocZip;
                    break;
                case "CITY":
                    strVal = m_CurrentSocParam.SocCity;
                    break;
                case "COUNTRY":
                    strVal = m_CurrentSocParam.SocCountry;
                    break;
                case "VATNUMBER":
                    strVal = m_CurrentSocParam.SocVatNo;
                    break;
                case "CURBOOKYEARNAME":
                    strVal = m_CurrentSocParam.CurrentBookYearName;
                    break;

                default:
                    strVal = "bad parameter";
                    break;
            }
            return strVal;
        }
    }
}
