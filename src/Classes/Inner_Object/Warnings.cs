/*
 * Exposes rows of a CONFLICTS table as COM-visible warning objects. Warnings hands out Warning
 * instances that share its DbClass and carry a 1-based row position. Each Warning property read
 * first re-runs the WCOUNT query, moves to the top and skips to that position, then reads or
 * writes fields of the row it lands on. Because positioning is redone on every access, a Warning
 * holds no row data of its own, only the position text and the database reference. CurrentDB must
 * be set first; otherwise the reading members log an error and return an empty, false or -1
 * result, and SetResolution writes nothing.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using SolnoMex.Tools;

namespace SolnoMex.Classes.Inner_Object
{
    /// <summary>
    /// One conflict row, identified only by the position text in m_ConflictPosition; the row is
    /// located anew on each property access, so results follow the current table contents rather
    /// than a snapshot.
    /// </summary>
    [Guid("517c4188-c806-4a60-8e26-9d8452741095")]
    [ComVisible(true)]
    public class Warning : IWarning
    {
        private string pParam = "";

        /// <summary>
        /// 1-based row position as text, set through the Code setter; empty or non-numeric text
        /// makes ActiveConflict fall back to the first row.
        /// </summary>
        private string m_ConflictPosition = "";

        private DbClass m_currentDB;

        internal DbClass CurrentDB
        {
            get
            {
                return this.m_currentDB;
            }
            set
            {
                this.m_currentDB = value;
            }
        }

        /// <summary>
        /// Reading returns the CODE field of the positioned row; writing does not touch that field
        /// but stores the row position used by ActiveConflict. Example: after Code is set to "3",
        /// the next read returns the code of the third row in query order.
        /// </summary>
        public string Code
        {
            get
            {
                this.ActiveConflict();
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                    return "";
                }
                else
                {
                    return this.m_currentDB.GetFieldValue("CONFLICTS->CODE").ToString();
                }
            }
            set
            {
                this.m_ConflictPosition = value;
            }
        }

        /// <summary>
        /// Reading returns the COMMENT field of the positioned row. The setter only stores into
        /// pParam, which positioning never reads, so setting Param does not select a row.
        /// </summary>
        public string Param
        {
            get
            {
                this.ActiveConflict();
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                    return "";
                }
                else
                {
                    return this.m_currentDB.GetFieldValue("CONFLICTS->COMMENT").ToString();
                }
            }
            set
            {
                this.pParam = value;
            }
        }

        /// <summary>
        /// True when the ACTION field of the positioned row holds anything other than whitespace,
        /// so any recorded resolution counts.
        /// </summary>
        public bool IsRepaired
        {
            get
            {
                this.ActiveConflict();
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                    return false;
                }
                else
                {
                    return this.m_currentDB.GetFieldValue("ACTION").ToString().Trim() != "";
                }
            }
        }

        /// <summary>
        /// Write-only: records a resolution in ACTION only if it is allowed for the row's warning
        /// code. Reading Code repositions again at the same stored position, so the code lookup and
        /// the write hit the same row.
        /// </summary>
        public Action SetResolution
        {
            set
            {
                string allowedResolutions = "";
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                }
                else
                {
                    this.ActiveConflict();
                    // Trimming keeps trailing spaces in the field value from defeating the exact
                    // case match below.
                    string code = Code.Trim();
                    switch (code)
                    {
                        case "ACC_MISS":
                            allowedResolutions = "3";
                            break;
                        case "MEM_DIFF":
                            allowedResolutions = "2,4";
                            break;
                        case "ACC_MOD":
                            allowedResolutions = "2,4";
                            break;
                        case "DBK_TYP":
                            allowedResolutions = "3";
                            break;
                        case "DOC_NUM":
                            allowedResolutions = "2,4,6";
                            break;
                        case "NOT_FILL":
                            allowedResolutions = "3";
                            break;
                        case "DOC_ANA":
                            allowedResolutions = "2,4,6";
                            break;
                        case "SEQ_RUPT":
                            allowedResolutions = "1";
                            break;
                        case "PER_CLO":
                            allowedResolutions = "1";
                            break;
                        case "ZON_GLA":
                            allowedResolutions = "1";
                            break;
                        case "ANF_MOD":
                            allowedResolutions = "2,4";
                            break;
                        case "ANA_BAL":
                            allowedResolutions = "1";
                            break;
                        case "TAB_MOD":
                            allowedResolutions = "2";
                            break;
                        case "OUT_DAT":
                            allowedResolutions = "1";
                            break;
                        case "OUT_BKY":
                            allowedResolutions = "1";
                            break;
                        case "DOC_SIM":
                            allowedResolutions = "2,5";
                            break;
                        case "CUR_ERR":
                            allowedResolutions = "2";
                            break;
                        case "SAM_FIL":
                            allowedResolutions = "7";
                            break;
                        case "FILE_REV":
                            allowedResolutions = "7";
                            break;
                        case "ACN_MIS":
                            allowedResolutions = "3";
                            break;
                        case "VAT_LOCK":
                            allowedResolutions = "1";
                            break;
                        case "LANG_ERR":
                            allowedResolutions = "7";
                            break;
                        case "GLAN_INC":
                            allowedResolutions = "4";
                            break;
                        // Unknown codes get an empty list, so nothing can be written for them,
                        // though the flush below still runs.
                        default:
                            allowedResolutions = "";
                            break;
                    }
                    
                    // The check is a substring search in the comma-separated list. Example: for
                    // "DOC_NUM" the list is "2,4,6"; a value whose string form is "4" is found at
                    // index 2 and written, while "3" is not found and ACTION stays unchanged.
                    if(allowedResolutions.IndexOf(value.ToString()) != -1)
                    {
                        this.m_currentDB.PutFieldValue("ACTION", value.ToString());
                    }
                    // Runs whether or not ACTION was written, so every call with a database ends
                    // with a flush and unlock.
                    this.m_currentDB.FlushAndUnLock();
                }
            }
        }

        /// <summary>
        /// Returns ACTION as an integer, or -1 when there is no database or the conversion throws;
        /// the exception message goes to the log.
        /// </summary>
        public int GetResolution
        {
            get
            {
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                    return -1;
                }
                this.ActiveConflict();
                try
                {
                    return Convert.ToInt32(this.m_currentDB.GetFieldValue("ACTION"));
                }
                catch (Exception ex)
                {
                    ObdalinObject64.Log.Error = ex.Message;
                }
                return -1;
            }
        }

        /// <summary>
        /// Moves the database cursor to the row named by m_ConflictPosition. The query is
        /// registered and activated on each call so positioning holds even if another query became
        /// active in between, and MoveTop makes the skip count from the first row rather than from
        /// the current cursor.
        /// </summary>
        private void ActiveConflict()
        {
            IntPtr conflictIndexHandle = IntPtr.Zero;
            int conflictPosition = 1;
            if (this.m_currentDB == null)
            {
                ObdalinObject64.Log.Error = "No database object";
            }
            else
            {
                this.m_currentDB.AddQuery("CONFLICTS", "WCOUNT", "CONFLENUM", "", 0L, "1W", "1W", "NO COMMENT");
                this.m_currentDB.ActivateQuery("WCOUNT");
                this.m_currentDB.MoveTop();
                // The skip call below needs the index handle of the active selection to move along
                // that index.
                conflictIndexHandle = this.m_currentDB.GetCurrentSelectedIndexHandle;
                try
                {
                    // m_ConflictPosition holds the 1-based position given by Warnings.Item or LItem, not a
                    // warning code. If it does not parse, conflictPosition stays 1 and the first row is used.
                    // Example: a position of 5 skips 4 rows past the top.
                    conflictPosition = Convert.ToInt32(this.m_ConflictPosition);
                }
                catch (Exception)
                {
                }
                // Skips position minus one rows from the top, so position 1 stays on the first
                // row.
                this.m_currentDB.AdsSkipToPos(conflictIndexHandle, conflictPosition - 1);
            }
        }
    }
}
namespace SolnoMex.Classes.Inner_Object
{
    /// <summary>
    /// Conflict collection: hands out Warning objects bound to its own database reference and
    /// reports the number of rows in the WCOUNT selection.
    /// </summary>
    [Guid("69a8aef5-867f-4a97-a6a5-1fb5884dea21")]
    [ComVisible(true)]
    public class Warnings : IWarnings
    {
        private DbClass m_currentDB;

        internal DbClass CurrentDB
        {
            get
            {
                return this.m_currentDB;
            }
            set
            {
                this.m_currentDB = value;
            }
        }

        /// <summary>
        /// Creates a new Warning on each call, sharing this collection's DbClass; nothing is
        /// cached, so two calls with the same Range give separate objects that read the same row.
        /// </summary>
        public Warning Item(int Range)
        {
            Warning warning = new Warning();
            warning.CurrentDB = this.CurrentDB;
            warning.Param = Range.ToString();
            // Setting Code is what fixes the row position; the Param assignment above does not
            // affect positioning.
            warning.Code = Range.ToString();
            return warning;
        }

        /// <summary>
        /// Runs the same query as Warning positioning and returns its record count, or -1 without a
        /// database; valid Range values for Item run from 1 to this count.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                    return -1;
                }
                this.m_currentDB.AddQuery("CONFLICTS", "WCOUNT", "CONFLENUM", "", 0L, "1W", "1W", "NO COMMENT");
                this.m_currentDB.ActivateQuery("WCOUNT");
                return this.m_currentDB.SelectionRecCount;
            }
        }

        /// <summary>
        /// Behaves exactly as Item, including the Code assignment that fixes the position.
        /// </summary>
        public Warning LItem(int Range)
        {
            Warning warning = new Warning();
            warning.CurrentDB = this.CurrentDB;
            warning.Param = Range.ToString();
            warning.Code = Range.ToString();
            return warning;
        }

        /// <summary>
        /// Same query and count as Count, returned as a long.
        /// </summary>
        public long LCount
        {
            get
            {
                if (this.m_currentDB == null)
                {
                    ObdalinObject64.Log.Error = "No database object";
                    return -1L;
                }
                this.m_currentDB.AddQuery("CONFLICTS", "WCOUNT", "CONFLENUM", "", 0L, "1W", "1W", "NO COMMENT");
                this.m_currentDB.ActivateQuery("WCOUNT");
                return this.m_currentDB.SelectionRecCount;
            }
        }
    }
}
