/*
 * Holds a book-year number, a current period and a company parameter object, and works out how
 * many periods the book year has from the string that SocParam.PerLib returns for that year.
 */
namespace SolnoMex
{
    class Periods
    {
        private int m_npBookYearNum;
        private Period m_The_period;
        private SocParam m_SocParam;

        public int BookYearNum
        {
            get { return m_npBookYearNum; }
            set { m_npBookYearNum = value; }
        }

        public Period The_period
        {
            get { return m_The_period; }
            set { m_The_period = value; }
        }

        internal SocParam SocParam
        {
            get { return m_SocParam; }
            set { m_SocParam = value; }
        }

        public int Count
        {
            get
            {
                if (this.SocParam != null)
                {                   
                    // The string length is divided by 8 with integer division, so 24 characters
                    // gives 3 and 20 gives 2.
                    return this.SocParam.PerLib(m_npBookYearNum.ToString()).Length / 8;
                }
                else
                {
                    return 0;
                }
            }

        }
    }
}
