/*
 * Exposes the settings of an accounting dossier and the module licence checks built on them. Most
 * computed members read their value through GetParamValue, which briefly switches the shared
 * DbClass to its PARAM alias, seeks an upper-cased key and then restores the previous alias.
 * Book-year keys are built from CurrentBookYearNum, which callers must set before the per-year
 * members give meaningful results. Licence checks go through IsModuleRegistered. When NEWVOUCHER
 * is set, it hands off to the code-string search of IsNewModuleRegistered. Otherwise it peels
 * thresholds off a summed module number, which can come from the ObdalinIni file.
 */
using System;
using SolnoMex.Tools;
using static SolnoMex.ObdalinObject64;

namespace SolnoMex
{
    #region SocParam
    /// <summary>
    /// Holds plain settable values filled in by callers alongside computed values read on demand
    /// from the PARAM table. The computed ones are not cached, so each access queries the database
    /// again.
    /// </summary>
    internal class SocParam
    {
        #region private members

        /// <summary>
        /// Database wrapper supplied to the constructor. GetParamValue switches its active alias,
        /// so any other code using the same DbClass shares this state.
        /// </summary>
        private DbClass m_CurrentDBClass;
        /// <summary>
        /// When true, IsModuleRegistered ignores the summed module number and checks
        /// NEWMODULE_NUMBER instead.
        /// </summary>
        private bool m_bNEWVOUCHER;
        /// <summary>
        /// Starts as an empty string so IsNewModuleRegistered can call Replace on it before a value
        /// is assigned.
        /// </summary>
        private string m_szNEWMODULE_NUMBER = "";
        /// <summary>
        /// Read by IsModuleRegistered when no module number is passed, and by IsNetwork. It stays
        /// null until a caller sets ObdalinIni.
        /// </summary>
        private Ini m_ObdalinIni;
        /// <summary>
        /// Rows are analytical sections; columns 0 to 3 hold USRTYP, TIT1, LEN and MSK, as filled
        /// in by InitializeAnalDescription.
        /// </summary>
        private string[,] m_pAnaSectionDescr;
        /// <summary>
        /// Values 1 and 2 change the outcome of IsAnalytical. In some cases the value 1 also
        /// selects the demo module number in IsModuleRegistered.
        /// </summary>
        private long m_nLoginSucceeded;
        private long m_ModuleNumber;
        private int mCurrentBookYearNum;
        private int mCurrentbookYearNum1;

        #endregion

        #region public members

        public string[,] pAnaSectionDescr 
        { 
            get
            { return m_pAnaSectionDescr; }
            set
            { m_pAnaSectionDescr = value; }   
        }

        public int CurrentbookYearNum1
        {
            get { return mCurrentbookYearNum1; }
            set { mCurrentbookYearNum1 = value; }
        }

        /// <summary>
        /// Book year used to build the BOOKYEAR and per-year currency keys whenever a method is
        /// called without an explicit year. A value of 0 makes CurrentBookYearName return an empty
        /// string.
        /// </summary>
        public int CurrentBookYearNum
        {
            get { return mCurrentBookYearNum; }
            set { mCurrentBookYearNum = value; }
        }

        public long ModuleNumber
        { get { return m_ModuleNumber; } set { m_ModuleNumber = value; } }

        public long LoginSucceeded
        { get { return m_nLoginSucceeded; } set { m_nLoginSucceeded = value; } }

        internal Ini ObdalinIni
        {
            get { return m_ObdalinIni; }
            set { m_ObdalinIni = value; }
        }

        public bool NEWVOUCHER
        {
            get { return m_bNEWVOUCHER; }
            set { m_bNEWVOUCHER = value; }
        }

