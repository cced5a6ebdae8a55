using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SolnoMex
{
    /// <summary>
    /// Liste les Bookyears
    /// </summary>
    [ComVisible(true), Guid("d907670a-21b0-461d-b545-1ab80b582e65")]
    public class BookYears : IBookYears
    {
        Bookyear[] m_Bookyears;
        private SocParam m_curSocParam;

        internal SocParam CurSocParam
        {
            get { return m_curSocParam; }
            set { m_curSocParam = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BookYears()
        {
            // A new instance always has a null field, so this test never finds anything to clear.
            if (m_Bookyears != null)
                m_Bookyears = null;

        }

        /// <summary>
        /// Add a new bookyear to the collection
        /// </summary>
        /// <param name="newBookyear"></param>
        public void Add(Bookyear newBookyear)
        {
            // The array grows by exactly one slot on each Add, so each Add copies the array
            // through ResizeArray.
            if (m_Bookyears == null)
                m_Bookyears = new Bookyear[1];
            else
                m_Bookyears = (Bookyear[])Tools.Tools.ResizeArray(m_Bookyears, (m_Bookyears.Length + 1));

            // The new bookyear always goes in the last slot. Duplicates and nulls are not checked.
            m_Bookyears[(m_Bookyears.Length - 1)] = newBookyear;
        }

        /// <summary>
        /// Returns the item as identified by the index number from the collection
        /// </summary>
        /// <param name="nIndex">Random position</param>
        /// <returns></returns>
        public Bookyear Item(int nIndex)
        {
            // Item takes a one-based position, which is turned into an array index here.
            nIndex--;

            if (m_Bookyears != null && nIndex >= 0 && nIndex < m_Bookyears.Length)
            {
                return m_Bookyears[nIndex];
            }
            else
            {
                Bookyear newBookyear;

                // If the position is out of range, the bookyear is looked up by its Num instead.
                // The position is treated as the bookyear number.
                newBookyear = this.GetBookYearWithBookYearNum(nIndex + 1);
                // An empty ShortName marks a fresh placeholder. It gets the number, an empty
                // period list and the SocParam, so callers never receive null.
                if (newBookyear.ShortName == "")
                {
                    newBookyear.Num = nIndex + 1;
                    newBookyear.Periods = new List<Period>();
                    newBookyear.CurSocParam = this.CurSocParam;
                }
                return newBookyear;
            }
        }

        /// <summary>
        /// Returns the item as identified by the BookYearNum
        /// </summary>
        /// <param name="nIndex">BookYearNum de l'exercice recherché</param>
        /// <returns></returns>
        public Bookyear GetBookYearWithBookYearNum(int nIndex)
        {

            if (m_Bookyears != null)
            {
                for (int nBookYear = 0; nBookYear < m_Bookyears.Count(); nBookYear++)
                {
                    // The first bookyear whose Num matches is returned.
                    if (m_Bookyears[nBookYear].Num == nIndex)
                        return m_Bookyears[nBookYear];
                }
            }
            // If none matches, a new default bookyear with Num 0 is returned instead of null.
            return new Bookyear();
        }
               /// <summary>
        /// Returns a count of the items contained in the collection
        /// </summary>
        public int Count
        {
            get
            {
                if (m_Bookyears != null)
                    { return m_Bookyears.Length;}
                else
                    { return 0; }
            }
        }

        /// <summary>
        /// Clears items from the collection
        /// </summary>
        public void Clear()
        {
            // Setting the array to null makes Count return 0, and the next Add starts a new array.
            m_Bookyears = null;
        }
    }

}
