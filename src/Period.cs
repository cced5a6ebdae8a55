/*
 * Represents one period of a book year and converts period names into two-digit slot numbers using
 * the year's PerLib string from the attached SocParam, read as eight-character slots starting at
 * offset 1. Param creates Periods with Name already set, or as throwaways carrying only SocParam
 * and BookYearNum to call NumOfPeriod.
 */
using System;
using System.Runtime.InteropServices;

namespace SolnoMex
{
    [Guid("3bd52ecc-1c6e-47e2-8c64-d17296c4aab6")]
    [ComVisible(true)]
    public class Period : IPeriod
    {
        string m_Name = null;
        int m_pBookYearNum = 0;
        int m_PeriodIndex = 0;
        SocParam m_SocParam = null;

        /// <summary>
        /// An explicitly set name always wins. Otherwise the name is cut from the year's PerLib,
        /// which is empty without a SocParam.
        /// </summary>
        public string Name
        {
            get {
                if (m_Name == null)
                {
                    string perLib = "";
                    // Year 99 returns everything after the first eight characters, whatever the
                    // index. Otherwise the slot starts at index*8+1 and needs index*8+9
                    // characters, e.g. index 2 reads characters 17 to 24; a shorter list is
                    // returned uncut.
                    if (m_pBookYearNum == 99)
                        perLib = SocParam.PerLib(m_pBookYearNum.ToString()).Substring(8);
                    else
                    {
                        perLib = ListOfPeriods();
                        if (perLib.Length >= ((m_PeriodIndex * 8) + 9))
                            perLib = perLib.Substring((m_PeriodIndex * 8) + 1, 8);
                    }
                    return perLib;
                }
                else
                    return m_Name;
            }
            set { m_Name = value; }
        }
        public int BookYearNum
        {
            get { return m_pBookYearNum; }
            set { m_pBookYearNum = value; }
        }

        public int index
        {
            get { return m_PeriodIndex; }
            set { m_PeriodIndex = value; }
        }   
        internal SocParam SocParam
        {
            get { return m_SocParam; }
            set { m_SocParam = value; }
        }

        public string ListOfPeriods()
        {
            if(SocParam!=null)
                return SocParam.PerLib(m_pBookYearNum.ToString());
            return "";
        }

        public string NumOfPeriod(string NamePeriod)
        {
            string paraN = "";

            if (m_SocParam == null)
            {
                ObdalinObject64.Log.Error = "No socparam initialized";
                return "";
            }

            // Names starting with Clô, Afs or Clo map to "99" before any lookup.
            if (NamePeriod != "")
                if (NamePeriod.IndexOf("Clô", 0) == 0 || NamePeriod.IndexOf("Afs", 0) == 0 || NamePeriod.IndexOf("Clo", 0) == 0)//CLOTURE
                {
                    return "99";
                }

            // Case-insensitive search from position 1; the hit position divided by 8 gives the
            // slot, e.g. a hit at 17 returns "02"; no hit returns empty.
            paraN = (m_SocParam.PerLib(m_pBookYearNum.ToString()).ToUpper().IndexOf(NamePeriod.ToUpper(), 1) + 1).ToString();
            if (paraN == "0")
                return "";
            int pn = Convert.ToInt32(paraN);
            pn--;
            pn /= 8;
            paraN = pn.ToString();
            if (Convert.ToInt32(paraN) < 10)
                paraN = "0" + paraN;
            return paraN;
        }

        public Period()
        {
        }
    }
}