        public string NEWMODULE_NUMBER
        {
            get { return m_szNEWMODULE_NUMBER; }
            set { m_szNEWMODULE_NUMBER = value; }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Only stores the database wrapper. ObdalinIni, ModuleNumber and the other settable values
        /// must be assigned separately before the members that depend on them are used.
        /// </summary>
        public SocParam(DbClass currentdbclass)
        {
            Log.Debug("SocParam()");
            this.m_CurrentDBClass = currentdbclass;
        }
        #endregion

        public string Name { get; set; }

        /// <summary>
        /// Alias of Name: reading or writing either one changes the same value.
        /// </summary>
        public string SocShortName
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// An empty or missing BOOKYEARCOUNT entry gives 0. A non-numeric one lets Convert.ToInt32
        /// throw a FormatException to the caller.
        /// </summary>
        public int BookyearCount 
        {
            get 
            {
                string strValue = GetParamValue("BOOKYEARCOUNT");
                if (!string.IsNullOrEmpty(strValue))
                    return Convert.ToInt32(strValue);
                else
                    return 0;
            } 
        }
       
        public bool IsBookYearClosed { get; set; }

        public string BookYearStatus { get; set; }

        /// <summary>
        /// Any conversion failure is turned into 0. This includes the FormatException raised for
        /// the empty string returned when the key is missing.
        /// </summary>
        public int SigCSParamZoneCount
        {
            get
            {
                try
                {
                    return Convert.ToInt32(GetParamValue("SigCSParamZoneCount"));
                }
                catch 
                {
                    return 0;
                }                
            }
        }

        public int SiGLStdZoneCount {get;set;}

        /// <summary>
        /// Follows the same rule as SigCSParamZoneCount: a missing or non-numeric value yields 0,
        /// so loops over the ledger zones simply do not run.
        /// </summary>
        public int SigGlParamZoneCount
        {
            get
            {
                try
                {
                    return Convert.ToInt32(GetParamValue("SigGlParamZoneCount"));
                }
                catch
                {
                    return 0;
                }
            }
        }

        public int SigArStdZoneCount { get; set; }

        public int SigArParamZoneCount { get; set; }

        public int SigAssetParamZoneCount { get; set; }  

        /// <summary>
        /// Reads the long label of book year indice; for example, indice 2 reads key
        /// BOOKYEAR2.LONGLABEL.
        /// </summary>
        public string LongLabel(int indice)
        { return GetParamValue(string.Format("BOOKYEAR{0}.LONGLABEL",indice)); }

        /// <summary>
        /// Short-label lookup that GetBookyearNumFromName uses to match a year name.
        /// </summary>
        public string ShortLabel(int indice)
        { return GetParamValue(string.Format("BOOKYEAR{0}.SHORTLABEL",indice)); }        

        /// <summary>
        /// An empty strVal selects the current book year. Any other text is inserted as is into the
        /// key, so "3" reads BOOKYEAR3.PERLIB.
        /// </summary>
        public string PerLib(string strVal = "")
        {
            if (strVal != "")
                return GetParamValue(string.Format("BOOKYEAR{0}.PERLIB",strVal));
            else
                return GetParamValue(string.Format("BOOKYEAR{0}.PERLIB", CurrentBookYearNum));                
        }

        /// <summary>
        /// Treats the period text as 8-character entries and subtracts two from their count. A
        /// 112-character value gives 112 / 8 - 2 = 12, and an empty or missing value gives -2.
        /// </summary>
        public int NbrPerByYear(string cBookYear = "")
        {
            if (cBookYear == "")
                cBookYear = CurrentBookYearNum.ToString();

            return (GetParamValue(ConstVariables.FISCANNUS + cBookYear + ".Perlib").Length / 8) - 2;
        }

        public string PerDate{ get { return GetParamValue(string.Format("BOOKYEAR{0}.PERDATE", CurrentBookYearNum)); } }

        /// <summary>
        /// True only when ISINVOICE is exactly "1"; an absent key gives false.
        /// </summary>
        public bool IsInvoice { get { return GetParamValue("ISINVOICE").Equals("1"); } }

        public bool IsScanModule { get; set; }

        public bool Is2Language { get; set; }

        public string LangOfCreation { get; set; }

        /// <summary>
        /// Needs both the ISASSET flag set to "1" and module 0X800 registered against ModuleNumber.
        /// </summary>
        public bool IsAsset{ get { return (GetParamValue("ISASSET").Equals("1") && (IsModuleRegistered(ModuleNumber, 0X800))); } }
        
        public string Inv_DescUser { get; set; }

        /// <summary>
        /// Unlike NbrPerByYear, counts every 8-character entry with nothing subtracted, so 96
        /// characters give 12.
        /// </summary>
        public int NbrPeriodByYear { get { return GetParamValue(string.Format("BOOKYEAR{0}.PERLIB", CurrentBookYearNum)).Length / 8; } }

        public string Currency { get; set; }

        public bool IsMonthly { get; set; }

        public string Vat { get; set; }

        public string Address { get; set; }

        public string VatNumber { get; set; }

        public string Zip { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Archive { get; set; }

        public string GetNewMatchNumber { get; set; }

        public int AnalyticalPlansCount { get; set; }

        public bool IsFullBookYearReport { get; set; }

        public bool IsYear1BEFYear2Eur { get; set; }

        /// <summary>
        /// Branches three ways on LoginSucceeded. Any value other than 1 or 2 returns the ISANA
        /// flag alone, and 1 returns false. A value of 2 returns the ISANA flag only if module 4 or
        /// module 65528 is also registered for ModuleNumber.
        /// </summary>
        public bool IsAnalytical
        {
            get
            {
                if (LoginSucceeded != 1 && LoginSucceeded != 2)
                {
                    return GetParamValue("ISANA").Equals("1");
                }
                else
                {
                    if (LoginSucceeded == 1)
                        return false;

                    long the_all_access_module = ModuleNumber;
                    return GetParamValue("ISANA").Equals("1") && (IsModuleRegistered(the_all_access_module, 4L) || IsModuleRegistered(the_all_access_module, 65528L));
                }
            }
        }

        /// <summary>
        /// True when module 64 is registered for ModuleNumber or when Tools.IsTerminalServer
        /// reports a terminal server from the ini settings.
        /// </summary>
        public bool IsNetwork
        {
            get
            {
                long the_all_access_module = ModuleNumber;
                bool isTerminalServer = Tools.Tools.IsTerminalServer(this.m_ObdalinIni);
                return IsModuleRegistered(the_all_access_module, 64L) || Tools.Tools.IsTerminalServer(this.m_ObdalinIni);
            }
        }

        public int AnalyticalSectionsCount { get; set; }

        public bool IsVAT { get;set;}

        public string PathName { get; set; }

        public string ProtectBy { get; set; }

        /// <summary>
        /// Walks book years 1 to BookyearCount in order and returns the first whose short label
        /// equals the trimmed name, or 0 when none match. Each step of the loop does a database
        /// read.
        /// </summary>
        public int GetBookyearNumFromName(string name)
        {
            int NbrExercice = 0;

            NbrExercice = BookyearCount;
            for (int i = 1; i < NbrExercice + 1; i++)
            {
                // c# les comparaisons sont sensibles à la case
                if ( name.Trim().Equals( ShortLabel(i) ) )
                {
                    return i;
                }

            }
            return 0;
            
        }

        /// <summary>
        /// Maps the ledger type to the tag of the key: GEN, CLIFOU, ART and ASSET give Gl, Cs, Ar
        /// and As, so GEN with zone 3 reads SigGlParamZone3.Params. An unknown type leaves the tag
        /// empty.
        /// </summary>
        public string GetSigParamItemValue(string vType, string ItemName, int Zonenum)
        {

            int i = 0;
            string strTag = "";

            switch (vType)
            {
                case "GEN":
                    strTag = "Gl";
                    break;
                case "CLIFOU":
                    strTag = "Cs";
                    break;
                case "ART":
                    strTag = "Ar";
                    break;
                case "ASSET":
                    strTag = "As";
                    break;
            }

            string strParamZone = "";
            string ParamZoneParam = GetParamValue("Sig" + strTag + "ParamZone" + Zonenum + ".Params");
            if (ParamZoneParam != null)
            {
                // An item number of 0 is treated as item not present and yields an empty string.
                i = Tools.Tools.GetItemNum(ParamZoneParam, ItemName);
                if (i == 0)
                    strParamZone = "";
                else
                    strParamZone = Tools.Tools.GetItemValue(Tools.Tools.GetItemFromList(ParamZoneParam, i));
            }

            return strParamZone;
       }

        /// <summary>
        /// Remembers the active alias, seeks the key in the PARAM table and puts the alias back on
        /// both the found and not-found paths. The key is upper-cased, so "SocName" and "SOCNAME"
        /// find the same row. VALUE is trimmed and VALUEEXT appended, then the whole is trimmed
        /// again; a missing key gives an empty string.
        /// </summary>
        public string GetParamValue(string Key)
        {
            string cDBSelect = m_CurrentDBClass.GetCurrentAlias();
            m_CurrentDBClass.ActivateAlias("PARAM");
            m_CurrentDBClass.MoveTop();
            if (m_CurrentDBClass.SeekKey(Key.ToUpper()))
            {
                string param_value = ((string)m_CurrentDBClass.GetFieldValue("VALUE")).Trim() + (string)m_CurrentDBClass.GetFieldValue("VALUEEXT");
                m_CurrentDBClass.ActivateAlias(cDBSelect);
                return param_value.Trim();
            }
            else
            {
                m_CurrentDBClass.ActivateAlias(cDBSelect);
                return string.Empty;                
            }
                        
        }

        /// <summary>
        /// Check if module is registered on the current serial number
        /// </summary>
        /// <param name="the_module">
        /// Sum of moduke numbers following serial number.
        /// </param>
        /// <param name="moduleOffset">Number of the module to check</param>
        /// <returns>A boolean value TRUE if the module is registered</returns>
        public bool IsModuleRegistered(long the_module, long moduleOffset=0)
        {
            // With NEWVOUCHER set, moduleOffset is passed on, or the_module when moduleOffset is
            // 0, and the thresholds below are not used.
            if (NEWVOUCHER)
               return IsNewModuleRegistered(moduleOffset == 0 ? the_module :moduleOffset );

            // A module number of 0 means the value is taken from the installation. A serial
            // starting with "1" reads Fiduc_Modules, while the demo serial or LoginSucceeded 1
            // uses the demo module string. Any other serial leaves the value at 0, every threshold
            // test below fails and the result is false.
            if (the_module == 0)
            {
                if (ObdalinIni == null)
                {
                    Log.Error = "obdalin ini object not initialized";
                    return false;
                }
                if ((ObdalinIni.ReadValue("Install", "Serial")).Substring(0,1) == "1")
                {
                    try
                    {
                        the_module = Convert.ToInt64(ObdalinIni.ReadValue("Fiduc", "Fiduc_Modules"));
                    }
                    catch (FormatException)
                    {
                        return(false);
                    }
                    
                }                
                else if ((ObdalinIni.ReadValue("Install", "Serial")) == ConstVariables.DEMO_SERIAL_NUMBER || LoginSucceeded==1 )
                {
                    try
                    {
                        the_module = Convert.ToInt64(ConstVariables.DEMO_MODULE_STRING);
                    }
                    catch (FormatException)
                    {
                        return (false);
                    }
                }
            }

            // Peels the thresholds off in descending order: each one that fits in the remaining
            // value either matches moduleOffset and returns true, or is subtracted. For example,
            // with the_module 68 and moduleOffset 4, 68 passes the 64 test and 64 is subtracted.
            // That leaves 4, which then matches 4 and returns true; with moduleOffset 8 the same
            // value returns false.
            if (the_module >= 536805376)
            { if(moduleOffset == 536805376) return true;    else the_module = the_module - 536805376; }
            if (the_module >= 134201344) 
            { if(moduleOffset == 134201344) return true;    else the_module = the_module - 134201344; }
            if (the_module >= 67100672) 
            { if(moduleOffset == 67100672) return true;    else the_module = the_module - 67100672; }
            if (the_module >= 33550336)
            { if(moduleOffset == 33550336) return true;    else the_module = the_module - 33550336; }
            if (the_module >= 16775168) 
            { if(moduleOffset == 16775168) return true;    else the_module = the_module - 16775168; }
            if (the_module >= 8387584) 
            { if(moduleOffset == 8387584) return true;    else the_module = the_module - 8387584; }
            if (the_module >= 4193792) 
            { if(moduleOffset == 4193792) return true;    else the_module = the_module - 4193792; }
            if (the_module >= 1048448) 
            { if(moduleOffset == 1048448) return true;    else the_module = the_module - 1048448; }
            if (the_module >= 524224) 
            { if(moduleOffset == 524224) return true;    else the_module = the_module - 524224; }
            if (the_module >= 262112)
            { if(moduleOffset == 262112) return true;    else the_module = the_module - 262112; }
            if (the_module >= 131056) 
            { if(moduleOffset == 131056) return true;    else the_module = the_module - 131056; }
            if (the_module >= 65528) 
            { if(moduleOffset == 65528) return true;    else the_module = the_module - 65528; }
            if (the_module >= 32764) 
            { if(moduleOffset == 32764) return true;    else the_module = the_module - 32764; }
            if (the_module >= 16384) 
            { if(moduleOffset == 16384) return true;    else the_module = the_module - 16384; }
            if (the_module >= 4096) 
            { if(moduleOffset == 4096) return true;    else the_module = the_module - 4096; }
            if (the_module >= 2048)
            { if(moduleOffset == 2048) return true;    else the_module = the_module - 2048; }
            if (the_module >= 1024) 
            { if(moduleOffset == 1024) return true;    else the_module = the_module - 1024; }
            if (the_module >= 512) 
            { if(moduleOffset == 512) return true;    else the_module = the_module - 512; }
            if (the_module >= 256) 
            { if(moduleOffset == 256) return true;    else the_module = the_module - 256; }
            if (the_module >= 128) 
            { if(moduleOffset == 128) return true;    else the_module = the_module - 128; }
            if (the_module >= 128)
            { if(moduleOffset == 128) return true;    else the_module = the_module - 128; }
            if (the_module >= 64) 
            { if(moduleOffset == 64) return true;    else the_module = the_module - 64; }
            if (the_module >= 32)
            { if(moduleOffset == 32) return true;    else the_module = the_module - 32; }
            if (the_module >= 16)
            { if(moduleOffset == 16) return true;    else the_module = the_module - 16; }
            if (the_module >= 8)
            { if(moduleOffset == 8) return true;    else the_module = the_module - 8; }
            if (the_module >= 4)
            { if(moduleOffset == 4) return true;    else the_module = the_module - 4; }
            if (the_module >= 2)
            { if(moduleOffset == 2) return true;    else the_module = the_module - 2; }
            
            // Reached when no threshold contained in the_module equals moduleOffset.
            return ( false );
        }
 
        /// <summary>
        /// Removes dashes first, then searches for the two-character code of the module. The result
        /// is true only when its first occurrence is at an even index: for "C3F3", code F3 at index
        /// 2 gives (2 + 1) % 2 == 1, which is true. An absent code gives (-1 + 1) % 2 == 0, which
        /// is false, and offsets not listed also give false.
        /// </summary>
        public bool IsNewModuleRegistered(long moduleOffset)
        {
            string strModule;

            strModule = NEWMODULE_NUMBER;
            strModule = strModule.Replace("-", "");

            switch (moduleOffset)
            {
                case 2L:
                    return (strModule.IndexOf("F3") + 1) % 2 == 1;
                case 4L:
                    return (strModule.IndexOf("C3") + 1) % 2 == 1;
                case 8L:
                    return (strModule.IndexOf("C6") + 1) % 2 == 1;
                case 16L:
                    return (strModule.IndexOf("A3") + 1) % 2 == 1;
                case 32L:
                    return (strModule.IndexOf("G0") + 1) % 2 == 1;
                case 64L:
                    return (strModule.IndexOf("I0") + 1) % 2 == 1;
                case 128L:
                    return (strModule.IndexOf("H6") + 1) % 2 == 1;
                case 256L:
                    return (strModule.IndexOf("I6") + 1) % 2 == 1;
                case 512L:
                    return (strModule.IndexOf("A6") + 1) % 2 == 1;
                case 1024L:
                    return (strModule.IndexOf("D0") + 1) % 2 == 1;
                case 2048L:
                    return (strModule.IndexOf("D3") + 1) % 2 == 1;
                case 8192L:
                    return (strModule.IndexOf("B6") + 1) % 2 == 1;
                case 16384L:
                    return (strModule.IndexOf("F0") + 1) % 2 == 1;
                case 32764L:
                    return (strModule.IndexOf("I3") + 1) % 2 == 1;
                case 65528L:
                    return (strModule.IndexOf("C0") + 1) % 2 == 1;
                case 131056L:
                    return (strModule.IndexOf("B0") + 1) % 2 == 1;
                case 262112L:
                    return (strModule.IndexOf("H3") + 1) % 2 == 1;
                case 524224L:
                    return (strModule.IndexOf("E6") + 1) % 2 == 1;
                case 1048448L:
                    return (strModule.IndexOf("J0") + 1) % 2 == 1;
                case 2096896L:
                    return (strModule.IndexOf("E3") + 1) % 2 == 1;
                case 4193792L:
                    return (strModule.IndexOf("J3") + 1) % 2 == 1;
                case 8387584L:
                    return (strModule.IndexOf("B3") + 1) % 2 == 1;
                case 33550336L:
                    return (strModule.IndexOf("D6") + 1) % 2 == 1;
                case 67100672L:
                    return (strModule.IndexOf("G3") + 1) % 2 == 1;
                case 134201344L:
                    return (strModule.IndexOf("G6") + 1) % 2 == 1;
                case 268402688L:
                    return (strModule.IndexOf("J6") + 1) % 2 == 1;
                case 536805376L:
                    return (strModule.IndexOf("E0") + 1) % 2 == 1;
                default:
                    return false;
            }    
        }

        /// <summary>
        /// Returns 1 when there is a single book year or the current one is second to last, and 2
        /// otherwise. With 3 years, year 2 gives 1 while years 1 and 3 give 2.
        /// </summary>
        public int IndiceOfYear()
        {
            if (BookyearCount.Equals(1))
                return 1;
            if ((BookyearCount - CurrentBookYearNum).Equals(1))
                return 1;
            return 2;
        }

        /// <summary>
        /// Works like IndiceOfYear but takes an explicit year (0 means current) and has a third
        /// outcome. With 3 years, year 2 gives 1, year 3 gives 2 and year 1 gives 0.
        /// </summary>
        public int SigIndiceOfYear(int BookYearNum = 0)
        {
            if (BookYearNum == 0)
                BookYearNum = CurrentBookYearNum;

            if (BookyearCount == 1)
                return 1;
            if (BookyearCount - BookYearNum == 1)
                return 1;
            if (BookyearCount - BookYearNum == 0)
                return 2;

            return 0;
        }

        /// <summary>
        /// Makes two passes over the ledger zones. The first counts zones whose NAME begins with
        /// ZONANA to size the array, and the second fills one row per such zone in zone order. The
        /// count is added to AnalyticalSectionsCount, so it should be 0 on entry; afterwards it
        /// equals the number of rows.
        /// </summary>
        public void InitializeAnalDescription()
        {
            int i = 0;
            // SigGlParamZoneCount is re-read from the database at each loop test.
            for (i = 1; i <= SigGlParamZoneCount; i++)
            {
                string szName = GetSigParamItemValue("GEN", "NAME", i);

                if (szName != null)
                {
                    // Only the first six characters are compared, so ZONANA1, ZONANA2 and so on
                    // all count.
                    if (szName.Length > 6)
                        szName = szName.Substring(0, 6);

                    if (szName.Equals("ZONANA"))
                        AnalyticalSectionsCount = AnalyticalSectionsCount + 1;
                }
            }
            m_pAnaSectionDescr = new string[AnalyticalSectionsCount,4];
            // Reset so the counter serves as the row index while filling, ending at the same total
            // as the first pass.
            AnalyticalSectionsCount = 0;
            for (i = 1; i <= SigGlParamZoneCount; i++)
            {
                string szName = GetSigParamItemValue("GEN", "NAME", i);

                if (szName != null)
                {
                    if (szName.Length > 6)
                        szName = szName.Substring(0, 6);

                    if (szName.Equals("ZONANA"))
                    {
                        pAnaSectionDescr[AnalyticalSectionsCount, 0] = GetSigParamItemValue("GEN", "USRTYP", i);
                        pAnaSectionDescr[AnalyticalSectionsCount, 1] = GetSigParamItemValue("GEN", "TIT1", i);
                        pAnaSectionDescr[AnalyticalSectionsCount, 2] = GetSigParamItemValue("GEN", "LEN", i);
                        pAnaSectionDescr[AnalyticalSectionsCount, 3] = GetSigParamItemValue("GEN", "MSK", i);
                        AnalyticalSectionsCount = AnalyticalSectionsCount + 1;
                    }
                }
            }
        }

        /// <summary>
        /// A BookYearNum of 0 selects the current book year, and the comparison with EUR ignores
        /// case.
        /// </summary>
        public bool IsBookYearInEuro(int BookYearNum = 0)
        {
            if (BookYearNum == 0)
                BookYearNum = CurrentBookYearNum;

            return GetParamValue(ConstVariables.FISCANNUS + BookYearNum.ToString() + ".Currency").ToUpper() == "EUR" ;

        }


        /// <summary>
        /// Only meaningful for the last book year, where SigIndiceOfYear is 2: true when that year
        /// is in EUR and the year before it is not. With 3 years and current year 3, EUR for year 3
        /// and another currency for year 2 gives true. This computed property is separate from the
        /// settable IsYear1BEFYear2Eur above.
        /// </summary>
        public bool IsYear1BEFYear2EUR
        {
            get
            {
                if (SigIndiceOfYear() == 2)
                    return GetParamValue(ConstVariables.FISCANNUS + CurrentBookYearNum.ToString() + ".Currency").ToUpper() == "EUR" && (!IsBookYearInEuro(CurrentBookYearNum - 1));
                else
                    return false;
            }
        }

        public string SocName
        {
            get { return GetParamValue("SocName"); }
        }

        public string Vatparam
        {
            get { return GetParamValue("VatParam"); }
        }

        public string SocAdr
        {
            get { return GetParamValue("SocAdr1"); }
        }

        public string SocVatNo
        {
            get { return GetParamValue("SocVatNo"); }
        }

        public string SocZip
        {
            get { return GetParamValue("SocZip"); }
        }

        public string SocCity
        {
            get { return GetParamValue("SocCity"); }
        }

        public string SocCountry
        {
            get { return GetParamValue("SocCountry"); }
        }

        /// <summary>
        /// An empty cBookYear selects the current year, and the result is the currency read for
        /// that year's key. A non-numeric cBookYear is still looked up, and the FormatException
        /// from comparing it with the current year is caught.
        /// </summary>
        public string SocCurrency(string cBookYear = "")
        {
            string retval = "";
            string currency = "";

            if (cBookYear == "")
                cBookYear = CurrentBookYearNum.ToString();

            if (retval == "")
            {
                currency = GetParamValue(ConstVariables.FISCANNUS + cBookYear + ".Currency");
                
                try
                {
                    if (Convert.ToInt32(cBookYear) == CurrentBookYearNum)
                        retval = currency;
                }
                catch (FormatException)
                {                    
                }
            }
            else
            {
                try
                {
                    if (Convert.ToInt32(cBookYear) == CurrentBookYearNum)
                        currency = retval;
                    else
                        currency = GetParamValue(ConstVariables.FISCANNUS + cBookYear + ".Currency");
                }
                catch (FormatException)
                {
                }
            }

            return currency;
        }


        /// <summary>
        /// A value of 0 means no current year and gives an empty name without a database read.
        /// </summary>
        public string CurrentBookYearName
        {
            get
            {
                if (CurrentBookYearNum == 0)
                    return "";
                else
                    return(GetParamValue(ConstVariables.FISCANNUS + CurrentBookYearNum.ToString() + ".shortlabel"));
            }
        }

        /// <summary>
        /// Unlike InitializeAnalDescription, this requires NAME to equal ZONANA followed by the
        /// number exactly. It returns the LEN of the first match, or an empty string when no zone
        /// matches.
        /// </summary>
        public string AnalyticalSectionLength(int sectionnum)
        {
            int i;
            // DonnE la longueur d'une section analytique d'aprés son numdro
            string sName = "ZONANA" + sectionnum.ToString();

            for ( i= 1; i <= SigGlParamZoneCount; i++)
            {
                string szName = GetSigParamItemValue("GEN", "NAME", i);
                if (szName == sName)
                    return(GetSigParamItemValue("GEN", "LEN", i));
            }
            return "";
        }  
    #endregion
    }
}
