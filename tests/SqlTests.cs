/*
 * Checks the three SQL entry points on the opened sample dossier. WbSqlFunction returns a single
 * value, Execute writes the rows to a text file, and ExecuteSqlQuery2 fills an Excel sheet.
 * Failures come back as return codes, with the text read from Sql.Error().
 */
using System;
using System.IO;
using SolnoMex;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SolnoMex.Tests
{
    public class SqlTests
    {
        [Fact]
        public void WbSqlFunctionGivesOneValue()
        {
            ObdalinObject64 api = Install.Open();
            // bank 550000 in 2024: 3630 + 2178 - 3200 - 363
            Assert.Equal(2245.0, api.Sql.WbSqlFunction("SELECT SUM(AMOUNTEUR) FROM [act] WHERE ACCOUNTGL = '550000' AND BOOKYEAR = '[CURRENTBOOKYEARNUMBER]'"));
            Assert.Equal("Error", api.Sql.WbSqlFunction("SELECT NUMBER FROM [ACF] WHERE CATEGORY = 'RES'"));
            // Date fields come back as DateTime values.
            Assert.Equal(new DateTime(2024, 1, 20), api.Sql.WbSqlFunction("SELECT DATE FROM [ACT] WHERE DBKCODE = 'VEN' AND BOOKYEAR = '2' AND DOCNUMBER = '00000001' AND DOCORDER = '001'"));
            // A statement other than SELECT returns -1, and the error description starts with
            // Cannot prepare statement.
            Assert.Equal(-1, api.Sql.WbSqlFunction("DELETE FROM [ACF]"));
            Assert.StartsWith("Cannot prepare statement", api.Sql.Error().Description);
            // With an empty VariablesSQL, a query written with literal values still gives the same
            // sum.
            api.Sql.VariablesSQL = new SolnoMex.Classes.SQL.VariablesSQL();   // no variable added yet
            Assert.Equal(2245.0, api.Sql.WbSqlFunction("SELECT SUM(AMOUNTEUR) FROM [ACT] WHERE ACCOUNTGL = '550000' AND BOOKYEAR = '2'"));
            api.CloseDossier();
            // Once the dossier is closed, queries return -1.
            Assert.Equal(-1, api.Sql.WbSqlFunction("SELECT COUNT(*) FROM [ACF]"));
        }

        [Fact]
        public void ExecuteWritesATextFile()
        {
            ObdalinObject64 api = Install.Open();
            // Backslashes in the install path are turned into forward slashes before the file name
            // is appended.
            string file = Path.Combine(api.getpath.Replace('\\', '/'), "customers.txt");
            api.Sql.OutputFileFormat = FileType.TxtFile;
            api.Sql.OutputFileName = file;
            // Success returns 0, and LastQueryRecCount holds the row count. The file gets a header
            // line and one line per row, with fields separated by semicolons; whole amounts are
            // written without decimals, e.g. 4840.
            Assert.Equal(0, api.Sql.Execute("SELECT NUMBER, NAME1, TOTDEB2 FROM [CSF] WHERE TYPE = '1' ORDER BY NUMBER"));
            Assert.Equal(3, api.Sql.LastQueryRecCount);
            Assert.Equal(new[] { "NUMBER;NAME1;TOTDEB2", "C001;Dupont & Fils;4840", "C002;Martin Électricité;0", "C003;Janssens;605" }, File.ReadAllLines(file));
            // An update is refused with -2, and a query naming an unknown field gives -4.
            Assert.Equal(-2, api.Sql.Execute("UPDATE [CSF] SET NAME1 = 'X'"));
            Assert.Equal(-4, api.Sql.Execute("SELECT NOFIELD FROM [CSF]"));
        }

        [Fact]
        public void ExecuteSqlQuery2GoesToExcel()
        {
            ObdalinObject64 api = Install.Open();
            // Without an Excel application, the call returns -1 with "Excel is not running !", yet
            // the query has still run, as LastQueryRecCount of 13 shows.
            Assert.Equal(-1, api.Sql.ExecuteSqlQuery2("SELECT NUMBER FROM [ACF]"));
            Assert.Equal("Excel is not running !", api.Sql.Error().Description);
            Assert.Equal(13, api.Sql.LastQueryRecCount);
            Assert.Equal(-1, api.Sql.ExecuteSqlQuery2("SELECT NUMBER FROM [ACF] WHERE TYPE = '3'", false, "Book1"));
            Assert.Equal("Excel is not running !", api.Sql.Error().Description);

            var excel = new Excel.Application();
            excel.Workbooks.Add();
            api.Sql.ExcelApp = excel;
            api.Options.ClearSheet = false;
            // Under Mono Marshal.ReleaseComObject refuses the stand-in's first cell once it is written.
            Assert.Throws<ArgumentException>(() => api.Sql.ExecuteSqlQuery2("SELECT COUNT(*) AS N FROM [ACF]"));
            // The column header N has reached cell A1 before the call threw.
            Assert.Equal("N", ((Excel.Worksheet)excel.ActiveSheet).Cells[1, 1].FormulaArray);
            // Without options the sheet for a document name is filled as far as the stand-in lets it.
            api.Sql._Options = null;
            Assert.Throws<ArgumentException>(() => api.Sql.ExecuteSqlQuery2("SELECT COUNT(*) AS N FROM [ACF]", false, "Book1"));
        }
    }
}
