// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): a plain in-memory model of
// the application, its workbooks, worksheets, windows, ranges and cells (values, formulas, formats,
// comments), with only the members the code calls. Workbooks.Open cannot read files: it opens an
// empty workbook named after the file. Formulas are kept as text and not calculated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135 }
    public enum XlHAlign { xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlLineStyle { xlContinuous = 1 }
    public enum XlBorderWeight { xlThin = 2 }
    public enum XlReferenceStyle { xlA1 = 1 }
    public enum XlSortOrder { xlAscending = 1 }
    public enum XlYesNoGuess { xlNo = 2 }
    public enum XlSortOrientation { xlSortColumns = 1 }
    public enum XlSortMethod { xlPinYin = 1 }
    public enum XlSortDataOption { xlSortNormal = 0 }
    public enum Constants { xlBoth = 1, xlAutomatic = -4105 }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }
        public AddIns AddIns { get; } = new AddIns();
        public AddIns AddIns2 { get; } = new AddIns();
        public bool ScreenUpdating { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public int SheetsInNewWorkbook { get; set; } = 1;
        public Workbook ActiveWorkbook => Workbooks.Active;
        public Window ActiveWindow => ActiveWorkbook?.Window;
        public object ActiveSheet => ActiveWorkbook?.Active;
        public Range ActiveCell => ActiveWorkbook?.Active.ActiveCell;
        public object Selection => ActiveWorkbook?.Active.Selection;
        public Sheets Sheets => ActiveWorkbook.Sheets;
    }

    /// <summary>
    /// In this stub both add-in collections are always empty, so Count is 0 and the indexer always
    /// throws. In Excel they list the add-ins known to the application.
    /// </summary>
    public class AddIns
    {
        readonly List<AddIn> items = new List<AddIn>();

        internal AddIns()
        {
        }

        public int Count => items.Count;
        public AddIn this[int Index] => items[Index - 1];
    }

    public class AddIn
    {
        internal AddIn()
        {
        }

        public string Name { get; }
        public bool IsOpen { get; }
    }

    public class Workbooks
    {
        readonly Application application;
        readonly List<Workbook> books = new List<Workbook>();
        int created;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        internal Workbook Active { get; set; }

        public int Count => books.Count;
        public Workbook this[int Index] => books[Index - 1];

        /// <summary>
        /// The Template argument is ignored, and nothing is returned. Excel's Workbooks.Add returns
        /// the new Workbook and can base it on a template file.
        /// </summary>
        public void Add(object Template = null)
        {
            Add("Book" + ++created, application.SheetsInNewWorkbook);
        }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            return Add(Filename.Substring(Filename.LastIndexOfAny(new[] { '\\', '/' }) + 1), 1);
        }

        Workbook Add(string name, int sheetCount)
        {
            var book = new Workbook(this, name, sheetCount);
            books.Add(book);
            Active = book;
            return book;
        }
    }

    public class Workbook
    {
        readonly Workbooks workbooks;

        internal Workbook(Workbooks workbooks, string name, int sheetCount)
        {
            this.workbooks = workbooks;
            Name = name;
            Window = new Window(this);
            Sheets = new Sheets(this, sheetCount);
        }

        internal Worksheet Active { get; set; }
        internal Window Window { get; }

        public string Name { get; }
        public Sheets Sheets { get; }

        public void Activate()
        {
            workbooks.Active = this;
        }
    }

    public class Sheets
    {
        readonly Workbook book;
        readonly List<Worksheet> sheets = new List<Worksheet>();
        int created;

        internal Sheets(Workbook book, int sheetCount)
        {
            this.book = book;
            for (int i = 0; i < sheetCount; i++)
                sheets.Add(new Worksheet(book, "Sheet" + ++created));
            book.Active = sheets[0];
        }

        public int Count => sheets.Count;

        /// <summary>
        /// Before, After, Count and Type are all ignored. One sheet is always inserted ahead of the
        /// active sheet and then activated. Excel places the sheet where Before or After says and
        /// adds Count sheets.
        /// </summary>
        public void Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var sheet = new Worksheet(book, "Sheet" + ++created);
            sheets.Insert(sheets.IndexOf(book.Active), sheet);
            book.Active = sheet;
        }
    }

    public class Window
    {
        readonly Workbook book;

        internal Window(Workbook book)
        {
            this.book = book;
        }

        public object ActiveSheet => book.Active;
        public Range ActiveCell => book.Active.ActiveCell;
        public int ScrollRow { get; set; } = 1;
        public int ScrollColumn { get; set; } = 1;
    }

    public interface _Worksheet
    {
        Worksheet.RangeIndexer Range { get; }
        void Select(object Replace);
    }

    public class Worksheet : _Worksheet
    {
        internal const int RowCount = 1048576;
        internal const int ColumnCount = 16384;

        readonly Workbook book;
        readonly Dictionary<int, Cell> columnFormats = new Dictionary<int, Cell>();

        internal Worksheet(Workbook book, string name)
        {
            this.book = book;
            Name = name;
            Range = new RangeIndexer(this);
            ActiveCell = Selection = new Range(this, 1, 1, 1, 1);
        }

        internal Dictionary<(int Row, int Column), Cell> Map { get; } = new Dictionary<(int Row, int Column), Cell>();
        internal Range ActiveCell { get; set; }
        internal Range Selection { get; set; }

        public string Name { get; set; }
        public Range Cells => new Range(this, 1, 1, RowCount, ColumnCount);
        public Range Columns => new Range(this, 1, 1, RowCount, ColumnCount, true);
        public RangeIndexer Range { get; }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range first = Cell1 as Range ?? Parse((string)Cell1);
            Range last = Cell2 == null ? first : Cell2 as Range ?? Parse((string)Cell2);
            return new Range(this, Math.Min(first.Top, last.Top), Math.Min(first.Left, last.Left),
                Math.Max(first.Bottom, last.Bottom), Math.Max(first.Right, last.Right));
        }

        public void Select(object Replace = null)
        {
            book.Active = this;
            book.Activate();
        }

        internal Cell Find(int row, int column)
        {
            if (Map.TryGetValue((row, column), out var cell) || columnFormats.TryGetValue(column, out cell))
                return cell;
            return null;
        }

        internal Cell Get(int row, int column)
        {
            if (!Map.TryGetValue((row, column), out var cell))
                Map[(row, column)] = cell = columnFormats.TryGetValue(column, out var format) ? format.Copy() : new Cell();
            return cell;
        }

        internal Cell ColumnFormat(int column)
        {
            if (!columnFormats.TryGetValue(column, out var format))
                columnFormats[column] = format = new Cell();
            return format;
        }

        Range Parse(string address)
        {
            var match = Regex.Match(address.Trim(), @"^\$?([A-Za-z]{1,3})\$?(\d+)(?::\$?([A-Za-z]{1,3})\$?(\d+))?$");
            if (!match.Success)
                throw new COMException("Invalid cell reference: " + address);
            int row = int.Parse(match.Groups[2].Value), column = ColumnNumber(match.Groups[1].Value);
            if (!match.Groups[3].Success)
                return new Range(this, row, column, row, column);
            return new Range(this, row, column, int.Parse(match.Groups[4].Value), ColumnNumber(match.Groups[3].Value));
        }

        static int ColumnNumber(string letters)
        {
            return letters.ToUpperInvariant().Aggregate(0, (n, letter) => n * 26 + letter - 'A' + 1);
        }

        public class RangeIndexer
        {
            readonly Worksheet sheet;

            internal RangeIndexer(Worksheet sheet)
            {
                this.sheet = sheet;
            }

            public Range this[object Cell1, object Cell2 = null] => sheet.get_Range(Cell1, Cell2);
        }
    }

    internal sealed class Cell
    {
        internal static readonly Cell Blank = new Cell();

        public object Value;
        public string Formula;
        public string NumberFormat = "General";
        public XlHAlign HorizontalAlignment;
        public bool WrapText;
        public bool UseStandardHeight;
        public int ColorIndex;
        public Constants Pattern;
        public Constants PatternColorIndex;
        public int BorderColorIndex;
        public XlLineStyle LineStyle;
        public XlBorderWeight Weight;
        public Comment Comment;

        public Cell Copy()
        {
            return (Cell)MemberwiseClone();
        }
    }

    public class Range
    {
        readonly Worksheet sheet;
        readonly bool columns;

        internal Range(Worksheet sheet, int top, int left, int bottom, int right, bool columns = false)
        {
            this.sheet = sheet;
            this.columns = columns;
            Top = Math.Min(top, bottom);
            Left = Math.Min(left, right);
            Bottom = Math.Max(top, bottom);
            Right = Math.Max(left, right);
        }

        internal int Top { get; }
        internal int Left { get; }
        internal int Bottom { get; }
        internal int Right { get; }

        public int Row => Top;
        public int Column => Left;
        public Range Item => this;
        public Range Columns => new Range(sheet, Top, Left, Bottom, Right, true);
        public Range EntireColumn => new Range(sheet, 1, Left, Worksheet.RowCount, Right);

        [IndexerName("_Default")]
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                if (columns)
                {
                    int column = Left + Convert.ToInt32(RowIndex) - 1;
                    return new Range(sheet, Top, column, Bottom, column);
                }
                int row = Top + Convert.ToInt32(RowIndex) - 1, col = Left + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(sheet, row, col, row, col);
            }
        }

        public dynamic FormulaArray
        {
            get => Read().Formula ?? Convert.ToString(Read().Value, CultureInfo.InvariantCulture);
            set => SetFormula((object)value);
        }

        /// <summary>
        /// The text is stored exactly as given, and the FormulaArray getter returns it unchanged.
        /// Excel converts between R1C1 and A1 notation when reading a formula through the other
        /// property.
        /// </summary>
        public string FormulaR1C1
        {
            get => Read().Formula ?? Convert.ToString(Read().Value, CultureInfo.InvariantCulture);
            set => SetFormula(value);
        }

        public string NumberFormat
        {
            get => Read().NumberFormat;
            set => Format(cell => cell.NumberFormat = value);
        }

        public XlHAlign HorizontalAlignment
        {
            get => Read().HorizontalAlignment;
            set => Format(cell => cell.HorizontalAlignment = value);
        }

        public bool WrapText
        {
            get => Read().WrapText;
            set => Format(cell => cell.WrapText = value);
        }

        public bool UseStandardHeight
        {
            get => Read().UseStandardHeight;
            set => Format(cell => cell.UseStandardHeight = value);
        }

        public Style Style
        {
            get => new Style(NumberFormat);
            set => NumberFormat = value.NumberFormat;
        }

        public Interior Interior => new Interior(this);
        public Borders Borders => new Borders(this);
        public Comment Comment => Read().Comment;

        /// <summary>
        /// The same one-dimensional array is written across every row. Cells beyond the array's
        /// length are left unchanged here, whereas Excel fills them with #N/A.
        /// </summary>
        public void set_Value(object RangeValueDataType, object value)
        {
            var array = value as Array;
            for (int row = Top; row <= Bottom; row++)
                for (int column = Left; column <= Right; column++)
                {
                    if (array != null && column - Left >= array.Length)
                        continue;
                    var cell = sheet.Get(row, column);
                    cell.Value = array == null ? value : array.GetValue(array.GetLowerBound(0) + column - Left);
                    cell.Formula = null;
                }
        }

        public void AddComment()
        {
            var cell = sheet.Get(Top, Left);
            if (cell.Comment != null)
                throw new COMException("The cell already has a comment.");
            cell.Comment = new Comment();
        }

        public void ClearContents()
        {
            foreach (var cell in Existing())
            {
                cell.Value = null;
                cell.Formula = null;
            }
        }

        public void ClearComments()
        {
            foreach (var cell in Existing())
                cell.Comment = null;
        }

        /// <summary>
        /// Does nothing in this stub. Excel resizes the columns to fit their contents.
        /// </summary>
        public void AutoFit()
        {
        }

        public void Select()
        {
            sheet.Selection = this;
            var active = sheet.ActiveCell;
            if (active.Top < Top || active.Top > Bottom || active.Left < Left || active.Left > Right)
                sheet.ActiveCell = new Range(sheet, Top, Left, Top, Left);
        }

        /// <summary>
        /// External and RelativeTo are ignored, so no workbook or sheet prefix is ever added. Excel
        /// adds that prefix when External is true.
        /// </summary>
        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle,
            object External, object RelativeTo)
        {
            return get_AddressLocal(RowAbsolute, ColumnAbsolute, ReferenceStyle);
        }

        public string get_AddressLocal(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle)
        {
            string row = RowAbsolute as bool? == false ? "" : "$", column = ColumnAbsolute as bool? == false ? "" : "$";
            string first = column + ColumnName(Left) + row + Top, last = column + ColumnName(Right) + row + Bottom;
            return first == last ? first : first + ":" + last;
        }

        /// <summary>
        /// Only Key1 is used, and the sort is always ascending. Order1, Key2, Key3, Header and
        /// MatchCase are ignored here, while Excel honours them. The order is numbers, then text,
        /// then logicals, then blanks.
        /// </summary>
        public void Sort(object Key1, XlSortOrder Order1, object Key2, object Type, XlSortOrder Order2, object Key3,
            XlSortOrder Order3, XlYesNoGuess Header, object OrderCustom, object MatchCase, XlSortOrientation Orientation,
            XlSortMethod SortMethod, XlSortDataOption DataOption1, XlSortDataOption DataOption2, XlSortDataOption DataOption3)
        {
            int key = ((Range)Key1).Left - Left;
            var rows = new List<Cell[]>();
            for (int row = Top; row <= Bottom; row++)
            {
                var cells = new Cell[Right - Left + 1];
                for (int column = Left; column <= Right; column++)
                    if (sheet.Map.TryGetValue((row, column), out cells[column - Left]))
                        sheet.Map.Remove((row, column));
                rows.Add(cells);
            }
            int target = Top;
            foreach (var cells in rows.OrderBy(cells => cells[key]?.Value, Comparer<object>.Create(CompareValues)).ToList())
            {
                for (int i = 0; i < cells.Length; i++)
                    if (cells[i] != null)
                        sheet.Map[(target, Left + i)] = cells[i];
                target++;
            }
        }

        /// <summary>
        /// Getters built on this method read only the top-left cell of the range. Excel returns
        /// null when the cells of the range differ in that format.
        /// </summary>
        internal Cell Read()
        {
            return sheet.Find(Top, Left) ?? Cell.Blank;
        }

        internal void Format(Action<Cell> set)
        {
            if (Top == 1 && Bottom == Worksheet.RowCount)
            {
                for (int column = Left; column <= Right; column++)
                    set(sheet.ColumnFormat(column));
                foreach (var cell in Existing())
                    set(cell);
            }
            else
            {
                for (int row = Top; row <= Bottom; row++)
                    for (int column = Left; column <= Right; column++)
                        set(sheet.Get(row, column));
            }
        }

        void SetFormula(object value)
        {
            bool formula = value is string text && text.StartsWith("=");
            for (int row = Top; row <= Bottom; row++)
                for (int column = Left; column <= Right; column++)
                {
                    var cell = sheet.Get(row, column);
                    cell.Formula = formula ? (string)value : null;
                    cell.Value = formula ? null : value;
                }
        }

        List<Cell> Existing()
        {
            return sheet.Map.Where(p => p.Key.Row >= Top && p.Key.Row <= Bottom && p.Key.Column >= Left && p.Key.Column <= Right)
                .Select(p => p.Value).ToList();
        }

        static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        static int CompareValues(object a, object b)
        {
            int rankA = Rank(a), rankB = Rank(b);
            if (rankA != rankB)
                return rankA.CompareTo(rankB);
            switch (rankA)
            {
                case 0:
                    return Number(a).CompareTo(Number(b));
                case 1:
                    return string.Compare((string)a, (string)b, StringComparison.CurrentCultureIgnoreCase);
                case 2:
                    return ((bool)a).CompareTo((bool)b);
                default:
                    return 0;
            }
        }

        static int Rank(object value)
        {
            if (value == null || value is DBNull || value as string == "")
                return 3;
            return value is string ? 1 : value is bool ? 2 : 0;
        }

        static double Number(object value)
        {
            return value is DateTime date ? date.ToOADate() : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }

    public class Interior
    {
        readonly Range range;

        internal Interior(Range range)
        {
            this.range = range;
        }

        public int ColorIndex
        {
            get => range.Read().ColorIndex;
            set => range.Format(cell => cell.ColorIndex = value);
        }

        public Constants Pattern
        {
            get => range.Read().Pattern;
            set => range.Format(cell => cell.Pattern = value);
        }

        public Constants PatternColorIndex
        {
            get => range.Read().PatternColorIndex;
            set => range.Format(cell => cell.PatternColorIndex = value);
        }
    }

    public class Borders
    {
        readonly Range range;

        internal Borders(Range range)
        {
            this.range = range;
        }

        public int ColorIndex
        {
            get => range.Read().BorderColorIndex;
            set => range.Format(cell => cell.BorderColorIndex = value);
        }

        public XlLineStyle LineStyle
        {
            get => range.Read().LineStyle;
            set => range.Format(cell => cell.LineStyle = value);
        }

        public XlBorderWeight Weight
        {
            get => range.Read().Weight;
            set => range.Format(cell => cell.Weight = value);
        }
    }

    public class Style
    {
        internal Style(string numberFormat)
        {
            NumberFormat = numberFormat;
        }

        public string NumberFormat { get; set; }
    }

    public class Comment
    {
        string text = "";

        internal Comment()
        {
        }

        /// <summary>
        /// Start and Overwrite are ignored, so a given text always replaces the whole comment.
        /// Excel can insert the text at Start without overwriting.
        /// </summary>
        public string Text(object Text = null, object Start = null, object Overwrite = null)
        {
            if (Text is string value)
                text = value;
            return text;
        }
    }
}
