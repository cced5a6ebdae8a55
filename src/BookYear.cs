using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SolnoMex
{
    /// <summary>
    /// Informations relatives à l'exercice
    /// </summary>
    [ComVisible(true), Guid("73960e05-28b0-4857-b64d-a87285967e1b")]
    public class Bookyear
    {
        /// <summary>
        /// The field is public, so it is shared with the Periods property and can also be replaced
        /// directly.
        /// </summary>
        public IList<Period> m_Periods;
        private SocParam m_curSocParam;

        /// <summary>
        /// Retourne la liste des périodes contenues dans l'exercice
        /// </summary>
        public IList<Period> Periods
        {
            get { return m_Periods; }
            set { m_Periods = value; }
        }

        /// <summary>
        /// Retourne le nombre de périodes contenues dans l'exercice
        /// </summary>
        public int getPeriodsCount
        {
            get
            {
                // A null list counts as zero periods instead of throwing.
                if (m_Periods != null)
                    return m_Periods.Count();
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns the item as identified by the index number from the collection
        /// </summary>
        /// <param name="nIndex">Random position</param>
        /// <returns></returns>
        public Period getPeriod(int nIndex)
        {
            // The index is zero-based here, unlike BookYears.Item, which is one-based.
            if (m_Periods != null && nIndex >= 0 && nIndex < m_Periods.Count())
                return m_Periods.ElementAt(nIndex);
            else
                return new Period() { SocParam = this.CurSocParam, BookYearNum = (nIndex + 1)};
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Bookyear() {
            // Names start empty rather than null. BookYears.Item relies on an empty ShortName to
            // spot a bookyear that was not found.
            ShortName = "";
            LongName = "";
            IsArchive = false;
            Num = 0;
        }

        #region Variables

        /// <summary>
        /// Get the short name of the bookyear
        /// </summary>
        public string ShortName
        {
            get;
            set;
        }
        /// <summary>
        /// Get the long name of the bookyear
        /// </summary>
        public string LongName
        {
            get;
            set;
        }
        /// <summary>
        /// Return true if the bookyear is an archive
        /// </summary>
        public bool IsArchive
        {
            get;
            set;
        }
        /// <summary>
        /// Get the number attribued to the bookyear
        /// </summary>
        public int Num
        {
            get;
            set;
        }

        internal SocParam CurSocParam
        {
            get { return m_curSocParam; }
            set { m_curSocParam = value; }
        }
        #endregion

        /// <summary>
        /// Returns the number attribued to the bookyear like «YYYY»
        /// </summary>
        /// <returns></returns>
        public string ValYear()
        {
            // Formatting of Num is left to Tools.ValYear.
            return Tools.Tools.ValYear(Num);
        }

        /// <summary>
        /// Retourne la valeur de l'indice suivant le Bookyear pour les données saisies en mouvements comptables
        /// </summary>
        /// <param name="BookYearNum"> le numéro de l'exercice que l'on recherche</param>
        /// <returns></returns>
        public int SigIndiceOfYear(int BookYearNum = 0)
        {
            // Returns -1 and logs an error when no SocParam is attached.
            if (CurSocParam == null)
            {
                ObdalinObject64.Log.Error = "No Soc Param initialized";
                return -1;
            }
            else
            {
                // A BookYearNum of 0 means the current bookyear.
                if (BookYearNum == 0)
                    BookYearNum = CurSocParam.CurrentBookYearNum;
                // With a single bookyear the index is always 1. Otherwise the last year gives 2,
                // the one before it gives 1, and all older years give 0. For example, with 3
                // years: year 3 gives 2, year 2 gives 1, year 1 gives 0.
                if (CurSocParam.BookyearCount == 1)
                    return 1;
                else
                    if ((CurSocParam.BookyearCount - BookYearNum) == 1)
                    return 1;
                else if ((CurSocParam.BookyearCount - BookYearNum) == 0)
                    return 2;
                else
                    return 0;
            }
        }
    }
}
