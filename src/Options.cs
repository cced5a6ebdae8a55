/*
 * Holds sheet-output flags and a language code, persists them under a per-user registry key, and
 * prepares the active worksheet. Save writes each flag as "1" or "0" plus the language.
 * LoadDefault reads the three flags back through ToBoolean, falling back to a per-flag default.
 * EraseContentAndFormatSheet works on whatever sheet is active in the given Excel application and
 * ends with the previously active cell selected again.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;
using Microsoft.Win32;

namespace SolnoMex
{
    /// <summary>
    /// Exposed to COM with a fixed class ID.
    /// </summary>
    [Guid("c0c6c6dc-891e-45b1-a35c-95986e4395e1")]
    [ComVisible(true)]
    public class Options : IOptions
    {
        /// <summary>
        /// Defaults to false, matching the "0" fallback LoadDefault uses for IsNewSheet.
        /// </summary>
        private bool m_bNewSheet;

        public bool NewSheet
        {
            get { return m_bNewSheet; }
            set { m_bNewSheet = value; }
        }

        /// <summary>
        /// Defaults to true, matching LoadDefault's fallback for SheetRemove.
        /// </summary>
        private bool m_bClearSheet = true;

        public bool ClearSheet
        {
            get { return m_bClearSheet; }
            set { m_bClearSheet = value; }
        }

        private bool m_bWithTitle = true;

        public bool WithTitle
        {
            get { return m_bWithTitle; }
            set { m_bWithTitle = value; }
        }

        /// <summary>
        /// Changed only through Lang(string); Save writes it as Langue, and LoadDefault leaves it
        /// as it is.
        /// </summary>
        private string m_strLang = "EN";

        public Options()
        {

        }

        // <summary>
        /// return the curent lang
        /// </summary>
        /// <returns></returns>
        public string Lang()
        {
            return m_strLang;
        }

        // <summary>
        /// set the curent lang
        /// </summary>
        public void Lang(string strLang)
        {
            m_strLang = strLang;
        }

        /// <summary>
        /// Full key path for the static Registry.SetValue and GetValue calls, which take the hive
        /// name as part of the key; SetValue creates the key when it is missing.
        /// </summary>
        const string userRoot = "HKEY_CURRENT_USER";
        const string subkey = "Software\\VB and VBA Program Settings\\ObdalinForOffice\\Excel";
        const string keyName = userRoot + "\\" + subkey;

        /// <summary>
        /// Flags are stored as the strings "1" and "0", which ToBoolean reads back through its
        /// integer branch.
        /// </summary>
        public void Save()
        {
            Microsoft.Win32.Registry.SetValue(keyName, "WithTitle", (WithTitle ? "1" : "0"));
            Microsoft.Win32.Registry.SetValue(keyName, "IsNewSheet", (NewSheet ? "1" : "0"));
            Microsoft.Win32.Registry.SetValue(keyName, "SheetRemove", (ClearSheet ? "1" : "0"));
            Microsoft.Win32.Registry.SetValue(keyName, "Langue", m_strLang); 
        }

        public void LoadDefault()
        {
            // GetValue returns null when the key itself is missing and the supplied default when
            // only the value is missing, so both cases end at the same default.
            object oRegistryValue = Microsoft.Win32.Registry.GetValue(keyName, "IsNewSheet", "0");
            if (oRegistryValue == null)
            {
                NewSheet = false;
            }
            else
            {
                NewSheet = ToBoolean(oRegistryValue, false);
            }

            oRegistryValue = Microsoft.Win32.Registry.GetValue(keyName, "SheetRemove", "1");
            if (oRegistryValue == null)
            {
                ClearSheet = true;
            }
            else
            {
                ClearSheet = ToBoolean(oRegistryValue, true);
            }

            oRegistryValue = Microsoft.Win32.Registry.GetValue(keyName, "WithTitle", "1");
            if (oRegistryValue == null)
            {
                WithTitle = true;
            }
            else
            {
                WithTitle = ToBoolean(oRegistryValue, true);
            }
        }

        /// <summary>
        /// Tries "True"/"False" in any letter case first, then an integer where any nonzero value
        /// is true: "1" and "-5" give true, "0" gives false, and "yes" falls back to defaultValue.
        /// </summary>
        private static bool ToBoolean(object value, bool defaultValue)
        {
            string text = Convert.ToString(value).Trim();
            bool result;
            if (bool.TryParse(text, out result))
                return result;
            long number;
            if (long.TryParse(text, out number))
                return number != 0;
            return defaultValue;
        }

        /// <summary>
        /// Clears contents and comments of every cell on the active sheet, then resets row height,
        /// fill and borders, with alerts, screen updating and recalculation switched off during the
        /// work.
        /// </summary>
        public void EraseContentAndFormatSheet(Application ExcelApp)
        {
            Range activeCell;
            Microsoft.Office.Interop.Excel.Window excelWindow;

            ExcelApp.DisplayAlerts = false;
            ExcelApp.ScreenUpdating = false;
            ExcelApp.Calculation = XlCalculation.xlCalculationManual;

            activeCell = ExcelApp.ActiveCell;
            excelWindow = ExcelApp.ActiveWindow;

            string activeCellAddress;

            // Captured before the whole sheet is selected, so the original cell can be selected
            // again at the end.
            activeCellAddress = activeCell.get_AddressLocal(Type.Missing, Type.Missing, XlReferenceStyle.xlA1);

            Microsoft.Office.Interop.Excel.Worksheet sheetCurr;
            sheetCurr = (Microsoft.Office.Interop.Excel.Worksheet)excelWindow.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range range;
            range = sheetCurr.Cells;
            // Selecting all cells makes Selection the full sheet; ClearContents and ClearComments
            // keep cell formats, which the following lines overwrite.
            range.Select();

            Microsoft.Office.Interop.Excel.Range rangeSel;
            rangeSel = (Microsoft.Office.Interop.Excel.Range)ExcelApp.Selection;

            rangeSel.ClearContents();
            rangeSel.ClearComments();


            sheetCurr.Columns.UseStandardHeight = true;
            Microsoft.Office.Interop.Excel.Interior interior;
            interior = rangeSel.Interior;
            // Fill and border settings are applied to every cell, replacing earlier values of
            // those properties.
            interior.ColorIndex = 2;
            interior.Pattern = Constants.xlBoth;
            interior.PatternColorIndex = Constants.xlAutomatic;

            sheetCurr.Cells.Borders.ColorIndex = 15;
            sheetCurr.Cells.Borders.LineStyle = XlLineStyle.xlContinuous;
            sheetCurr.Cells.Borders.Weight = XlBorderWeight.xlThin;
            excelWindow.ScrollRow = 1;
            excelWindow.ScrollColumn = 1;

            sheetCurr.Range[activeCellAddress].Select();

            // Set to fixed values rather than restored, so a caller that had manual calculation
            // ends up with automatic.
            ExcelApp.DisplayAlerts = true;
            ExcelApp.ScreenUpdating = true;
            ExcelApp.Calculation = XlCalculation.xlCalculationAutomatic;

            // Releases the COM wrappers obtained above so their references to Excel objects are
            // dropped promptly.
            Marshal.ReleaseComObject(activeCell);
            activeCell = null;
            Marshal.ReleaseComObject(interior);
            interior = null;
            Marshal.ReleaseComObject(rangeSel);
            Marshal.ReleaseComObject(sheetCurr);
            sheetCurr = null;
            Marshal.ReleaseComObject(range);
            Marshal.ReleaseComObject(excelWindow);
            excelWindow = null;
        }

    }
}
