/*
 * Backs a COM-visible SQL query editor. It builds a tree of tables and their field definitions,
 * report variables and SQL function names, returns help text for a node picked in that tree, and
 * saves, reads and deletes SQL statements stored as 255-character records of the SQL alias. All
 * database work goes through the DbClass held in CurrentDB, and each method switches that object's
 * active alias or named query, leaving it changed for the next caller. FillTreeView must be read
 * before GetFieldCommentForTreeView, which walks the stored tree. LoadExistingQuery must run
 * before SaveNewQuery, because it defines the BROWSESQL query that the save seeks on. Group
 * captions and most help texts come from MsgT, which picks French, Dutch or English text from the
 * static WBCLanguage.
 */
namespace SolnoMex
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    using static ObdalinObject64;
    using SolnoMex.Tools;

    using Microsoft.Vbe.Interop.Forms;
    
    /// <summary>
    /// Describes the class WbApiUtilities
    /// </summary>
    [Guid("658eb6c1-37b7-46dc-8e74-b1f1a0d8c7f2")]
    [ComVisible(true)]
    public class WbApiUtilities
    {
        #region static members

        /// <summary>
        /// Static, so one language code is shared by every instance and read by MsgT on each call;
        /// "N" gives Dutch, "E" English, and any other value, null included, gives French.
        /// </summary>
        private static string m_strWBCLanguage;
        #endregion
        #region fields
        /// <summary>
        /// Company settings that FillTreeView uses for the book year, the currency and the
        /// analytical, invoice and asset flags; FillTreeView dereferences them without a null
        /// check, so they must be assigned before the tree is built.
        /// </summary>
        private SocParam m_currentSocParam;

        /// <summary>
        /// Database object behind every method here. The query methods log an error and return
        /// false or an empty string when it is null. GetFieldCommentForTreeView logs and leaves the
        /// description empty for table keys. FillTreeView dereferences it directly.
        /// </summary>
        private DbClass m_CurrentDB;
        #endregion
        /// <summary>
        /// Tree last built by FillTreeView, kept so GetFieldCommentForTreeView can walk the same
        /// nodes; until the getter has run it is null, and every lookup returns an empty string.
        /// </summary>
        private TreeViewOject _listTreeViewObject;
        #region exposed functions

        #region Properties

        /// <summary>
        /// Gets or sets the Language
        /// </summary>
        public static string WBCLanguage
        {
            get
            {
                return m_strWBCLanguage;
            }

            set
            {
                m_strWBCLanguage = value;
            }
        }

        /// <summary>
        /// Leaves CurrentDB and CurrentSocParam null; COM creation needs a public parameterless
        /// constructor, and the internal setters must be used before any database method can do
        /// useful work.
        /// </summary>
        public WbApiUtilities()
        {
        }
        /// <summary>
        /// Internal, so only code in the same assembly can supply the company settings;
        /// FillTreeView reads them without checking for null.
        /// </summary>
        internal SocParam CurrentSocParam
        {
            get
            {
                return this.m_currentSocParam;
            }

            set
            {
                this.m_currentSocParam = value;
            }
        }

        /// <summary>
        /// Internal like CurrentSocParam; replacing it between FillTreeView and
        /// GetFieldCommentForTreeView makes descriptions come from the new database while the
        /// stored tree still lists the old one's fields.
        /// </summary>
        internal DbClass CurrentDB
        {
            get
            {
                return this.m_CurrentDB;
            }

            set
            {
                this.m_CurrentDB = value;
            }
        }

        /// <summary>
        /// Gets the variable list
        /// </summary>
        /// <returns>
        /// a arry of the variables
        /// </returns>
        public TreeViewOject FillTreeView
        {
            // Builds a fresh tree on every read and replaces the stored one, so each access
            // queries the database again; along the way it changes the active alias and query, and
            // it restores an alias only around the BROWSEACF lookup near the end.
            get
            {
                // Assigned to the field first, so the stored tree is the one being filled;
                // GetFieldCommentForTreeView later walks it by caption text.
                _listTreeViewObject = new TreeViewOject();
                // One Fields loader is reused for every dictionary-driven table, so the pType and
                // pGenre set for one block stay in force for the next block until changed; that is
                // why the order of the blocks below matters.
                Fields fields = new Fields();
                int fieldPos = 0, paramFieldCount = 0;
                long aliasFieldCount = 0;

                // The three root nodes have an empty parent key; their keys TABLE, STRING and
                // FUNCTIONS are what getChild uses to find them again, and with English text their
                // captions read Files, Variables and Functions.
                _listTreeViewObject.AddChild("", "", "TABLE", MsgT(80), "book1", "");
                _listTreeViewObject.AddChild("", "", "STRING", MsgT(90), "book1", "");

                TreeViewOject branchNode;

                _listTreeViewObject.AddChild("", "", "FUNCTIONS", MsgT(100),"book1", "");
                // Every table group below is added under the TABLE root, whose key is passed as
                // the parent key of each group.
                branchNode = _listTreeViewObject.getChild("TABLE");

                //ACF
                branchNode.AddChild("TABLE", "4", "ACF", MsgT(110), "table1", "");
                // Each table block adds its group under TABLE, fetches it back by key with
                // getChild and then adds one child per field. A field node's key is the group
                // prefix plus its 1-based position, so the third ACF field gets key ACF3.
                TreeViewOject groupNode = branchNode.getChild("ACF");
                // ACF, CSC, CSF, ACT and PARAM are read straight from the open file: activating
                // the alias makes GetFieldsCount and GetFieldDescription, which reads the
                // currently selected file handle, describe that file.
                this.m_CurrentDB.ActivateAlias("ACF");
                aliasFieldCount = this.m_CurrentDB.GetFieldsCount();
                // Positions run from 1 to the count inclusive; with a count of 0, no field nodes
                // are added and the group stays empty.
                for (fieldPos = 1; fieldPos <= aliasFieldCount; fieldPos++)
                {
                    groupNode.AddChild("ACF", "4", "ACF" + fieldPos.ToString(), GetFieldDescription(fieldPos), "field1","");
                }
                
                //CSC
                branchNode.AddChild("TABLE", "4", "CSC", MsgT(120), "table1", "");
                groupNode = branchNode.getChild("CSC");
                this.m_CurrentDB.ActivateAlias("CSC");
                aliasFieldCount = this.m_CurrentDB.GetFieldsCount();
                // This loop counts from 0 and adds 1 both in the key and in the field position,
                // which gives the same 1-based keys as the ACF loop: for 3 fields it adds CSC1,
                // CSC2 and CSC3.
                for (fieldPos = 0; fieldPos < aliasFieldCount; fieldPos++)
                {
                    groupNode.AddChild("CSC", "4", "CSC" + (fieldPos+1).ToString(), GetFieldDescription(fieldPos+1), "field1", "");
                }
                
                //CSF
                branchNode.AddChild("TABLE", "4", "CSF", MsgT(130), "table1", "");
                groupNode = branchNode.getChild("CSF");
                this.m_CurrentDB.ActivateAlias("CSF");
                aliasFieldCount = this.m_CurrentDB.GetFieldsCount();
                for (fieldPos = 0; fieldPos < aliasFieldCount; fieldPos++)
                {
                    groupNode.AddChild("CSF", "4", "CSF" + (fieldPos+1).ToString(), GetFieldDescription(fieldPos + 1), "field1", "");
                }

                //ACT
                branchNode.AddChild("TABLE", "4", "ACT", MsgT(140), "table1", "");
                groupNode = branchNode.getChild("ACT");
                // ACT follows the same direct-file pattern as CSC and CSF, again reusing
                // aliasFieldCount, which each block overwrites before its loop.
                this.m_CurrentDB.ActivateAlias("ACT");
                aliasFieldCount = this.m_CurrentDB.GetFieldsCount();
                for (fieldPos = 0; fieldPos < aliasFieldCount; fieldPos++)
                {
                    groupNode.AddChild("ACT", "4", "ACT" + (fieldPos+1).ToString(), GetFieldDescription(fieldPos+1), "field1", "");
                }
                
                //DBK
                branchNode.AddChild("TABLE", "4", "DBK", MsgT(150), "table1", "");
                groupNode = branchNode.getChild("DBK");
                // From here on, field lists come from the Fields dictionary loader instead of the
                // open file; the loader needs the database and company settings, and pType and
                // pGenre select which definition set LoadFieldDefs loads.
                fields.CurrentDB = this.m_CurrentDB;
                fields.CurrentSocParam = this.m_currentSocParam;
                fields.pType = 107;
                fields.pGenre = 1;
                // Every block calls LoadFieldDefs after changing pType or pGenre, and reads Count
                // and Item right after it.
                fields.LoadFieldDefs();

                // Items are addressed 1-based, from 1 to Count inclusive.
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    // The caption is Name(T,Width) or Name(T,Width,Decimals). T is the first
                    // character of GetFieldType, and Decimals is compared with the string "0". A
                    // field CODE of type Character, width 10 and decimals 0 becomes CODE(C,10);
                    // with decimals 2 it becomes CODE(C,10,2). An empty GetFieldType would make
                    // Substring(0, 1) throw.
                    groupNode.AddChild("DBK", "4", "DBK" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }
                
                //TAB
                branchNode.AddChild("TABLE", "4", "TAB", MsgT(160), "table1", "");
                groupNode = branchNode.getChild("TAB");
                // Only pType changes here; pGenre keeps the 1 set for DBK.
                fields.pType = 105;
                fields.LoadFieldDefs();
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    groupNode.AddChild("TAB", "4", "TAB" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }

                // ANF, ANT and, when its file exists, DICANA appear only for companies flagged as
                // analytical; with the flag off, the tree simply lacks these groups.
                if (this.m_currentSocParam.IsAnalytical)
                {
                    //ANF
                    branchNode.AddChild("TABLE", "4", "ANF", MsgT(170), "table1", "");
                    groupNode = branchNode.getChild("ANF");
                    fields.pType = 99;
                    fields.LoadFieldDefs();

                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("ANF", "4", "ANF" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }

                    //ANT
                    branchNode.AddChild("TABLE", "4", "ANT", MsgT(180), "table1", "");
                    groupNode = branchNode.getChild("ANT");
                    fields.pType = 3;
                    // ANT is the only block loaded with pGenre 2.
                    fields.pGenre = 2;
                    fields.LoadFieldDefs();
                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("ANT", "4", "ANT" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }
                    // Back to master data for the tables that follow, with or without DICANA.
                    fields.pGenre = 1;

                    // The DICANA group depends on a file named after the company: PathName, a
                    // backslash, then Name followed by _DICANA.DBF. For example, PathName C:\Data
                    // and Name DEMO give C:\Data\DEMO_DICANA.DBF.
                    if (File.Exists(this.m_currentSocParam.PathName + "\\" + this.m_currentSocParam.Name + "_DICANA.DBF"))
                    {
                        //DICANA
                        branchNode.AddChild("TABLE", "4", "DICANA", MsgT(500), "table1", "");
                        groupNode = branchNode.getChild("DICANA");
                        fields.pType = 98;
                        // pGenre is already 1 after ANT; it is set again here.
                        fields.pGenre = 1;
                        fields.LoadFieldDefs();
                        for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                        {
                            groupNode.AddChild("DICANA", "4", "DICANA" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                        }
                    }

                }

                // Article and invoice groups appear only for invoice-enabled companies. Their
                // group keys are IHD and ILD while the captions name HDC and LDC, and
                // GetFieldCommentForTreeView maps IHD and ILD back to the HDC and LDC aliases.
                if (this.m_currentSocParam.IsInvoice)
                {
                    //ART
                    branchNode.AddChild("TABLE", "4", "ART", MsgT(190), "table1", "");
                    groupNode = branchNode.getChild("ART");
                    fields.pType = 201;
                    fields.LoadFieldDefs();
                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("ART", "4", "ART" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }

                    //HDC
                    branchNode.AddChild("TABLE", "4", "IHD", MsgT(200), "table1", "");
                    groupNode = branchNode.getChild("IHD");
                    fields.pType = 204;
                    fields.LoadFieldDefs();
                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("IHD", "4", "IHD" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }

                    //LDC
                    branchNode.AddChild("TABLE", "4", "ILD", MsgT(210), "table1", "");
                    groupNode = branchNode.getChild("ILD");
                    fields.pType = 205;
                    fields.LoadFieldDefs();
                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("ILD", "4", "ILD" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }
                }

                // Asset groups ASF and AST appear only when IsAsset is set; both load with pGenre
                // 1, because DBK sets it and the ANT block resets it after use.
                if (this.m_currentSocParam.IsAsset)
                {
                    //ASF
                    branchNode.AddChild("TABLE", "4", "ASF", MsgT(220), "table1", "");
                    groupNode = branchNode.getChild("ASF");
                    fields.pType = 199;
                    fields.LoadFieldDefs();
                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("ASF", "4", "ASF" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }

                    //AST
                    branchNode.AddChild("TABLE", "4", "AST", MsgT(230), "table1", "");
                    groupNode = branchNode.getChild("AST");
                    fields.pType = 200;
                    fields.LoadFieldDefs();
                    for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                    {
                        groupNode.AddChild("AST", "4", "AST" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                    }
                }
                //PAR
                branchNode.AddChild("TABLE", "4", "PAR", MsgT(240), "table1", "");
                groupNode = branchNode.getChild("PAR");
                // PAR reads the PARAM alias directly, like the first four tables; its count goes
                // into paramFieldCount instead of aliasFieldCount, with the same 1-based loop.
                this.m_CurrentDB.ActivateAlias("PARAM");
                paramFieldCount = this.m_CurrentDB.GetFieldsCount();
                for (fieldPos = 1; fieldPos <= paramFieldCount; fieldPos++)
                {
                    groupNode.AddChild("PAR", "4", "PAR" + fieldPos.ToString(), GetFieldDescription(fieldPos), "field1", "");
                }
                
                //COD
                branchNode.AddChild("TABLE", "4", "COD", MsgT(250), "table1", "");
                groupNode = branchNode.getChild("COD");
                fields.pType = 101;
                // pGenre is set to 1 again, as the analytical blocks already do after ANT.
                fields.pGenre = 1;
                fields.LoadFieldDefs();
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    groupNode.AddChild("COD", "4", "COD" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }

                //VAT
                branchNode.AddChild("TABLE", "4", "VAT", MsgT(260), "table1", "");
                groupNode = branchNode.getChild("VAT");
                fields.pType = 202;
                fields.LoadFieldDefs();
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    groupNode.AddChild("VAT", "4", "VAT" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }

                //CUR
                branchNode.AddChild("TABLE", "4", "CUR", MsgT(270), "table1", "");
                groupNode = branchNode.getChild("CUR");
                fields.pType = 106;
                fields.LoadFieldDefs();
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    groupNode.AddChild("CUR", "4", "CUR" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }

                //COU
                branchNode.AddChild("TABLE", "4", "COU", MsgT(280), "table1", "");
                groupNode = branchNode.getChild("COU");
                fields.pType = 102;
                fields.LoadFieldDefs();
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    groupNode.AddChild("COU", "4", "COU" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }

                // GetFieldCommentForTreeView cuts a key such as LBOOK4 to its first three letters,
                // LBO, and maps that to the LOGBOOK alias.
                branchNode.AddChild("TABLE", "4", "LBOOK", MsgT(490), "table1", "");
                groupNode = branchNode.getChild("LBOOK");
                fields.pType = 108;
                fields.LoadFieldDefs();
                for (fieldPos = 1; fieldPos <= fields.Count; fieldPos++)
                {
                    groupNode.AddChild("LBOOK", "4", "LBOOK" + fieldPos.ToString(), fields.Item(fieldPos).Name + "(" + fields.Item(fieldPos).GetFieldType.Substring(0, 1) + "," + fields.Item(fieldPos).Width + (fields.Item(fieldPos).Decimals == "0" ? ")" : "," + fields.Item(fieldPos).Decimals + ")"), "field1", "");
                }

                // These values feed the STRING group captions; they start empty, so when the REP67
                // seek fails, the CPTCENTRAL caption ends right after its equals sign.
                string savedAlias = "", fullBookYearFlag = "", cur = "", chComptCentralize = "", indice = "", intYear = "";

                // The current alias is saved so it can be reactivated once the temporary BROWSEACF
                // query has been used.
                savedAlias = this.m_CurrentDB.GetCurrentAlias();
                // Year number as text, shown in the BOOKNUM caption.
                intYear = this.m_currentSocParam.CurrentBookYearNum.ToString();
                // The value of SigIndiceOfYear(0) is shown as BOOKINDICE and also picks the ACF
                // index tag: a value of 3 gives GLCENTRAL3.
                indice = this.m_currentSocParam.SigIndiceOfYear(0).ToString();
                // The currency for the current year is looked up by the year number turned into a
                // string.
                cur = this.m_currentSocParam.SocCurrency((this.m_currentSocParam.CurrentBookYearNum).ToString());
                // Rendered as the text 1 or 0 in the ISFULLBOOK caption.
                fullBookYearFlag = this.m_currentSocParam.IsFullBookYearReport ? "1" : "0";
                // Defines BROWSEACF on the ACF alias, ordered by the indice-specific index, with
                // no range values given; the seek below searches on that index.
                this.m_CurrentDB.AddQuery("ACF", "BROWSEACF", "GLCENTRAL" + indice, "", 0, "", "", "NO_COMMENT");
                this.m_CurrentDB.ActivateQuery("BROWSEACF");
                this.m_CurrentDB.MoveTop();
                // When no ACF record matches REP67 on that index, the account stays empty; only a
                // found record sets it, with surrounding spaces trimmed.
                if (this.m_CurrentDB.SeekKey("REP67"))
                {
                    chComptCentralize = this.m_CurrentDB.sx_GetString("ACF->NUMBER").Trim();
                }
                this.m_CurrentDB.ActivateAlias(savedAlias);

                //STRING AND FUNCTIONS
                branchNode = _listTreeViewObject.getChild("STRING");

                // Variable nodes carry their value inside the caption as Label=value; a current
                // year number of 5 gives CurrentBookyearNumber=5. The values are read once here,
                // so they go stale if the company or year changes, until FillTreeView is read
                // again.
                branchNode.AddChild("STRING", "4", "CPTCENTRAL", "CentralReportAccount=" + chComptCentralize , "field1", "");
                branchNode.AddChild("STRING", "4", "BOOKNUM", "CurrentBookyearNumber=" + intYear, "field1", "");
                branchNode.AddChild("STRING", "4", "BOOKINDICE", "CurrentBookyearIndice=" + indice, "field1", "");
                branchNode.AddChild("STRING", "4", "ISFULLBOOK", "IsFullBookyearReport=" + fullBookYearFlag, "field1", "");
                // The previous year is CurrentBookYearNum minus 1. If SocCurrency for that year
                // returns BEF, the caption ends in =40.3399; otherwise it ends in =1. With year
                // number 1, the lookup is made for year 0.
                branchNode.AddChild("STRING", "4", "PREVIOUSCURRENCYRATE", "PreviousBookyearCurrencyRate=" + (m_currentSocParam.SocCurrency((m_currentSocParam.CurrentBookYearNum - 1).ToString()) == "BEF" ? "40.3399" : "1"), "field1", "");
                branchNode.AddChild("STRING", "4", "CURRENTBOOKYEARCURRENCY", "CurrentBookyearCurrency=" + cur, "field1", "");
                // CELLVALUEEXCEL has no value part; its help text is a literal in
                // GetFieldCommentForTreeView, not a MsgT entry.
                branchNode.AddChild("STRING", "4", "CELLVALUEEXCEL", "CellValue(...)", "field1", "");

                // Function nodes are fixed: their keys are the function names that
                // GetFieldCommentForTreeView uses as switch cases, and their captions show the
                // argument pattern.
                branchNode = _listTreeViewObject.getChild("FUNCTIONS");
                branchNode.AddChild("FUNCTIONS", "4", "STRINGS", MsgT(290), "funct1", "");
                groupNode = branchNode.getChild("STRINGS");
                // A caption such as SUBSTRING(str,pos,len) is matched by its full text when looked
                // up, but only the node key decides which help text is returned.
                groupNode.AddChild("STRINGS", "4", "ASCII", "ASCII(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "CHAR", "CHAR(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "CHAR_LENGTH", "CHAR_LENGTH(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "LCASE", "LCASE(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "LEFT", "LEFT(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "LOCATE", "LOCATE(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "LTRIM", "LTRIM(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "RIGHT", "RIGHT(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "RTRIM", "RTRIM(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "UCASE", "UCASE(str)", "field1", "");
                groupNode.AddChild("STRINGS", "4", "SUBSTRING", "SUBSTRING(str,pos,len)", "field1", "");

                branchNode.AddChild("FUNCTIONS", "4", "MATH", MsgT(300), "funct1", "");
                groupNode = branchNode.getChild("MATH");
                groupNode.AddChild("MATH", "4", "ABS", "ABS(num)", "field1", "");
                groupNode.AddChild("MATH", "4", "COS", "COS(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "SIN", "SIN(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "MOD", "MOD(int1,int2)", "field1", "");
                groupNode.AddChild("MATH", "4", "FLOOR", "FLOOR(num)", "field1", "");
                groupNode.AddChild("MATH", "4", "LOG", "LOG(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "LOG10", "LOG10(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "POWER", "POWER(num,int)", "field1", "");
                groupNode.AddChild("MATH", "4", "SIGN", "SIGN(num)", "field1", "");
                groupNode.AddChild("MATH", "4", "SQRT", "SQRT(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "EXP", "EXP(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "ROUND", "ROUND(num,int)", "field1", "");
                groupNode.AddChild("MATH", "4", "TAN", "TAN(float)", "field1", "");
                groupNode.AddChild("MATH", "4", "TRUNCATE", "TRUNCATE(num,int)", "field1", "");

                branchNode.AddChild("FUNCTIONS", "4", "DATE", MsgT(310), "funct1", "");
                groupNode = branchNode.getChild("DATE");
                groupNode.AddChild("MATH", "4", "CURDATE", "CURDATE()", "field1", "");
                groupNode.AddChild("MATH", "4", "CURTIME", "CURTIME()", "field1", "");
                groupNode.AddChild("MATH", "4", "DAYNAME", "DAYNAME(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "DAYOFMONTH", "DAYOFMONTH(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "DAYOFWEEK", "DAYOFWEEK(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "DAYOFYEAR", "DAYOFYEAR(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "HOUR", "HOUR(time)", "field1", "");
                groupNode.AddChild("MATH", "4", "MINUTE", "MINUTE(time)", "field1", "");
                groupNode.AddChild("MATH", "4", "MONTH", "MONTH(time)", "field1", "");
                groupNode.AddChild("MATH", "4", "MONTHNAME", "MONTHNAME(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "QUARTER", "QUARTER(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "SECOND", "SECOND(time)", "field1", "");
                groupNode.AddChild("MATH", "4", "WEEK", "WEEK(date)", "field1", "");
                groupNode.AddChild("MATH", "4", "YEAR", "YEAR(date)", "field1", "");

                // Returns the same object now held in _listTreeViewObject, so a caller that
                // changes it also changes what GetFieldCommentForTreeView walks.
                return _listTreeViewObject;
            }
        }
        #endregion

        /// <summary>
        /// Saves a new query
        /// </summary>
        /// <param name="Id_query">
        /// The id_query.
        /// </param>
        /// <param name="ID_statement">
        /// The id_statement.
        /// </param>
        /// <returns>
        /// True if the query is valid
        /// </returns>
        public bool SaveNewQuery(string Id_query, string ID_statement)
        {
            // Without a database object, the failure is recorded through Log.Error and false is
            // returned before any query is touched.
            if (this.m_CurrentDB == null)
            {
                Log.Error = "No DB oject";
                return false;
            }

            // The seek runs on the BROWSESQL query, so that query must already be defined.
            // LoadExistingQuery defines it.
            this.m_CurrentDB.ActivateQuery("BROWSESQL");
            this.m_CurrentDB.MoveTop();
            // An id that already exists stops the save with false, so a new query never mixes its
            // chunks with an older one of the same id; the seek key is the upper-cased id passed
            // through Tools.UnTrim with 100.
            if (this.m_CurrentDB.SeekKey(Tools.Tools.UnTrim(Id_query.ToUpper(), 100)))
            {
                return false;
            }

            // Statements are stored as consecutive SQL records of at most 255 characters each: a
            // 600-character statement becomes records of 255, 255 and 90 characters. An empty or
            // blank statement adds nothing and still returns true, and a remainder made only of
            // spaces is dropped.
            while (ID_statement.Trim() != "")
            {
                // If RecordAdd fails, false is returned, but chunks already written for this id
                // stay in the table.
                if (this.m_CurrentDB.RecordAdd("SQL"))
                {
                    String strTempSqlLine = ID_statement;
                    if (ID_statement.Length > 255)
                    {
                        strTempSqlLine = ID_statement.Substring(0, 255);
                    }

                    // Each chunk record gets the id, as passed, in IDSTR and the chunk text in
                    // QUERYSTR.
                    this.m_CurrentDB.PutFieldValue("SQL", "IDSTR", Id_query, "QUERYSTR", strTempSqlLine);
                    if (ID_statement.Length > 255)
                    {
                        // Substring(255) keeps everything after the first chunk, so the next pass
                        // writes characters 256 onward.
                        ID_statement = ID_statement.Substring(255);
                    }
                    else
                    {
                        ID_statement = "";
                    }
                }
                else
                {
                    return false;
                }
            }

            // True only after every non-blank chunk has been written.
            return true;
        }

        /// <summary>
        /// Saves an existing query
        /// </summary>
        /// <param name="Id_query">
        /// The id_query.
        /// </param>
        /// <param name="ID_statement">
        /// The id_statement.
        /// </param>
        /// <returns>
        /// True if the query is valid
        /// </returns>
        public bool SaveExistingQuery(string Id_query, string ID_statement)
        {
            if (this.m_CurrentDB == null)
            {
                Log.Error = "No DB oject";
                return false;
            }

            // BROWSEMOD passes the same upper-cased key as both bound values on the ID index,
            // limiting the selection to that query's records; SeekSelectedQuery and DeleteQuery
            // build their queries the same way.
            this.m_CurrentDB.AddQuery("SQL", "BROWSEMOD", "ID", "", 0, Tools.Tools.UnTrim(Id_query.ToUpper(), 100), Tools.Tools.UnTrim(Id_query.ToUpper(), 100), "");
            this.m_CurrentDB.ActivateQuery("BROWSEMOD");
            this.m_CurrentDB.MoveTop();
            // No matching records means there is nothing to replace, so false is returned and
            // nothing is written; new ids go through SaveNewQuery instead.
            if (this.m_CurrentDB.SelectionRecCount == 0)
            {
                return false;
            }

            // Old chunks are removed first and the new text is then written as fresh records, so a
            // shorter statement leaves no leftover chunks. If a later RecordAdd fails, false is
            // returned with the old text already gone.
            if (!this.DeleteQuery(Id_query))
            {
                return false;
            }

            // Same 255-character chunking as SaveNewQuery; a 300-character statement becomes
            // records of 255 and 45 characters.
            while (ID_statement.Trim() != "")
            {
                if (this.m_CurrentDB.RecordAdd("SQL"))
                {
                    String strTempSqlLine = ID_statement;
                    if (ID_statement.Length > 255)
                    {
                        strTempSqlLine = ID_statement.Substring(0, 255);
                    }

                    this.m_CurrentDB.PutFieldValue("SQL", "IDSTR", Id_query, "QUERYSTR", strTempSqlLine);
                    if (ID_statement.Length > 255)
                    {
                        ID_statement = ID_statement.Substring(255);
                    }
                    else
                    {
                        ID_statement = "";
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the request string
        /// </summary>
        /// <param name="Id_query">
        /// The id_query.
        /// </param>
        /// <returns>
        /// The request string
        /// </returns>
        public string SeekSelectedQuery(string Id_query)
        {
            // An empty string is returned here, and also when no record matches the id.
            if (this.m_CurrentDB == null)
            {
                Log.Error = "No DB oject";
                return "";
            }

            // Selects the chunk records of one id through the ID index, with the upper-cased key
            // as both bounds.
            this.m_CurrentDB.AddQuery("SQL", "BROWSEID", "ID", "", 0, Tools.Tools.UnTrim(Id_query.ToUpper(), 100), Tools.Tools.UnTrim(Id_query.ToUpper(), 100), "");
            this.m_CurrentDB.ActivateQuery("BROWSEID");
            this.m_CurrentDB.MoveTop();
            string texteReturn = "";
            // Chunks are joined without separators, in the order the query returns them: records
            // of 255, 255 and 90 characters rebuild a 600-character statement.
            while (!this.m_CurrentDB.SelectionEof())
            {
                texteReturn = texteReturn + this.m_CurrentDB.sx_GetString("SQL->QUERYSTR");
                this.m_CurrentDB.MoveNext();
            }

            return texteReturn;
        }

        /// <summary>
        /// Deletes a query
        /// </summary>
        /// <param name="Id_query">
        /// The id_query.
        /// </param>
        /// <returns>
        /// True if the query was deleted
        /// </returns>
        public bool DeleteQuery(string Id_query)
        {
            if (this.m_CurrentDB == null)
            {
                Log.Error = "No DB oject";
                return false;
            }

            // Called on its own and from SaveExistingQuery; it activates BROWSEDEL, so afterwards
            // that query, not the caller's, is the active one.
            this.m_CurrentDB.AddQuery("SQL", "BROWSEDEL", "ID", "", 0, Tools.Tools.UnTrim(Id_query.ToUpper(), 100), Tools.Tools.UnTrim(Id_query.ToUpper(), 100), "");
            this.m_CurrentDB.ActivateQuery("BROWSEDEL");
            this.m_CurrentDB.MoveTop();
            // Each record in the selection is deleted and the cursor moves on; an id with no
            // records returns true without deleting anything. A failed RecordDelete stops at once
            // with false and leaves the remaining chunks in place.
            while (!this.m_CurrentDB.SelectionEof())
            {
                if (this.m_CurrentDB.RecordDelete("SQL"))
                {
                    this.m_CurrentDB.MoveNext();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns help text for a tree node chosen by caption: the_selected is the node's text and
        /// parentName holds ancestor captions. Table fields get their description from the
        /// database, variables and functions get fixed text, and anything unresolved gives an empty
        /// string.
        /// </summary>
        public string GetFieldCommentForTreeView(String the_selected, String[] parentName)
        {
            string name = "", fieldReturn = "", csKey = "";

            // Without a tree from FillTreeView there is nothing to walk, so an empty string is
            // returned.
            if (_listTreeViewObject == null)
            {
                return "";
            }
            if (parentName == null)
            {
                return "";
            }

            TreeViewOject treeView = null;

            // parentName is read from its last element down to index 1, top-down; element 0 is
            // never read. With English text, {x, "Daybooks(DBK)", "Files"} first matches Files
            // among the root's children, then Daybooks(DBK) under it, ending on the DBK group.
            for (int i = parentName.Length-1; i > 0; i--)
            {
                String parentCaption = parentName.ElementAt(i);
                
                // A null caption is skipped without consuming a tree level, so the next caption is
                // matched at the same depth.
                if (parentCaption != null)
                {
                    // Plus, minus and tab characters are stripped and the rest is trimmed, so a
                    // caption such as "+ Files" matches the node text Files; hyphens inside a
                    // caption are removed too.
                    parentCaption = parentCaption.Replace("+", "");
                    parentCaption = parentCaption.Replace("-", "");
                    parentCaption = parentCaption.Replace("\t", "");
                    parentCaption = parentCaption.Trim();

                    TreeViewOject matchedNode = null;

                    if (treeView == null)
                    {
                        matchedNode = _listTreeViewObject.getChildWithText(parentCaption);

                    }
                    else
                    {
                        matchedNode = treeView.getChildWithText(parentCaption);
                    }

                    // Any caption that matches no child abandons the whole walk: treeView becomes
                    // null, so csKey stays empty and the method returns an empty string.
                    if (matchedNode == null)
                    {
                        treeView = null;
                        break;
                    }
                    else
                    {
                        treeView = matchedNode;
                    }

                }
            }

            if (treeView != null)
            {
                // The selected text is matched among the children of the last ancestor found. A
                // parentName of length 0 or 1 never enters the loop, so treeView stays null and
                // this step is skipped.
                treeView = treeView.getChildWithText(the_selected);

                if (treeView != null)
                {
                    fieldReturn = treeView.Text;
                    // The field name is the text before the first parenthesis, so NAME(C,30) gives
                    // NAME; text without a parenthesis is used whole.
                    int end = fieldReturn.IndexOf("(");
                    if (end != -1)
                    {
                        fieldReturn = fieldReturn.Substring(0, end);
                    }

                    // A key ending in a digit is cut to its first three letters: DBK1 gives DBK
                    // and LBOOK4 gives LBO. A key ending in anything else makes Convert.ToInt32
                    // throw FormatException and is used whole, so BOOKNUM reaches the switch as
                    // BOOKNUM and returns MsgT(330).
                    if (treeView.Key != null)
                        if (treeView.Key != "")
                            try
                            {
                                Convert.ToInt32(treeView.Key.Substring(treeView.Key.Length - 1));
                                csKey = treeView.Key.Substring(0, 3);
                            }
                            catch (System.FormatException)
                            {
                                csKey = treeView.Key;
                            }
                }
            }

            Fields fileDefine = new Fields();
            fileDefine.pGenre = 1;
            // csKey is compared upper-cased. Table prefixes look up the field description by alias
            // name and fieldReturn, while string and function keys map to MsgT entries or fixed
            // text. An unlisted key, including the empty one left when nothing matched, falls to
            // default and yields an empty string.
            switch (csKey.ToUpper())
            {
                case "ACF":
                    //ACF
                    fileDefine.pType = 0;
                    fileDefine.pGenre = 1;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ACF", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "ACT":
                    //ACT
                    fileDefine.pType = 0;
                    fileDefine.pGenre = 2;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ACT", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                // LBO is what the three-letter cut leaves of an LBOOK key; the lookup uses the
                // LOGBOOK alias.
                case "LBO":
                    //LOGBOOK
                    fileDefine.pType = 108;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("LOGBOOK", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "CSF":
                    //CSF
                    fileDefine.pType = 2;
                    fileDefine.pGenre = 1;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("CSF", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "CSC":
                    //CSC
                    fileDefine.pType = 1;
                    fileDefine.pGenre = 1;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("CSF", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "DBK":
                    //DBK
                    fileDefine.pType = 107;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("DBK", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                // TAB keys look up fields in the TABLE alias.
                case "TAB":
                    //TAB
                    fileDefine.pType = 105;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("TABLE", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "ANF":
                    //ANF
                    fileDefine.pType = 99;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ANF", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "ANT":
                    //ANT
                    fileDefine.pType = 100;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ANT", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "ART":
                    //ART
                    fileDefine.pType = 201;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ART", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "ASF":
                    //ASF
                    fileDefine.pType = 199;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ASF", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "AST":
                    //AST
                    fileDefine.pType = 200;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("AST", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "PAR":
                    //PAR
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("PARAM", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                // COD maps to ZIPCODE, VAT to CODEVAT, CUR to CURRENCY and COU to COUNTRY, the
                // same names shown in parentheses in their group captions.
                case "COD":
                    //COD
                    fileDefine.pType = 101;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("ZIPCODE", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "VAT":
                    fileDefine.pType = 202;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("CODEVAT", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "CUR":
                    //CUR
                    fileDefine.pType = 106;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("CURRENCY", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "COU":
                    //COU
                    fileDefine.pType = 102;
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("COUNTRY", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                // The ILD and IHD tree keys are looked up in the LDC and HDC aliases.
                case "ILD":
                    //LDC
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("LDC", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                case "IHD":
                    //HDC 
                    if (this.m_CurrentDB != null)
                        name = this.m_CurrentDB.GetFieldDescription("HDC", fieldReturn, null);
                    else
                        Log.Error = "No database object";
                    break;
                // Variable keys reach here whole because they do not end in a digit; ISFULLBOOK
                // gets an empty text.
                case "CPTCENTRAL":
                    name = MsgT(320);
                    break;
                case "BOOKNUM":
                    name = MsgT(330);
                    break;
                case "BOOKINDICE":
                    name = MsgT(340);
                    break;
                case "ISFULLBOOK":
                    name = "";
                    break;
                case "PREVIOUSCURRENCYRATE":
                    name = MsgT(350);
                    break;
                case "PREVIOUSCURRENCY":
                    name = MsgT(360);
                    break;
                case "CELLVALUEEXCEL":
                    // This text and the math and date texts below are returned as they are,
                    // whatever WBCLanguage holds.
                    name = "Replace by the value of the specified cell Example: CellValue(A1),CellValue(B12),...";
                    break;
                case "CURRENTBOOKYEARCURRENCY":
                    name = MsgT(370);
                    break;
                // String function texts come from MsgT 380 to 480, whose three language variants
                // hold the same English sentence.
                case "ASCII":
                    name = MsgT(380);
                    break;
                case "CHAR":
                    name = MsgT(390);
                    break;
                case "CHAR_LENGTH":
                    name = MsgT(400);
                    break;
                case "LCASE":
                    name = MsgT(410);
                    break;
                case "LEFT":
                    name = MsgT(420);
                    break;
                case "LOCATE":
                    name = MsgT(430);
                    break;
                case "LTRIM":
                    name = MsgT(440);
                    break;
                case "RIGHT":
                    name = MsgT(450);
                    break;
                case "RTRIM":
                    name = MsgT(460);
                    break;
                case "UCASE":
                    name = MsgT(470);
                    break;
                case "SUBSTRING":
                    name = MsgT(480);
                    break;
                case "ABS":
                    name = "Returns the absolute value of a numeric.";
                    break;
                case "COS":
                    name = "Returns the cosine of float, where float is an angle expressed in radians";
                    break;
                case "SIN":
                    name = "Returns the sine of the float expression, where float is an angle expressed in radians.";
                    break;
                case "MOD":
                    name = "Returns the modulus (remainder) of int1 divided by int2.";
                    break;
                case "FLOOR":
                    name = "Returns the largest integer less than or equal to num.";
                    break;
                case "LOG":
                    name = "Returns the natural logarithm of float.";
                    break;
                case "LOG10":
                    name = "Returns the base 10 logarithm of float.";
                    break;
                case "POWER":
                    name = "Returns the value of num raised to the power of int.";
                    break;
                case "SIGN":
                    name = "if num is less than zero, –1 is returned. If num equals zero, 0 is returned. If num is greater than zero, 1 is returned.";
                    break;
                case "SQRT":
                    name = "Returns the square root of float.";
                    break;
                case "EXP":
                    name = "Returns the exponential value of float.";
                    break;
                case "ROUND":
                    name = "Returns num rounded to int places to the right of the decimal point. If int is negative, num is rounded to ABS(int) places to the left of the decimal point.";
                    break;
                case "TAN":
                    name = "Returns the tangent of float, where float is an angle expressed in radians.";
                    break;
                case "TRUNCATE":
                    name = "Returns num truncated to int places to the right of the decimal point. If int is negative, num is truncated to ABS(int) places to the left of the decimal point.";
                    break;
                case "CURDATE":
                    name = "Returns DATE for current date with 1-based month.";
                    break;
                case "CURTIME":
                    name = "Returns TIME for current local time, with optional precision seconds.";
                    break;
                case "DAYNAME":
                    name = "Returns weekday name string from CHAR|DATE|TIMESTAMP.";
                    break;
                case "DAYOFMONTH":
                    name = "Returns integer day of month (1-based) from CHAR|DATE|TIMESTAMP.";
                    break;
                case "DAYOFWEEK":
                    name = "Returns integer day of week (1-based, where 1 means Sunday ) from CHAR|DATE|TIMESTAMP.";
                    break;
                case "DAYOFYEAR":
                    name = "Returns integer day of year (1-based) from CHAR|DATE|TIMESTAMP.";
                    break;
                case "HOUR":
                    name = "Returns integer of hour (0-based) from CHAR|TIME|TIMESTAMP.";
                    break;
                case "MINUTE":
                    name = "Returns integer minute (0-based) from CHAR|TIME|TIMESTAMP.";
                    break;
                case "MONTH":
                    name = "Returns integer of month (1-based) from CHAR|DATE|TIMESTAMP.";
                    break;
                case "MONTHNAME":
                    name = "Returns string month name from CHAR|DATE|TIMESTAMP.";
                    break;
                case "QUARTER":
                    name = "Returns integer quarter number (1-4) from CHAR|DATE|TIMESTAMP.";
                    break;
                case "SECOND":
                    name = "Returns integer second (0-based) from CHAR|TIME|TIMESTAMP.";
                    break;
                case "WEEK":
                    name = "Returns integer week number (1-based) in year from CHAR|DATE|TIMESTAMP.";
                    break;
                case "YEAR":
                    name = "Returns integer year number from CHAR|DATE|TIMESTAMP.";
                    break;
                default:
                    break;
            }
            // name keeps its empty initial value when the matched case had no database or the key
            // was unknown.
            return name;
        }

        /// <summary>
        /// Load an existing query in the combobytes
        /// </summary>
        /// <param name="_combobox"></param>
        /// <returns></returns>
        public bool LoadExistingQuery(ComboBox _combobox)
        {
            if (this.m_CurrentDB != null)
            {
                // BROWSE reads the SQL alias through the IDUNIQUE index; the ids listed are those
                // of the records this query visits.
                this.m_CurrentDB.AddQuery("SQL", "BROWSE", "IDUNIQUE", "", 0, "", "", "NO_COMMENT");
                this.m_CurrentDB.ActivateQuery("BROWSE");
                this.m_CurrentDB.MoveTop();
                // The list is rebuilt from scratch: it is cleared, then the MsgT(10) and MsgT(20)
                // heading lines go first, so saved ids start at the third entry.
                _combobox.Clear();
                _combobox.AddItem(MsgT(10));
                _combobox.AddItem(MsgT(20));
                // GetRecordCount guards the loop, so an empty SQL table adds only the two heading
                // lines.
                if (this.m_CurrentDB.GetRecordCount() > 0)
                {
                    while (!this.m_CurrentDB.SelectionEof())
                    {
                        _combobox.AddItem(this.m_CurrentDB.sx_GetString("SQL->IDSTR"));
                        this.m_CurrentDB.MoveNext();
                    }
                }

                // BROWSESQL is defined and left active at the end because SaveNewQuery seeks on it
                // without defining it; this has to come after the loop above, which needs BROWSE
                // active.
                this.m_CurrentDB.AddQuery("SQL", "BROWSESQL", "ID", "", 0, "", "", "NO_COMMENT");
                this.m_CurrentDB.ActivateQuery("BROWSESQL");
                this.m_CurrentDB.MoveTop();
                return true;
            }

            // Without a database the combo box is left untouched and false is returned.
            Log.Error = "No current DB";
            return false;
        }

        /// <summary>
        /// Function return field description
        /// </summary>
        /// <param name="i_indice"></param>
        /// <returns></returns>
        private string GetFieldDescription(int i_indice)
        {
            string ch_Result = "";
            if (this.m_CurrentDB != null)
            {
                // Reads the field at the given position of whichever file is currently selected,
                // so the caller must activate the alias first, as FillTreeView does; it passes
                // positions 1 to the field count.
                ch_Result = this.m_CurrentDB.GetFieldName(i_indice, this.m_CurrentDB.GetCurrentSelectedFileHandle());
                // The result is the upper-cased name followed by type, length and, only when
                // decimals are non-zero, the decimal count: a field amount of type N, length 15
                // and 2 decimals gives AMOUNT(N,15,2), and with 0 decimals AMOUNT(N,15).
                ch_Result = ch_Result.ToUpper() + "(" + this.m_CurrentDB.sx_FieldType(ch_Result) + "," + this.m_CurrentDB.FieldLength(ch_Result).ToString() + (this.m_CurrentDB.FieldDecimals(ch_Result) == 0 ? ")" : "," + this.m_CurrentDB.FieldDecimals(ch_Result).ToString() + ")");
            }
            else
            {
                Log.Error = "No current DB";
            }

            return ch_Result;
        }

        /// <summary>
        /// The msgTranslate.
        /// </summary>
        /// <param name="NumMsg">
        /// The num msg.
        /// </param>
        /// <returns>
        /// The text
        /// </returns>
        private string MsgT(int NumMsg)
        {
            string MonMsgNL, MonMsgUK, MonMsgFR;
            string sMes;

            // Initialize error messages.
            MonMsgFR = "";
            MonMsgNL = "";
            MonMsgUK = "";

            // Each number picks one message in three languages; an unlisted number leaves all
            // three empty, so the method returns an empty string.
            switch (NumMsg)
            {
                // Entries 10 and 20 are the heading lines that LoadExistingQuery puts at the top
                // of the query list.
                case 10:
                    MonMsgFR = "-------------------------------------------------Dernière requête--------------------------------------------------";
                    MonMsgNL = "-------------------------------------------------Laatste verzoek---------------------------------------------------";
                    MonMsgUK = "-------------------------------------------------Last request------------------------------------------------------";
                    break;

                case 20:
                    MonMsgFR = "-------------------------------------------------Nouvelle requête--------------------------------------------------";
                    MonMsgNL = "-------------------------------------------------Nieuw verzoek-----------------------------------------------------";
                    MonMsgUK = "-------------------------------------------------New Request-------------------------------------------------------";
                    break;

                case 30:
                    MonMsgFR = "La requête n'est pas valide, enregistrement annulé !";
                    MonMsgNL = "Het verzoek is niet geldig, registratie afgelast !";
                    MonMsgUK = "The request is not valid, registration is canceled !";
                    break;

                case 40:
                    MonMsgFR = "Requête SQL";
                    MonMsgNL = "SQL Verzoeken";
                    MonMsgUK = "SQL request";
                    break;

                case 50:
                    MonMsgFR = "Description de l'erreur: ";
                    MonMsgNL = "Beschrijving van de fout: ";
                    MonMsgUK = "Error description: ";
                    break;

                case 60:
                    MonMsgFR = "Une erreur s'est produite pendant l'exécution de la requête";
                    MonMsgNL = "Een fout is ontstaan tijdens het uitvoeren van het verzoek";
                    MonMsgUK = "An error has occurred during the execution of the query";
                    break;

                case 70:
                    MonMsgFR = "Pas de dossier ouvert";
                    MonMsgNL = "Geen dossier open";
                    MonMsgUK = "No opened dossier";
                    break;

                // Entries 80 to 100 caption the three root nodes, and 110 to 280 plus 490 and 500
                // caption the table groups of FillTreeView; the alias name in parentheses is part
                // of the caption text that GetFieldCommentForTreeView matches.
                case 80:
                    MonMsgFR = "Fichiers";
                    MonMsgNL = "Bestanden";
                    MonMsgUK = "Files";
                    break;

                case 90:
                    MonMsgFR = "Variables";
                    MonMsgNL = "Variabelen";
                    MonMsgUK = "Variables";
                    break;

                case 100:
                    MonMsgFR = "Fonctions";
                    MonMsgNL = "Functies";
                    MonMsgUK = "Functions";
                    break;

                case 110:
                    MonMsgFR = "Comptes généraux(ACF)";
                    MonMsgNL = "Algemene rekeningen(ACF)";
                    MonMsgUK = "General accounts(ACF)";
                    break;

                case 120:
                    MonMsgFR = "Clients(CSF)";
                    MonMsgNL = "Klanten(CSF)";
                    MonMsgUK = "Customers(CSF)";
                    break;

                case 130:
                    MonMsgFR = "Fournisseurs(CSF)";
                    MonMsgNL = "Leveranciers(CSF)";
                    MonMsgUK = "Suppliers(CSF)";
                    break;

                case 140:
                    MonMsgFR = "Transactions(ACT)";
                    MonMsgNL = "Transacties(ACT)";
                    MonMsgUK = "Transactions(ACT)";
                    break;

                case 150:
                    MonMsgFR = "Journaux(DBK)";
                    MonMsgNL = "Dagboeken(DBK)";
                    MonMsgUK = "Daybooks(DBK)";
                    break;

                case 160:
                    MonMsgFR = "Tables(TABLE)";
                    MonMsgNL = "Tabellen(TABLE)";
                    MonMsgUK = "Tables(TABLE)";
                    break;

                case 170:
                    MonMsgFR = "Comptes analytiques(ANF)";
                    MonMsgNL = "Analytische rekeningen(ANF)";
                    MonMsgUK = "Cost accounts(ANF)";
                    break;

                case 180:
                    MonMsgFR = "Transactions analytiques(ANT)";
                    MonMsgNL = "Analytische transacties(ANT)";
                    MonMsgUK = "Cost transactions(ANT)";
                    break;

                case 190:
                    MonMsgFR = "Articles(ART)";
                    MonMsgNL = "Artikels(ART)";
                    MonMsgUK = "Articles(ART)";
                    break;

                case 200:
                    MonMsgFR = "En-tête de factures(HDC)";
                    MonMsgNL = "Factuurhoofding(HDC)";
                    MonMsgUK = "Invoice header(HDC)";
                    break;

                case 210:
                    MonMsgFR = "Lignes de factures(LDC)";
                    MonMsgNL = "Factuurlijnen(LDC)";
                    MonMsgUK = "Invoice line(LDC)";
                    break;

                case 220:
                    MonMsgFR = "Investissements(ASF)";
                    MonMsgNL = "Vaste activa(ASF)";
                    MonMsgUK = "Investments(ASF)";
                    break;

                case 230:
                    MonMsgFR = "Amortissements(AST)";
                    MonMsgNL = "Afschrijvingen(AST)";
                    MonMsgUK = "Depreciation(AST)";
                    break;

                case 240:
                    MonMsgFR = "Paramètres(PARAM)";
                    MonMsgNL = "Parameters(PARAM)";
                    MonMsgUK = "Parameters(PARAM)";
                    break;

                case 250:
                    MonMsgFR = "Codes postaux(ZIPCODE)";
                    MonMsgNL = "Postcodes(ZIPCODE)";
                    MonMsgUK = "Post codes(ZIPCODE)";
                    break;

                case 260:
                    MonMsgFR = "Codes TVA(CODEVAT)";
                    MonMsgNL = "BTWcodes(CODEVAT)";
                    MonMsgUK = "VAT codes(CODEVAT)";
                    break;

                case 270:
                    MonMsgFR = "Devises(CURRENCY)";
                    MonMsgNL = "Valuta(CURRENCY)";
                    MonMsgUK = "Currencies(CURRENCY)";
                    break;

                case 280:
                    MonMsgFR = "Pays(COUNTRY)";
                    MonMsgNL = "Land(COUNTRY)";
                    MonMsgUK = "Country(COUNTRY)";
                    break;

                case 290:
                    MonMsgFR = "Chaînes";
                    MonMsgNL = "Reeksen";
                    MonMsgUK = "String";
                    break;

                case 300:
                    MonMsgFR = "Mathématiques";
                    MonMsgNL = "Wiskunde";
                    MonMsgUK = "Mathematical";
                    break;

                case 310:
                    MonMsgFR = "Date/Temps";
                    MonMsgNL = "Datum/Tijd";
                    MonMsgUK = "Date/Time";
                    break;

                // Entries 320 to 370 are help texts that GetFieldCommentForTreeView returns for
                // the variable nodes.
                case 320:
                    MonMsgFR = "Compte général de report";
                    MonMsgNL = "Overdrachtsrekening";
                    MonMsgUK = "General account of report";
                    break;

                case 330:
                    MonMsgFR = "Numéro de l'année courante";
                    MonMsgNL = "Nummer van het huidige jaar";
                    MonMsgUK = "Numer of the current year";
                    break;

                case 340:
                    MonMsgFR = "Indice de l'année courante";
                    MonMsgNL = "Klasseringssymbool van het huidige jaar";
                    MonMsgUK = "Index of the current year";
                    break;

                case 350:
                    MonMsgFR = "Taux de conversion de l'exercice précédent";
                    MonMsgNL = "Conversievoet van vorig boekjaar";
                    MonMsgUK = "Conversion rate of the previous bookyear";
                    break;

                case 360:
                    MonMsgFR = "Devise de l'exercice précédent";
                    MonMsgNL = "Valuta van vorig boekjaar";
                    MonMsgUK = "Currency of the previous bookyear";
                    break;

                case 370:
                    MonMsgFR = "Devise de l'exercice courant";
                    MonMsgNL = "Valuta van huidig boekjaar";
                    MonMsgUK = "Currency of the current bookyear";
                    break;
                // Entries 380 to 480 are the string function help texts; all three language
                // variants are the same English sentence.
                case 380:
                    MonMsgFR = "Returns integer ASCII value for single character at start of str.";
                    MonMsgNL = "Returns integer ASCII value for single character at start of str.";
                    MonMsgUK = "Returns integer ASCII value for single character at start of str.";
                    break;
                case 390:
                    MonMsgFR = "Returns a character value from ASCII integer.";
                    MonMsgNL = "Returns a character value from ASCII integer.";
                    MonMsgUK = "Returns a character value from ASCII integer.";
                    break;
                case 400:
                    MonMsgFR = "Returns the length of string in characters.";
                    MonMsgNL = "Returns the length of string in characters.";
                    MonMsgUK = "Returns the length of string in characters.";
                    break;
                case 410:
                    MonMsgFR = "Returns string with all uppercase characters converted to lowercase.";
                    MonMsgNL = "Returns string with all uppercase characters converted to lowercase.";
                    MonMsgUK = "Returns string with all uppercase characters converted to lowercase.";
                    break;
                case 420:
                    MonMsgFR = "Return the left part of string str up to count characters.";
                    MonMsgNL = "Return the left part of string str up to count characters.";
                    MonMsgUK = "Return the left part of string str up to count characters.";
                    break;
                case 430:
                    MonMsgFR = "Return integer location (1-based) of str1 in str2, with optional start starting point.If str1 is not found in str2, 0 is returned.";
                    MonMsgNL = "Return integer location (1-based) of str1 in str2, with optional start starting point.If str1 is not found in str2, 0 is returned.";
                    MonMsgUK = "Return integer location (1-based) of str1 in str2, with optional start starting point.If str1 is not found in str2, 0 is returned.";
                    break;
                case 440:
                    MonMsgFR = "Returns string with leading spaces from left side of string.";
                    MonMsgNL = "Returns string with leading spaces from left side of string.";
                    MonMsgUK = "Returns string with leading spaces from left side of string.";
                    break;
                case 450:
                    MonMsgFR = "Returns a string of count characters of right part of str.";
                    MonMsgNL = "Returns a string of count characters of right part of str.";
                    MonMsgUK = "Returns a string of count characters of right part of str.";
                    break;
                case 460:
                    MonMsgFR = "Returns a string with trailing spaces removed from right side of string.";
                    MonMsgNL = "Returns a string with trailing spaces removed from right side of string.";
                    MonMsgUK = "Returns a string with trailing spaces removed from right side of string.";
                    break;
                case 470:
                    MonMsgFR = "Returns a string with all lowercase characters converted to uppercase.";
                    MonMsgNL = "Returns a string with all lowercase characters converted to uppercase.";
                    MonMsgUK = "Returns a string with all lowercase characters converted to uppercase.";
                    break;
                case 480:
                    MonMsgFR = "Returns a portion of str starting at pos, up to length len";
                    MonMsgNL = "Returns a portion of str starting at pos, up to length len";
                    MonMsgUK = "Returns a portion of str starting at pos, up to length len";
                    break;
                case 490:
                    MonMsgFR = "LogBook(LOGBOOK)";
                    MonMsgNL = "LogBook(LOGBOOK)";
                    MonMsgUK = "LogBook(LOGBOOK)";
                    break;

                case 500:
                    MonMsgFR = "Dictionnaire analytique(DICANA)";
                    MonMsgNL = "Analytische Sjablonen(DICANA)";
                    MonMsgUK = "Cost dictionary(DICANA)";
                    break;
                default:
                    break;
            }

            // The language is chosen after the text lookup: N gives Dutch, E English, and any
            // other code, null included, French; with WBCLanguage set to E, MsgT(80) returns
            // Files.
            switch (WbApiUtilities.WBCLanguage)
            {
                case "N":
                    sMes = MonMsgNL;
                    break;
                case "E":
                    sMes = MonMsgUK;
                    break;
                default:
                    sMes = MonMsgFR;
                    break;
            }

            return sMes;
        }
        #endregion
    }
}
