/*
 * Builds an ordered list of FieldDef column descriptions for one kind of table and serves it,
 * one-based, to COM clients. The caller first sets CurrentDB and CurrentSocParam, and
 * ParamAnalytical when analytical transaction columns are wanted. It then picks pGenre and pType
 * and calls LoadFieldDefs, which clears the list and refills it from a fixed column table for that
 * type, plus any extra zones that the SocParam or analytical objects describe. Each column
 * LoadFieldDefs produces goes through the FieldDefsAdd overloads, which turn widths and decimals
 * into strings and drop any entry whose Name is already present. Callers then read the result
 * through Count and the one-based Item and get accessors.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static SolnoMex.ObdalinObject64;
using SolnoMex.Tools;

namespace SolnoMex
{

    [ComVisible(true)]
    [Guid("5190FEB3-B4A9-4619-A842-C1FF96778EC2")]
    public partial class Fields : IFields
    {
        /// <summary>
        /// Chooses which of the two switch blocks LoadFieldDefs runs. ConstVariables.GENRE_LIST
        /// picks the list layouts, and every other value picks the transaction layouts. A new
        /// instance starts at 0, so until pGenre is set the choice depends only on whether
        /// GENRE_LIST happens to equal 0.
        /// </summary>
        private int m_nGenre;
        /// <summary>
        /// Supplies every fixed column caption through GetFieldDescription. LoadFieldDefs stops
        /// before touching the list while this is null, so a missing database leaves the previous
        /// column list in place instead of emptying it.
        /// </summary>
        private DbClass m_CurrentDB = null;
        /// <summary>
        /// LoadFieldDefs reads several things from this object: the book-year index, the euro flag,
        /// the feature flags that gate some cases, and the definitions of the extra CLIFOU, GEN,
        /// ASSET and ART zones. Like the database, it must be set before loading, or LoadFieldDefs
        /// returns early.
        /// </summary>
        private SocParam m_currentSocParam = null;
        /// <summary>
        /// Optional. Only the analytical transaction case reads it. When it is null, that case
        /// still adds its fixed columns and simply leaves out the per-section ZONANA columns.
        /// </summary>
        private SocParamAnalytical m_paramAnalytical = null;

        /// <summary>
        /// Picks the case inside whichever switch pGenre selects. A value that matches no case
        /// still lets LoadFieldDefs clear the list, so the result is an empty collection rather
        /// than the previous one.
        /// </summary>
        private int m_nType;
        /// <summary>
        /// The order of the FieldDefsAdd calls is both the column order and the order of the
        /// one-based index that get uses. FieldDefsAdd keeps Name unique inside this list.
        /// </summary>
        private List<FieldDef> m_pFieldDefs;

        /// <summary>
        /// Internal, so only code in the same assembly can supply the database. A COM client cannot
        /// set it, and must rely on that code to assign it before calling LoadFieldDefs.
        /// </summary>
        internal DbClass CurrentDB
        {
            get { return m_CurrentDB; }
            set { m_CurrentDB = value; }
        }

        /// <summary>
        /// Reads and writes the same field that LoadFieldDefs uses as m_currentSocParam. The
        /// supplier loop reads it through this property and the other loops read the field, so both
        /// forms see the same object.
        /// </summary>
        internal SocParam CurrentSocParam
        {
            get { return m_currentSocParam; }
            set{ m_currentSocParam = value; }
        }
        /// <summary>
        /// Public, unlike the database and SocParam properties, so it can be set from COM. Changing
        /// it after a load has no effect until LoadFieldDefs runs again.
        /// </summary>
        public SocParamAnalytical ParamAnalytical
        {
            get { return m_paramAnalytical; }
            set { m_paramAnalytical = value; }
        }
             
        /// <summary>
        /// Plain storage with no side effect. Setting it does not rebuild the list, so a caller
        /// that switches between list and transaction layouts must call LoadFieldDefs again.
        /// </summary>
        public int pGenre
        {
            get { return m_nGenre; }
            set { m_nGenre = value; }
        }
        
        /// <summary>
        /// Plain storage. In most cases LoadFieldDefs also passes this value as the Genre argument
        /// of FieldDefsAdd. Setting it alone leaves the loaded columns unchanged.
        /// </summary>
        public int pType
        {
            get { return m_nType; }
            set { m_nType = value; }
        }

        /// <summary>
        /// Returns the live list and not a copy, because List is a reference type. Anything a
        /// caller adds or removes through it shows up in Count and get at once. Assigning a new
        /// list makes later loads clear and fill that list instead.
        /// </summary>
        internal List<FieldDef> pFieldDefs
        {
            get {return m_pFieldDefs;}
            set {m_pFieldDefs = value;}
        }



        /// <summary>
        /// Constructor
        /// </summary>
        public Fields()
        {
             // Starting with an empty list means Count is 0 and get returns an empty FieldDef
             // before any load. It also means the Clear and Exists calls in LoadFieldDefs have a
             // list to work on.
             m_pFieldDefs = new List<FieldDef>();
        }


        

        /// <summary>
        /// Fields.Count
        /// </summary>
        public int Count
        {
            get
            {
                // Reports the list as it was last changed. After LoadFieldDefs returns early for a
                // missing database or SocParam, this still counts the previous columns, because
                // those early returns happen before the list is cleared.
                return m_pFieldDefs.Count;
            }
        }
        
        /// <summary>
        ///  Fields.get - Method of Collection object used to get a FieldDef object specifying an index
        /// </summary>
        public FieldDef Item(int nIndex)
        {
            // Same one-based lookup as get, under a second name. Any change to index handling
            // belongs in get alone so the two cannot drift apart.
            return get(nIndex);
        }

        /// <summary>
        /// Takes a one-based position, in the style of COM collections, and returns the FieldDef at
        /// that position. It never throws for a bad index.
        /// </summary>
        public FieldDef get(int nIndex)
        {
            // Converts the one-based index to a list index. With three columns loaded, get(1)
            // reads index 0 and get(3) reads index 2, while get(0) becomes -1 and get(4) becomes
            // 3, and both of those fail the range test below.
            nIndex--;
            if (nIndex >= 0 && nIndex < Count)
            {
                return m_pFieldDefs[nIndex];
            }
            // An out-of-range index yields a freshly built FieldDef that is not in the list, never
            // null. A caller that needs to tell a real column from a miss should compare the index
            // with Count first. Changes made to the returned blank object are lost.
            return new FieldDef();
        }
        

        /// <summary>
        /// LoadFieldDefs - Load FieldDef values with Database Standard values
        /// </summary>
        public void LoadFieldDefs()
        {
            
            // Both prerequisite checks run before the list is cleared. If either object is
            // missing, the error text goes to Log.Error and the caller keeps whatever columns were
            // loaded before.
            if (m_CurrentDB == null)
            {
                Log.Error = "No database object";
                return;
            }
            // The SocParam object is needed even by cases that never read a zone, because the
            // book-year index and euro flag below come from it.
            if (m_currentSocParam == null)
            {
                Log.Error = "No socparam object";
                return;
            }
            // Holds the display mask for amounts that follow the company's currency. The mask is
            // chosen once, so every year-bound total in the list cases, and a few transaction
            // amounts, format the same way.
            string sFormatDec;
            // The index for year argument 0 decides which year-bound columns are visible. The code
            // only compares it with 1 and 2, so any other value hides both the year-1 and the
            // year-2 totals.
            int bookYearIndex = m_currentSocParam.SigIndiceOfYear(0);
            // If the book year is kept in euro, amounts use a mask with two decimals; otherwise
            // they use a mask with none. Read as a .NET custom numeric format with invariant
            // culture, 1234.56 would show as "1,234.56" in the first case and "1,235" in the
            // second.
            if (m_currentSocParam.IsBookYearInEuro(0))
            {
                sFormatDec = "#,##0.00";
            }
            else
            {
                sFormatDec = "#,###";
            }

            // Clear runs only when a list exists. Every later add goes into this same list, so the
            // previous load's columns disappear only once both prerequisites have passed.
            if (m_pFieldDefs != null)
            {
                m_pFieldDefs.Clear();
            }
            
            // A scratch variable shared by every zone loop below. Each iteration overwrites it
            // before testing it, so nothing carries over from one zone to the next.
            string zoneName = "";
            // Fixed two-decimal mask for amounts whose display does not follow the euro flag, such
            // as analytical totals, asset and invoice amounts, and transaction amounts in euro.
            string sFormatFixed = "#,##0.00";

            // Only the exact GENRE_LIST value selects the list layouts. Every other genre value
            // falls through to the transaction switch in the else branch.
            if (this.pGenre == ConstVariables.GENRE_LIST)
            {
                // Each case below adds its columns and returns. A pType with no case here leaves
                // the list cleared and empty.
                switch (this.pType)
                {
                    // Clients and suppliers share one case and get an identical block of CSF
                    // columns. They differ only in the extra zones added after that block, and in
                    // the Genre value those zones carry.
                    case ConstVariables.CLI:
                    case ConstVariables.FOU:
                        // Argument order for every call below: transaction flag, genre, caption,
                        // visibility, column name, display format, type name, width, decimals and
                        // expression. The caption comes from the database by table and column
                        // name; the remaining arguments are fixed here.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "NUMBER"), true, "NUMBER", "@", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TYPE"), false, "TYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "NAME1"), true, "NAME1", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "NAME2"), true, "NAME2", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "CIVNAME1"), false, "CIVNAME1", "", "Character", 6, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "CIVNAME2"), false, "CIVNAME2", "", "Character", 6, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "ADRESS1"), true, "ADRESS1", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "ADRESS2"), true, "ADRESS2", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "VATCAT"), true, "VATCAT", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "COUNTRY"), true, "COUNTRY", "", "Character", 2, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "VATNUMBER"), true, "VATNUMBER", "", "Character", 17, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "PAYCODE"), false, "PAYCODE", "", "Character", 4, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TELNUMBER"), false, "TELNUMBER", "", "Character", 17, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "FAXNUMBER"), false, "FAXNUMBER", "", "Character", 17, "", "");
                        // The mask has 12 digit places and two dashes, 3 + 1 + 7 + 1 + 2, which
                        // matches the width of 14 given for this column.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "BNKACCNT"), false, "BNKACCNT", "###-#######-##", "Character", 14, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "ZIPCODE"), true, "ZIPCODE", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "CITY"), true, "CITY", "", "Character", 30, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "DEFLTPOST"), false, "DEFLTPOST", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "LANG"), true, "LANG", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "CATEGORY"), true, "CATEGORY", "", "Character", 5, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "CENTRAL"), false, "CENTRAL", "", "Character", 8, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "VATCODE"), false, "VATCODE", "###.###.###", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "CURRENCY"), false, "CURRENCY", "", "Character", 3, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "LASTREMLEV"), false, "LASTREMLEV", "", "Character", 1, "", "");
                        // Date columns here and in the other cases keep width 8 while their
                        // display mask DD/MM/YYYY is ten characters long. The width and the mask
                        // are separate properties of the FieldDef.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "LASTREMDAT"), false, "LASTREMDAT", "DD/MM/YYYY", "Date", 8, "", "");
                        // Year-bound totals follow bookYearIndex. With index 1, TOTDEB1 and
                        // TOTCRE1 are visible and the year-2 pair is hidden; with index 2 it is
                        // the reverse. The TMP variants stay hidden either way.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTDEB1"), bookYearIndex == 1, "TOTDEB1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTCRE1"), bookYearIndex == 1, "TOTCRE1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTDEBTMP1"), false, "TOTDEBTMP1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTCRETMP1"), false, "TOTCRETMP1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTDEB2"), bookYearIndex == 2, "TOTDEB2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTCRE2"), bookYearIndex == 2, "TOTCRE2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTDEBTMP2"), false, "TOTDEBTMP2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "TOTCRETMP2"), false, "TOTCRETMP2", sFormatDec, "Numeric", 17, 3, "");
                        // SOLDE and REPORT carry an empty type name, width 0 (stored as "0"),
                        // empty decimals and a non-empty Expression. That sets them apart from the
                        // stored columns around them.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "SOLDE"), true, "SOLDE", sFormatDec, "", 0, "", "Solde");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "REPORT"), true, "REPORT", sFormatDec, "", 0, "", "Report");
                        // Logical columns are declared with width 1 and no decimals throughout
                        // this method.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "ISLOCKED"), false, "ISLOCKED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "MEMOTYPE"), false, "MEMOTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CSF", "ISDOC"), false, "ISDOC", "", "Logical", 1, "", "");
                        // Client zones are added and the method returns, so only suppliers go on
                        // to the second zone loop below.
                        if (this.pType == ConstVariables.CLI)
                        {
                            // Zones are numbered from 1 through SigCSParamZoneCount inclusive. A
                            // count of 0 adds no zones and leaves only the fixed CSF columns.
                            for (int j = 1; j <= this.m_currentSocParam.SigCSParamZoneCount; j++)
                            {
                                zoneName = this.m_currentSocParam.GetSigParamItemValue("CLIFOU", "NAME", j);
                                // A zone is kept only if its trimmed name is non-empty and the
                                // first character of SIGTYP is "1". A SIGTYP of "10" or "11" puts
                                // the zone in the client list, while "01" leaves it out.
                                if ((zoneName.Trim() != "") && (m_currentSocParam.GetSigParamItemValue("CLIFOU", "SIGTYP", j).Substring(0, 1) == "1"))
                                {
                                    // Only the exact text "N" yields a numeric column. Any other
                                    // USERTYP value, including lower-case "n" or an empty string,
                                    // yields a character column.
                                    string sFormatType = ((m_currentSocParam.GetSigParamItemValue("CLIFOU", "USERTYP", j) == "N") ? "Numeric" : "Character");
                                    // Caption and width come from the zone's own TIT1 and Len
                                    // entries. Because Len is text, this call uses the overload
                                    // that takes a string width. The untrimmed zone name becomes
                                    // the column name, so any padding is kept in Name.
                                    this.FieldDefsAdd(false, 1, m_currentSocParam.GetSigParamItemValue("CLIFOU", "TIT1", j), false, zoneName, "", sFormatType, m_currentSocParam.GetSigParamItemValue("CLIFOU", "Len", j), "", "");
                                }
                            }
                            // Without this return, client zones would also be checked against the
                            // supplier flag in the next loop.
                            return;
                        }
                        // Supplier zones use the same zone count and table as client zones; only
                        // the SIGTYP position tested below differs.
                        for (int j = 1; j <= CurrentSocParam.SigCSParamZoneCount; j++)
                        {
                            zoneName = CurrentSocParam.GetSigParamItemValue("CLIFOU", "NAME", j);
                            // Suppliers test the second character of SIGTYP. A SIGTYP of "01" or
                            // "11" puts the zone in the supplier list, while "10" leaves it out.
                            if ((zoneName.Trim() != "") && (CurrentSocParam.GetSigParamItemValue("CLIFOU", "SIGTYP", j).Substring(1, 1) == "1"))
                            {
                                string sFormatType = ((m_currentSocParam.GetSigParamItemValue("CLIFOU", "USERTYP", j) == "N") ? "Numeric" : "Character");
                                // Supplier zones pass the literal Genre 2, where client zones pass
                                // 1 and the fixed columns pass pType.
                                FieldDefsAdd(false, 2, CurrentSocParam.GetSigParamItemValue("CLIFOU", "TIT1", j), false, zoneName, "", sFormatType, m_currentSocParam.GetSigParamItemValue("CLIFOU", "Len", j), "", "");
                            }
                        }
                        return;
                    // Ledger-account list columns come from the ACF table. Every call in this case
                    // passes the literal Genre 0 instead of pType.
                    case ConstVariables.GEN:
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TYPE"), false, "TYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "NUMBER"), true, "NUMBER", "@", "Character", 8, "", "");
                        // Only the description column for the active book year is shown. With bookYearIndex
                        // 1, NAME11 is visible and NAME12 hidden, and with 2 the reverse.
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "NAME11"), bookYearIndex == 1, "NAME11", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "NAME21"), false, "NAME21", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "NAME12"), bookYearIndex == 2, "NAME12", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "NAME22"), false, "NAME22", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "ISINBY1"), false, "ISINBY1", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "ISINBY2"), false, "ISINBY2", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "CATEGORY"), true, "CATEGORY", "", "Character", 5, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "DEBCREDFLT"), true, "DEBCREDFLT", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "ISTOMATCH"), true, "ISTOMATCH", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "CENTRALID"), false, "CENTRALID", "", "Character", 7, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "ISLOCKED"), false, "ISLOCKED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "ISPRINTSUM"), false, "ISPRINTSUM", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "VATCODE"), false, "VATCODE", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "CURRENCY"), false, "CURRENCY", "", "Character", 3, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "CNCYONLY"), false, "CNCYONLY", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTDEB1"), bookYearIndex == 1, "TOTDEB1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTCRE1"), bookYearIndex == 1, "TOTCRE1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTDEBTMP1"), false, "TOTDEBTMP1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTCRETMP1"), false, "TOTCRETMP1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTDEB2"), bookYearIndex == 2, "TOTDEB2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTCRE2"), bookYearIndex == 2, "TOTCRE2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTDEBTMP2"), false, "TOTDEBTMP2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTCRETMP2"), false, "TOTCRETMP2", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTCUR1"), false, "TOTCUR1", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "TOTCUR2"), false, "TOTCUR2", sFormatDec, "Numeric", 17, 3, "");
                        // This SOLDE entry carries type "N", width 17 and decimals 3 together with
                        // its Expression. The SOLDE entry in the client and supplier case has an
                        // empty type and width 0.
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "SOLDE"), true, "SOLDE", sFormatDec, "N", 17, 3, "Solde");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "REPORT"), true, "REPORT", sFormatDec, "", 0, "", "Report");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "MEMOTYPE"), false, "MEMOTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, 0, this.m_CurrentDB.GetFieldDescription("ACF", "ISDOC"), false, "ISDOC", "", "Logical", 1, "", "");
                        // Ledger-account zones are numbered from 1 through SigGlParamZoneCount.
                        for (int k = 1; k <= this.m_currentSocParam.SigGlParamZoneCount; k++)
                        {
                            // Unlike the CLIFOU zones, ledger zones have no SIGTYP filter; every
                            // zone with a non-blank name is added.
                            zoneName = m_currentSocParam.GetSigParamItemValue("GEN", "NAME", k);
                            if (zoneName.Trim() != "")
                            {
                                string sFormatType = ((m_currentSocParam.GetSigParamItemValue("GEN", "USERTYP", k) == "N") ? "Numeric" : "Character");
                                // Width is the text of the zone's Len entry, so this call goes
                                // through the string-width overload. A zone named like a fixed ACF
                                // column is dropped by the duplicate check.
                                FieldDefsAdd(false, 0, m_currentSocParam.GetSigParamItemValue("GEN", "TIT1", k), false, zoneName, "", sFormatType, m_currentSocParam.GetSigParamItemValue("GEN", "Len", k), "", "");
                            }
                        }
                        return;

                    // Postal codes expose three visible columns, with Genre set to the ZIP
                    // constant.
                    case ConstVariables.ZIP:
                        this.FieldDefsAdd(false, ConstVariables.ZIP, this.m_CurrentDB.GetFieldDescription("ZIPCODE", "ZIPCODEID"), true, "ZIPCODEID", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, ConstVariables.ZIP, this.m_CurrentDB.GetFieldDescription("ZIPCODE", "CITY"), true, "CITY", "", "Character", 30, "", "");
                        this.FieldDefsAdd(false, ConstVariables.ZIP, this.m_CurrentDB.GetFieldDescription("ZIPCODE", "LANGUAGE"), true, "LANGUAGE", "", "Character", 1, "", "");
                        return;

                    // Only COUNTRYID and NAME are visible; the ISO code, category, intra code and
                    // currency are loaded but hidden.
                    case ConstVariables.COUNTRY:
                        this.FieldDefsAdd(false, ConstVariables.COUNTRY, this.m_CurrentDB.GetFieldDescription("COUNTRY", "COUNTRYID"), true, "COUNTRYID", "", "Character", 3, "", "");
                        this.FieldDefsAdd(false, ConstVariables.COUNTRY, this.m_CurrentDB.GetFieldDescription("COUNTRY", "COUNTRYISO"), false, "COUNTRYISO", "", "Character", 3, "", "");
                        this.FieldDefsAdd(false, ConstVariables.COUNTRY, this.m_CurrentDB.GetFieldDescription("COUNTRY", "NAME"), true, "NAME", "", "Character", 35, "", "");
                        this.FieldDefsAdd(false, ConstVariables.COUNTRY, this.m_CurrentDB.GetFieldDescription("COUNTRY", "CATEGORY"), false, "CATEGORY", "", "Character", 9, "", "");
                        this.FieldDefsAdd(false, ConstVariables.COUNTRY, this.m_CurrentDB.GetFieldDescription("COUNTRY", "INTRACODE"), false, "INTRACODE", "", "Character", 9, "", "");
                        this.FieldDefsAdd(false, ConstVariables.COUNTRY, this.m_CurrentDB.GetFieldDescription("COUNTRY", "CURRENCYID"), false, "CURRENCYID", "", "Character", 3, "", "");
                        return;

                    // These three table kinds share the generic TABLE columns. TTYPE is hidden and
                    // TID and TDESC are visible, so only pType tells the resulting lists apart.
                    case ConstVariables.CIVILITY:
                    case ConstVariables.Language:
                    case ConstVariables.PAYCODE:
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("TABLE", "TTYPE"), false, "TTYPE", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("TABLE", "TID"), true, "TID", "", "Character", 5, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("TABLE", "TDESC"), true, "TDESC", "", "Character", 35, "", "");
                        return;

                    // Codes 109 to 113 reuse the same three TABLE fields as 103 to
                    // 105.
                    case ConstVariables.CATACCOUNT:
                    case ConstVariables.CATCUST:
                    case ConstVariables.CATSUPP:
                    case ConstVariables.CATANA:
                    case ConstVariables.CATASSET:
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("TABLE", "TTYPE"), false, "TTYPE", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("TABLE", "TID"), true, "TID", "", "Character", 5, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("TABLE", "TDESC"), true, "TDESC", "", "Character", 35, "", "");
                        return;

                    // Currencies mix types: character identifiers, a numeric decimal count, a
                    // masked date, a numeric rate and a logical flag.
                    case ConstVariables.CURCY:
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CURRENCY", "CURRENCYID"), true, "CURRENCYID", "", "Character", 3, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CURRENCY", "NAME"), true, "NAME", "", "Character", 40, "", "");
                        // Passing decimals as "" selects the overload with an int width and a
                        // string decimals, so Decimals stays empty here rather than "0".
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CURRENCY", "DECNUM"), false, "DECNUM", "", "Numeric", 2, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CURRENCY", "RATE_DATE"), true, "RATE_DATE", "DD/MM/YYYY", "Date", 8, "", "");
                        // The rate uses width 18 with 9 decimals, but it is displayed
                        // through sFormatFixed, which shows only two decimals.
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CURRENCY", "RATE"), true, "RATE", sFormatFixed, "Numeric", 18, 9, "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("CURRENCY", "CURRINS"), true, "CURRINS", "", "Logical", 1, "", "");
                        return;

                    // Journal columns come from the DBK table. DBKOPT is the widest at 100
                    // characters and is visible.
                    case ConstVariables.DRBOOK:
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKID"), true, "DBKID", "", "Character", 6, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKDESC"), true, "DBKDESC", "", "Character", 40, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKTYPE"), true, "DBKTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKTYPE2"), true, "DBKTYPE2", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKEXT"), false, "DBKEXT", "", "Character", 1, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKOPT"), true, "DBKOPT", "", "Character", 100, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKBEGEXP"), false, "DBKBEGEXP", "", "Character", 2, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKENDEXP"), false, "DBKENDEXP", "", "Character", 10, "", "");
                        this.FieldDefsAdd(false, this.pType, this.m_CurrentDB.GetFieldDescription("DBK", "DBKLOCKED"), false, "DBKLOCKED", "", "Logical", 1, "", "");
                        return;

                    // Analytical account columns are marked as transaction columns and are all
                    // visible. Their totals use the fixed two-decimal mask whatever the euro flag
                    // says.
                    case ConstVariables.ANACPT:
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TYPE"), true, "TYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "NUMBER"), true, "NUMBER", "@", "Character", 10, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "NAME1"), true, "NAME1", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "NAME2"), true, "NAME2", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "CATEGORY"), true, "CATEGORY", "", "Character", 5, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "ISLOCKED"), true, "ISLOCKED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "MEMOTYPE"), true, "MEMOTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "EXPRESSION"), true, "EXPRESSION", "", "Character", 100, "", "");
                        // The REP, 1 and 2 total pairs are all visible here, unlike the CSF and
                        // ACF totals, whose visibility follows bookYearIndex.
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TOTDEBREP"), true, "TOTDEBREP", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TOTCREREP"), true, "TOTCREREP", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TOTDEB1"), true, "TOTDEB1", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TOTCRE1"), true, "TOTCRE1", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TOTDEB2"), true, "TOTDEB2", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANF", "TOTCRE2"), true, "TOTCRE2", sFormatFixed, "Numeric", 17, 3, "");
                        return;

                    // This case adds columns only when the module test below passes. Otherwise the
                    // list stays cleared and empty, and Count returns 0.
                    case ConstVariables.LOGINBOOK:
                        if (this.m_currentSocParam.IsNewModuleRegistered(0x80L))
                        {
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "USERNAME"), true, "USERNAME", "", "Character", 15, "", "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "CODESOC"), true, "CODESOC", "", "Character", 15, "", "");
                            // Decimals given as int 0 select the int-and-int overload, which
                            // stores "0". Columns given "" store an empty string instead.
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "CONNECT"), true, "CONNECT", "", "Numeric", 1, 0, "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "ACTION"), true, "ACTION", "", "Character", 15, "", "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "PROGRAM"), true, "PROGRAM", "", "Character", 15, "", "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "ALIAS"), true, "ALIAS", "", "Character", 15, "", "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "RECNO"), true, "RECNO", "", "Numeric", 8, 0, "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "PARAM"), true, "PARAM", "", "Character", 50, "", "");
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "DATESTAMP"), true, "DATESTAMP", "DD/MM/YYYY", "Date", 8, "", "");
                            // TIMESTAMP is declared as an 8-character text column, while DATESTAMP
                            // next to it is a masked Date.
                            FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LOGBOOK", "TIMESTAMP"), true, "TIMESTAMP", "", "Character", 8, "", "");
                        }
                        return;

                    // Analytical dictionary columns are all visible, and both amounts use the
                    // fixed two-decimal mask.
                    case ConstVariables.DICOANA:
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "DICTYPE"), true, "DICTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "DICREF"), true, "DICREF", "", "Character", 12, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "DICORDER"), true, "DICORDER", "", "Character", 3, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "ACCOUNTGL"), true, "ACCOUNTGL", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "AMOUNTEUR"), true, "AMOUNTEUR", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "ISPOSITIVE"), true, "ISPOSITIVE", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "AMOUNTGL"), true, "AMOUNTGL", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("DICANA", "COMMENT"), true, "COMMENT", "", "Character", 40, "", "");
                        return;

                    case ConstVariables.ASSETTRANS:
                        // Asset transaction columns appear only when IsAsset is true. Otherwise
                        // this case returns with an empty list.
                        if (this.m_currentSocParam.IsAsset)
                        {
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "TYPE"), true, "TYPE", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "REF"), true, "REF", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "DBKTYPE"), true, "DBKTYPE", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "DBKCODE"), true, "DBKCODE", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "DOCNUMBER"), true, "DOCNUMBER", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "BOOKYEAR"), true, "BOOKYEAR", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "PERIOD"), true, "PERIOD", "", "Character", 2, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "ACCOUNTGL"), true, "ACCOUNTGL", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "DATE"), true, "DATE", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "DATEBEG"), true, "DATEBEG", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "COMMENT"), true, "COMMENT", "", "Character", 40, "", "");
                            // The plain AMOUNT is hidden, while AMOUNTBIS and AMOUNTBEG next to it
                            // are shown.
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "AMOUNT"), false, "AMOUNT", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "AMOUNTBIS"), true, "AMOUNTBIS", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "AMOUNTBEG"), true, "AMOUNTBEG", sFormatFixed, "Numeric", 17, 3, "");
                            // The mask literal here is the same text as sFormatFixed. The rate is
                            // 5 wide with 2 decimals.
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "RATE"), true, "RATE", "#,##0.00", "Numeric", 5, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "FREQUENCY"), true, "FREQUENCY", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("AST", "NUMPER"), true, "NUMPER", "", "Character", 2, "", "");
                        }
                        return;

                    // Asset account columns, with their extra zones, are likewise added only when
                    // IsAsset is true.
                    case ConstVariables.ASSETCPT:
                        if (this.m_currentSocParam.IsAsset)
                        {
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "TYPE"), true, "TYPE", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "NUMBER"), true, "NUMBER", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "NAME1"), true, "NAME1", "", "Character", 40, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "NAME2"), true, "NAME2", "", "Character", 40, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "CATEGORY"), true, "CATEGORY", "", "Character", 5, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "INVSUP"), true, "INVSUP", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "INVDBK"), true, "INVDBK", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "INVDOC"), true, "INVDOC", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "DATEACQ"), true, "DATEACQ", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "AMOUNTACQ"), true, "AMOUNTACQ", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "PERBEGIN"), true, "PERBEGIN", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "METHOD"), true, "METHOD", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "FREQUENCY"), true, "FREQUENCY", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "FULLYEAR"), true, "FULLYEAR", "", "Logical", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "TPRORATA"), true, "TPRORATA", "", "Numeric", 3, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "AMOUNTEND"), true, "AMOUNTEND", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "RATE"), true, "RATE", sFormatFixed, "Numeric", 5, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "ACCIMO"), true, "ACCIMO", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "ACCAMO"), true, "ACCAMO", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "ACCASSET"), true, "ACCASSET", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "ACCDOT"), true, "ACCDOT", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "ISLOCKED"), true, "ISLOCKED", "", "Logical", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "ISAMO"), true, "ISAMO", "", "Logical", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ASF", "MEMO"), true, "MEMO", "", "Character", 1, "", "");
                            // Asset zones run from 1 through SigAssetParamZoneCount and, like
                            // ledger zones, need only a non-blank name.
                            for (int k = 1; k <= this.m_currentSocParam.SigAssetParamZoneCount; k++)
                            {
                                zoneName = this.m_currentSocParam.GetSigParamItemValue("ASSET", "NAME", k);
                                if (zoneName.Trim() != "")
                                {
                                    string sFormatType = ((this.m_currentSocParam.GetSigParamItemValue("ASSET", "USERTYP", k) == "N") ? "Numeric" : "Character");
                                    // Zone columns are passed as non-transaction and hidden, while
                                    // every fixed ASF column above is passed as transaction and
                                    // visible.
                                    this.FieldDefsAdd(false, this.pType, this.m_currentSocParam.GetSigParamItemValue("ASSET", "TIT1", k), false, zoneName, "", sFormatType, this.m_currentSocParam.GetSigParamItemValue("ASSET", "LEN", k), "", "");
                                }
                            }
                        }
                        return;

                    // Article columns and their zones are added only when IsInvoice is true.
                    case ConstVariables.ART:
                        if (this.m_currentSocParam.IsInvoice)
                        {
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "ATYPE"), true, "ATYPE", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AKEY"), true, "AKEY", "", "Character", 15, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "ANAME1"), true, "ANAME1", "", "Character", 35, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AMEMO1"), true, "AMEMO1", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "ANAME2"), true, "ANAME2", "", "Character", 35, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AMEMO2"), true, "AMEMO2", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AOBSOLETE"), true, "AOBSOLETE", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "ACATEGORY"), true, "ACATEGORY", "", "Character", 5, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "ACATEGCSF"), true, "ACATEGCSF", "", "Character", 5, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "APRICE"), true, "APRICE", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AACCOUNT"), true, "AACCOUNT", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AVATCODE"), true, "AVATCODE", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AMEMOGEN"), true, "AMEMOGEN", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AMEMOTYPE"), true, "AMEMOTYPE", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ART", "AISLOCKED"), true, "AISLOCKED", "", "Logical", 1, "", "");
                            // Article zones come from the ART zone table, numbered 1 through
                            // SigArParamZoneCount, and are skipped when their name is blank.
                            for (int k = 1; k <= this.m_currentSocParam.SigArParamZoneCount; k++)
                            {
                                zoneName = this.m_currentSocParam.GetSigParamItemValue("ART", "NAME", k);
                                if (zoneName.Trim() != "")
                                {
                                    string sFormatType = ((this.m_currentSocParam.GetSigParamItemValue("ART", "USERTYP", k) == "N") ? "Numeric" : "Character");
                                    this.FieldDefsAdd(false, this.pType, this.m_currentSocParam.GetSigParamItemValue("ART", "TIT1", k), false, zoneName, "", sFormatType, this.m_currentSocParam.GetSigParamItemValue("ART", "Len", k), "", "");
                                }
                            }
                        }
                        return;

                    // Invoice header columns are also gated on IsInvoice; when it is false this
                    // case yields an empty list.
                    case ConstVariables.FACIHDC:
                        if (this.m_currentSocParam.IsInvoice)
                        {
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTYPEDOC"), true, "HTYPEDOC", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HDBK"), true, "HDBK", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HDOCNUM"), true, "HDOCNUM", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTYPPRINT"), true, "HTYPPRINT", "", "Character", 25, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HLANGPRINT"), true, "HLANGPRINT", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HDATEDOC"), true, "HDATEDOC", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HDUEDATE"), true, "HDUEDATE", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HBOOKYEAR"), true, "HBOOKYEAR", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCUST"), true, "HCUST", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCUSTMEMO"), true, "HCUSTMEMO", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCOMMENT"), true, "HCOMMENT", "", "Character", 40, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HMEMO1"), true, "HMEMO1", "", "Logical", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HMEMO2"), true, "HMEMO2", "", "Logical", 1, "", "");
                            // Each header total comes in three variants, plain, EUR and CUR, each
                            // 17 wide with 2 decimals and the fixed mask.
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTOT"), true, "HTOT", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTOTEUR"), true, "HTOTEUR", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTOTCUR"), true, "HTOTCUR", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTOTAP"), true, "HTOTAP", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTOTAPEUR"), true, "HTOTAPEUR", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HTOTAPCUR"), true, "HTOTAPCUR", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCURRENCY"), true, "HCURRENCY", "", "Character", 3, "", "");
                            // Exchange rates are numeric with width 8 and 5 decimals and no
                            // display mask.
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCURRATE"), true, "HCURRATE", "", "Numeric", 8, 5, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCURRNBDEC"), true, "HCURRNBDEC", "", "Numeric", 2, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HDELPAIE"), true, "HDELPAIE", "", "Character", 4, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HDISCOUNT"), true, "HDISCOUNT", "", "Numeric", 5, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HESCFAC"), true, "HESCFAC", "", "Numeric", 5, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HPOSTCHG"), true, "HPOSTCHG", "", "Numeric", 7, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HVATPOSTCH"), true, "HVATPOSTCH", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HCOPIE"), true, "HCOPIE", "", "Numeric", 1, 0, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HSTATUS"), true, "HSTATUS", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("HDC", "HSTATUS1"), true, "HSTATUS1", "", "Character", 10, "", "");
                        }
                        return;

                    // Invoice line columns follow the same IsInvoice gate as the header columns.
                    case ConstVariables.FACILDC:
                        if (this.m_currentSocParam.IsInvoice)
                        {
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LTYPEDOC"), true, "LTYPEDOC", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LART"), true, "LART", "", "Character", 15, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LCUST"), true, "LCUST", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LMEMO"), true, "LMEMO", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LTYPPRINT"), true, "LTYPPRINT", "", "Character", 25, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LLANGPRINT"), true, "LLANGPRINT", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LDBK"), true, "LDBK", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LDOCNUM"), true, "LDOCNUM", "", "Character", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LDATEDOC"), true, "LDATEDOC", "DD/MM/YYYY", "Date", 8, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LBOOKYEAR"), true, "LBOOKYEAR", "", "Character", 1, "", "");
                            // Quantities and unit prices are stored with 3 decimals but shown
                            // through the fixed two-decimal mask; the net prices just after them
                            // use 2 decimals.
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LQTY"), true, "LQTY", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LPRU"), true, "LPRU", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LPRUEUR"), true, "LPRUEUR", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LPRUCUR"), true, "LPRUCUR", sFormatFixed, "Numeric", 17, 3, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LPRNET"), true, "LPRNET", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LPRNETEUR"), true, "LPRNETEUR", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LPRNETCUR"), true, "LPRNETCUR", sFormatFixed, "Numeric", 17, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LACCOUNT"), true, "LACCOUNT", "", "Character", 10, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LDISCOUNT"), true, "LDISCOUNT", "", "Numeric", 5, 2, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LCURRATE"), true, "LCURRATE", "", "Numeric", 8, 5, "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LVATCODE"), true, "LVATCODE", "", "Character", 6, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LSTATUS"), true, "LSTATUS", "", "Character", 1, "", "");
                            this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("LDC", "LCURRENCY"), true, "LCURRENCY", "", "Character", 3, "", "");
                        }
                        return;

                    // VAT code columns are not gated on any feature flag, and every one is
                    // visible.
                    case ConstVariables.VatCode:
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "CODE"), true, "CODE", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "USRCODE1"), true, "USRCODE1", "", "Character", 5, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "USRCODE2"), true, "USRCODE2", "", "Character", 5, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "RATE"), true, "RATE", "", "Numeric", 6, 2, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TREELEVEL"), true, "TREELEVEL", "", "Character", 10, "", "");
                        // These two Date columns carry no display mask, unlike the masked dates in
                        // the other cases.
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "DATE_BEG"), true, "DATE_BEG", "", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "DATE_END"), true, "DATE_END", "", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TREELIB1"), true, "TREELIB1", "", "Character", 60, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TREELIB2"), true, "TREELIB2", "", "Character", 60, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "DESC1"), true, "DESC1", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "DESC2"), true, "DESC2", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TAX"), true, "TAX", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TOVER"), true, "TOVER", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "ICOM"), true, "ICOM", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "ISTAT"), true, "ISTAT", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "BASE_INV"), true, "BASE_INV", "", "Character", 12, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TAX_INV"), true, "TAX_INV", "", "Character", 12, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "BASE_CN"), true, "BASE_CN", "", "Character", 12, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TAX_CN"), true, "TAX_CN", "", "Character", 12, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "ACCINV"), true, "ACCINV", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "ACCINV2"), true, "ACCINV2", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "ACCCN1"), true, "ACCCN1", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "ACCCN2"), true, "ACCCN2", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "DEFCLASS"), true, "DEFCLASS", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "DED"), true, "DED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "BASEFORM"), true, "BASEFORM", "", "Character", 50, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "TAXFORM"), true, "TAXFORM", "", "Character", 50, "", "");
                        // The two RESUME columns are the widest in the method, at 250 characters
                        // each.
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "RESUME1"), true, "RESUME1", "", "Character", 250, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("CODEVAT", "RESUME2"), true, "RESUME2", "", "Character", 250, "", "");
                        return;
                }
            }
            else
            {
                // Transaction layouts. No case in this switch has an extra zone loop except the
                // analytical one. A pType with no case here leaves the list empty.
                switch (this.pType)
                {
                    // Client and supplier transactions share one ACT column list, 36 columns long,
                    // and pass pType as the genre.
                    case ConstVariables.CLI:
                    case ConstVariables.FOU:
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCTYPE"), false, "DOCTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DBKCODE"), true, "DBKCODE", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DBKTYPE"), false, "DBKTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCNUMBER"), true, "DOCNUMBER", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCORDER"), false, "DOCORDER", "", "Character", 3, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "OPCODE"), false, "OPCODE", "", "Character", 5, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ACCOUNTGL"), true, "ACCOUNTGL", "@", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ACCOUNTRP"), true, "ACCOUNTRP", "@", "Character", 10, "", "");
                        // Single-field masks: BOOKYEAR uses "#" and PERIOD uses "00". Read as a
                        // .NET custom format, period 3 would show as "03".
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "BOOKYEAR"), true, "BOOKYEAR", "#", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "PERIOD"), true, "PERIOD", "00", "Character", 2, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DATE"), true, "DATE", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DATEDOC"), true, "DATEDOC", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DUEDATE"), false, "DUEDATE", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "COMMENT"), true, "COMMENT", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "COMMENTEXT"), false, "COMMENTEXT", "", "Character", 35, "", "");
                        // The raw AMOUNT is hidden and uses the literal "#,###", which has no
                        // decimals. AMOUNTEUR is visible and uses the fixed two-decimal mask.
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "AMOUNT"), false, "AMOUNT", "#,###", "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "AMOUNTEUR"), true, "AMOUNTEUR", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATBASE"), false, "VATBASE", "", "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATCODE"), false, "VATCODE", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CURRAMOUNT"), false, "CURRAMOUNT", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CURRCODE"), false, "CURRCODE", "", "Character", 3, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CUREURBASE"), false, "CUREURBASE", "", "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATTAX"), false, "VATTAX", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATIMPUT"), false, "VATIMPUT", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CURRATE"), false, "CURRATE", "", "Numeric", 8, 5, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "REMINDLEV"), false, "REMINDLEV", "", "Numeric", 1, 0, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "MATCHNO"), true, "MATCHNO", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "OLDDATE"), false, "OLDDATE", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISMATCHED"), true, "ISMATCHED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISLOCKED"), true, "ISLOCKED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISIMPORTED"), false, "ISIMPORTED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISPOSITIVE"), false, "ISPOSITIVE", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISTEMP"), false, "ISTEMP", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "MEMOTYPE"), true, "MEMOTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISDOC"), true, "ISDOC", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCSTATUS"), false, "DOCSTATUS", "", "Character", 1, "", "");
                        return;

                    // Same 36 ACT columns in the same order as the client and supplier case, with
                    // three differences: VATBASE has a "#,###" mask, VATTAX follows sFormatDec,
                    // and MEMOTYPE is hidden. A column added to one case is not added to the
                    // other.
                    case ConstVariables.GEN:
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCTYPE"), false, "DOCTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DBKCODE"), true, "DBKCODE", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DBKTYPE"), false, "DBKTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCNUMBER"), true, "DOCNUMBER", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCORDER"), false, "DOCORDER", "", "Character", 3, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "OPCODE"), false, "OPCODE", "", "Character", 5, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ACCOUNTGL"), true, "ACCOUNTGL", "@", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ACCOUNTRP"), true, "ACCOUNTRP", "@", "Character", 10, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "BOOKYEAR"), true, "BOOKYEAR", "#", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "PERIOD"), true, "PERIOD", "00", "Character", 2, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DATE"), true, "DATE", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DATEDOC"), true, "DATEDOC", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DUEDATE"), false, "DUEDATE", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "COMMENT"), true, "COMMENT", "", "Character", 40, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "COMMENTEXT"), false, "COMMENTEXT", "", "Character", 35, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "AMOUNT"), false, "AMOUNT", "#,###", "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "AMOUNTEUR"), true, "AMOUNTEUR", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATBASE"), false, "VATBASE", "#,###", "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATCODE"), false, "VATCODE", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CURRAMOUNT"), false, "CURRAMOUNT", sFormatFixed, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CURRCODE"), false, "CURRCODE", "", "Character", 3, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CUREURBASE"), false, "CUREURBASE", "", "Numeric", 17, 3, "");
                        // In this case alone VATTAX follows the euro flag; the client and supplier
                        // case uses the fixed mask.
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATTAX"), false, "VATTAX", sFormatDec, "Numeric", 17, 3, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "VATIMPUT"), false, "VATIMPUT", "", "Character", 6, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "CURRATE"), false, "CURRATE", "", "Numeric", 8, 5, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "REMINDLEV"), false, "REMINDLEV", "", "Numeric", 1, 0, "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "MATCHNO"), true, "MATCHNO", "", "Character", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "OLDDATE"), false, "OLDDATE", "DD/MM/YYYY", "Date", 8, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISMATCHED"), true, "ISMATCHED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISLOCKED"), true, "ISLOCKED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISIMPORTED"), false, "ISIMPORTED", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISPOSITIVE"), false, "ISPOSITIVE", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISTEMP"), false, "ISTEMP", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "MEMOTYPE"), false, "MEMOTYPE", "", "Character", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "ISDOC"), true, "ISDOC", "", "Logical", 1, "", "");
                        this.FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ACT", "DOCSTATUS"), false, "DOCSTATUS", "", "Character", 1, "", "");
                        return;

                    // Analytical transactions read captions through the GetFieldDescription
                    // overload that also takes the SocParam object, except for AMOUNTGL at the
                    // end.
                    case ConstVariables.ANA:
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "DBKCODE", this.m_currentSocParam), true, "DBKCODE", "", "Character", 6, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "DBKTYPE", this.m_currentSocParam), true, "DBKTYPE", "", "Character", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "DOCNUMBER", this.m_currentSocParam), true, "DOCNUMBER", "", "Character", 8, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "BOOKYEAR", this.m_currentSocParam), true, "BOOKYEAR", "", "Character", 1, "", "");
                        // PERIOD here uses "@" rather than the "00" mask used for ACT
                        // transactions.
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "PERIOD", this.m_currentSocParam), true, "PERIOD", "@", "Character", 2, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ACCOUNTGL", this.m_currentSocParam), true, "ACCOUNTGL", "", "Character", 8, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "DATE", this.m_currentSocParam), true, "DATE", "DD/MM/YYYY", "Date", 8, "", "");
                        // COMMENT is 10 characters wide in this table, against 40 in ACT.
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "COMMENT", this.m_currentSocParam), true, "COMMENT", "", "Character", 10, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "AMOUNT", this.m_currentSocParam), false, "AMOUNT", "#,###", "Numeric", 17, 3, "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "AMOUNTEUR", this.m_currentSocParam), true, "AMOUNTEUR", sFormatFixed, "Numeric", 17, 3, "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "MATCHNO", this.m_currentSocParam), true, "MATCHNO", "", "Character", 8, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "OLDDATE", this.m_currentSocParam), true, "OLDDATE", "DD/MM/YYYY", "Date", 8, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ISMATCHED", this.m_currentSocParam), true, "ISMATCHED", "", "Logical", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ISLOCKED", this.m_currentSocParam), true, "ISLOCKED", "", "Logical", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ISIMPORTED", this.m_currentSocParam), true, "ISIMPORTED", "", "Logical", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ISPOSITIVE", this.m_currentSocParam), true, "ISPOSITIVE", "", "Logical", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ISTEMP", this.m_currentSocParam), true, "ISTEMP", "", "Logical", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "MEMOTYPE", this.m_currentSocParam), true, "MEMOTYPE", "", "Character", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "ISDOC", this.m_currentSocParam), true, "ISDOC", "", "Logical", 1, "", "");
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "LINEORDER", this.m_currentSocParam), true, "LINEORDER", "", "Numeric", 3, "", "");
                        // Of the fixed ANT columns, AMOUNTGL alone takes its caption through the
                        // two-argument overload and its mask from sFormatDec.
                        FieldDefsAdd(true, this.pType, this.m_CurrentDB.GetFieldDescription("ANT", "AMOUNTGL"), true, "AMOUNTGL", sFormatDec, "Numeric", 17, 3, "");
                        // Section columns are added only if an analytical parameter object was
                        // supplied; otherwise the list ends with the fixed ANT columns.
                        if (this.m_paramAnalytical != null)
                        {
                            // Sections are numbered from 1 through SectionsCount inclusive.
                            for (int i = 1; i <= m_paramAnalytical.SectionsCount; i++)
                            {
                                // Only sections whose type is exactly "AT" get a column. Every
                                // other type is skipped without adding anything.
                                if (m_paramAnalytical.SectionType(i) != "AT")
                                {
                                    continue;
                                }
                                // The column name keeps the section's own number, so sections 1
                                // and 3 of type "AT" with section 2 of another type give ZONANA1
                                // and ZONANA3, with no ZONANA2. These columns pass Genre ANATRANS
                                // and take their caption from the section name.
                                FieldDefsAdd(true, ConstVariables.ANATRANS, m_paramAnalytical.SectionName(i), true, "ZONANA" + i.ToString(), "", "Character", m_paramAnalytical.SectionLength(i), "", "");
                            }
                        }
                        // Unlike the other cases this ends with break, but nothing follows the
                        // switch, so the effect is the same as return.
                        break;
                }
            }
        }
    

        /// <summary>
        /// Handles calls whose width is an int and whose decimals are text or omitted. Width 10
        /// becomes "10", and omitted decimals and expression stay "". The call is forwarded to the
        /// string overload.
        /// </summary>
        private void FieldDefsAdd(bool IsTrans, int Genre, string Caption, bool Visible, string Name, string Format, string GetFieldType, int Width, string Decimals = "", string Expression = "")
        {
            FieldDefsAdd(IsTrans, Genre, Caption, Visible, Name, Format, GetFieldType, Width.ToString(), Decimals, Expression);
        }

        /// <summary>
        /// Handles calls that give both width and decimals as ints, such as 17 and 3, which become
        /// "17" and "3". Only the expression keeps a default.
        /// </summary>
        private void FieldDefsAdd(bool IsTrans, int Genre, string Caption, bool Visible, string Name, string Format, string GetFieldType, int Width, int Decimals, string Expression = "")
        {
            FieldDefsAdd(IsTrans, Genre, Caption, Visible, Name, Format, GetFieldType, Width.ToString(), Decimals.ToString(), Expression);
        }

        /// <summary>
        /// Every column ends up here. The caption, visibility, name, format, expression, decimals,
        /// type name and width are copied onto a new FieldDef, and Width and Decimals are kept as
        /// text.
        /// </summary>
        private void FieldDefsAdd(bool IsTrans, int Genre, string Caption, bool Visible, string Name, string Format, string GetFieldType, string Width, string Decimals = "", string Expression = "")
        {

            // The FieldDef is built before the duplicate test, so a rejected duplicate costs only
            // an object that is never stored.
            FieldDef newFieldDef = new FieldDef();
            newFieldDef.Caption = Caption;
            newFieldDef.Visible = Visible;
            newFieldDef.Name = Name;
            newFieldDef.Format = Format;
            newFieldDef.Expression = Expression;
            newFieldDef.Decimals = Decimals;
            newFieldDef.GetFieldType = GetFieldType;
            newFieldDef.Width = Width;

            // check if not doublon
            if (m_pFieldDefs.Exists(x => x.Name == newFieldDef.Name))
            {
                // A Name already in the list rejects the new entry, so the first column with that
                // name wins and later ones are dropped without notice. The test is exact and
                // case-sensitive: a zone named "CITY" is dropped in the client list, while "city"
                // or " CITY" would be added.
                return;
            }
            // add
            m_pFieldDefs.Add(newFieldDef);
        }
    }
}
