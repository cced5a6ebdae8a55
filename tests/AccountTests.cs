/*
 * Checks the account, customer, supplier and reference-table readers and the transaction sums of
 * the SolnoMex API against the sample dossier, covering field values, counts, balances, period
 * parsing and Excel exports. Each test opens its own ObdalinObject64 through Install.Open and ends
 * with CloseDossier. Properties such as WithInvisible, OnlyBooked, YearTransaction, PeriodRange,
 * WithMatched, CalcSum, ExcelApp and Options are set on a collection before its Item call, which
 * reads them. Export failures land in the static ObdalinObject64.Log.Error, so tests clear it
 * first and, for some exports, poll it afterwards.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using SolnoMex;
using Xunit;

namespace SolnoMex.Tests
{
    /// <summary>Accounts, customers, suppliers, reference tables, transactions and their exports on the sample dossier.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Turns a cell or field value into a trimmed string, so padded values compare with plain
        /// literals; Convert.ToString gives an empty string for null.
        /// </summary>
        static string S(object o) { return Convert.ToString(o).Trim(); }

        [Fact]
        public void ReadsAccountsCustomersAndSuppliers()
        {
            ObdalinObject64 api = Install.Open();
            Assert.Equal("Banque", api.Accounts.Item("550000").fieldvalue("NAME11").Trim());
            // The customer record is read only after a later Item call on Accounts, which checks
            // that a Compte keeps its own row instead of reading whichever table is current.
            Compte customer = api.Customers.Item("C002");
            api.Accounts.Item("550000");                          // another table becomes current
            Assert.Equal("Martin Électricité", customer.fieldvalue("NAME1").Trim());
            Assert.Equal("Antwerpen", api.Suppliers.Item("F002").fieldvalue("CITY").Trim());
            // FieldS positions start at 1, and the first field of the customer table is NUMBER.
            Assert.Equal("NUMBER", api.Customers.FieldS.Item(1).Name);

            // Each list is loaded before it is counted or indexed; GetAccount takes 1-based
            // positions, so index 1 gives the first account 100000 and customer index 3 gives
            // C003.
            api.Accounts.LoadAllAccount();
            api.Customers.LoadAllAccount();
            api.Suppliers.LoadAllAccount();
            Assert.Equal(13, api.Accounts.GetAccountsNumber());
            Assert.Equal("100000", api.Accounts.GetAccount(1).Number);
            Assert.Equal(3, api.Customers.GetAccountsNumber());       // C004 is deleted
            Assert.Equal("C003", api.Customers.GetAccount(3).Number);
            Assert.Equal(2, api.Suppliers.GetAccountsNumber());

            // A "from,to" key positions on the first matching account in the range, so the
            // invisible 499000 is passed over until WithInvisible is set.
            Assert.Equal("550000", api.Accounts.Item("499000,550000").fieldvalue("NUMBER").Trim());   // 499000 is invisible
            api.Accounts.WithInvisible = true;
            Assert.Equal("499000", api.Accounts.Item("499000,550000").fieldvalue("NUMBER").Trim());
            // OnlyBooked also skips accounts without entries in the year, so the range starting at
            // 100000 lands on 400000.
            api.Accounts.OnlyBooked = true;                       // 100000 and 140000 have no 2024 entry
            Assert.Equal("400000", api.Accounts.Item("100000,550000").fieldvalue("NUMBER").Trim());
            api.CloseDossier();
        }

        [Fact]
        public void ReadsReferenceTables()
        {
            ObdalinObject64 api = Install.Open();
            Tables t = api.Tables;
            // Each tuple holds a reference table, a code to look up, a field and the value
            // expected there; the loop checks all twelve tables in one pass.
            var rows = new (TablesUser table, string code, string field, string value)[]
            {
                (t.ZipCode, "4000", "CITY", "Liège"), (t.Countries, "FR", "NAME", "France"),
                (t.Civilities, "SA", "TDESC", "Société anonyme"), (t.Languages, "N", "TDESC", "Néerlandais"),
                (t.PayCodes, "60J", "TDESC", "60 jours date facture"), (t.MoneyRates, "USD", "NAME", "Dollar US"),
                (t.Diaries, "BNK", "DBKDESC", "Banque"), (t.CatAccountGen, "RES", "TDESC", "Comptes de résultats"),
                (t.CatCustomer, "UE", "TDESC", "Clients Union européenne"), (t.CatSupplier, "GEN", "TDESC", "Frais généraux"),
                (t.CatAnalytique, "IND", "TDESC", "Sections indirectes"), (t.CatAssets, "MAT", "TDESC", "Matériel"),
            };
            foreach (var r in rows)
                Assert.Equal(r.value, r.table.Item(r.code).fieldvalue(r.field).Trim());
            // A range key on a reference table returns the first code found in it; for civilities
            // A to M that is BV.
            Assert.Equal("BV", t.Civilities.Item("A,M").fieldvalue("TID").Trim());
            api.CloseDossier();
        }

        [Fact]
        public void SumsTransactions()
        {
            ObdalinObject64 api = Install.Open();
            // Bookyear items are indexed from 1; item 2 of the sample is 2024.
            Assert.Equal("2024", api.Bookyear.Item(2).ShortName);
            AccountTransactions at = api.AccountTrans;
            // Year and period range are set before any Item call because the sums below are taken
            // over them; 00 to 99 spans every period of the year.
            at.YearTransaction = "2024";
            at.PeriodRange = "00,99";
            // 550000: 2024 entries 5808.00 debit, 3563.00 credit, plus the 2023 balance 14605.00
            Assert.Equal(16850m, at.Item("550000,550000").Balance());
            // The "D" side keeps debits only: 14605 brought forward plus 5808 gives 20413, while
            // "C" returns the 3563 of credits as a negative amount.
            Assert.Equal(20413m, at.Item("550000,550000").Balance("D"));
            Assert.Equal(-3563m, at.Item("550000,550000").Balance("C"));
            // WichAccount selects one account by number, and its net BalanceCur agrees with
            // Balance under the same year and range.
            Assert.Equal(16850m, at.WichAccount("550000", 0).BalanceCur());
            Assert.Equal(-10168m, at.WichAccount("550000", 0).BalanceCur("C"));    // credits 3563 in 2024 and 6605 in 2023
            Assert.Equal("Banque", S(at.Item("550000").fieldvalue("NAME11")));
            // Backslashes are turned into forward slashes so File.Exists also works where the
            // backslash is not a path separator.
            Assert.True(File.Exists(at.GetPathOfactFile.Replace('\\', '/')));
            // FastBalance is compared only after PrecCalcACT returns true, and it must reproduce
            // the full Balance of 16850.
            Assert.True(at.PrecCalcACT(1));
            Assert.Equal(16850m, at.Item("550000,550000").FastBalance());
            at.PeriodRange = "Jan 2024,Jun 2024";                 // no balance brought forward
            // Month labels with a year are translated into period numbers, and the new range
            // leaves out period 00, so only the 2245 moved from January to June counts.
            Assert.Equal("01,06", at.PeriodRange);
            Assert.Equal(2245m, at.Item("550000,550000").Balance());
            Assert.True(at.ValidatePeriod("Juillet"));                     // a full month name
            at.PeriodRange = "20,21";                                     // no period 20
            // An invalid range does not keep the previous value but resets PeriodRange to 1000.
            Assert.Equal("1000", at.PeriodRange);

            AccountTransactions ct = api.CustomerTrans;
            ct.YearTransaction = "2024";
            ct.PeriodRange = "00,99";
            Assert.Equal(4840m, ct.Item("C001,C001").Balance());                   // 4840 - 3630 + 3630 from 2023
            Assert.Equal(4840m, ct.WichAccount("C001", 1).BalanceCur());
            // fieldvalue returns the raw double here, not a string; WithMatched changes which
            // entries the item lists, so the first row's amount moves from 4840 to the matched
            // -3630.
            Assert.Equal(4840.0, ct.Item("C001,C001").fieldvalue("AMOUNTEUR"));    // the matched payment is left out
            ct.WithMatched = true;
            Assert.Equal(-3630.0, ct.Item("C001,C001").fieldvalue("AMOUNTEUR"));
            Assert.Equal(-4000m, ct.Item("C001,7").TurnoverAcc);                  // sales lines of C001 on 7...
            // Turnover adds the VAT bases of customers C001 to C003 as a positive figure, while
            // the supplier turnover below comes out negative.
            Assert.Equal(4500m, ct.Item("C001,C003").Turnover);                   // VAT bases 4000 + 0 + 500

            AccountTransactions st = api.SupplierTrans;
            st.YearTransaction = "2024";
            st.PeriodRange = "01,12";
            // The range 01 to 12 excludes period 00, so nothing brought forward enters this
            // supplier balance.
            Assert.Equal(-968m, st.Item("F001,F002").Balance());                  // -1210 + 242
            Assert.Equal(-1100m, st.Item("F001,F002").Turnover);
            api.CloseDossier();
        }

        [Fact]
        public void ExportsStopWithoutExcel()
        {
            ObdalinObject64 api = Install.Open();
            // Clears the shared static error, runs one export, then polls up to 100 times at 50 ms
            // (about five seconds) for a report; with no Excel application set, each export must
            // log No excel object.
            void Logs(System.Action export)
            {
                ObdalinObject64.Log.Error = "";
                export();
                for (int i = 0; i < 100 && ObdalinObject64.Log.Error == ""; i++) Thread.Sleep(50);
                Assert.Equal("No excel object", ObdalinObject64.Log.Error);
            }
            // The account list takes a numeric range, while customers and suppliers take the
            // alphabetic range A to Z.
            foreach (Comptes list in new[] { api.Accounts, api.Customers, api.Suppliers })
                Logs(() => list.Item(list == api.Accounts ? "400000,499999" : "A,Z").ExportXL2("doc"));
            Logs(() => api.Accounts.Item("400000,499999").ExportXL());
            Logs(() => api.Tables.Civilities.Item("A,M").ExportXL2("doc"));
            api.AccountTrans.YearTransaction = "2024";
            // CalcSum set on the collection is carried into the item it creates, as nCalcSum
            // shows.
            api.AccountTrans.CalcSum = true;
            AccountTransaction t = api.AccountTrans.Item("550000,550000");
            Assert.True(t.nCalcSum);
            Logs(() => t.ExportXL2("doc"));
            Logs(() => t.ExportXL());
            Logs(() => t.ExportExcelWithReport2("doc"));

            // The ClearSheet option: a table item clears the active sheet of the Excel it was given.
            var excel = new Application { SheetsInNewWorkbook = 3 };
            // Writing into B2 of the active sheet gives ResetSheet something to clear; the cell is
            // checked after any exception, so clearing has to happen before the point that throws.
            excel.Workbooks.Add();
            Range cell = ((Worksheet)excel.ActiveSheet).Cells[2, 2];
            cell.FormulaArray = "old";
            api.Tables.ZipCode.ExcelApp = excel;
            try { api.Tables.ZipCode.Item("1000").ResetSheet(); }
            catch (ArgumentException) { }                       // Mono: ReleaseComObject of a non-COM object
            Assert.Equal("", cell.FormulaArray);
            // The same check runs for a table item and an account item, each with a fresh
            // one-sheet workbook that both collections share through ExcelApp.
            foreach (System.Action reset in new System.Action[] { () => api.Tables.ZipCode.Item("1000").ResetSheet(), () => api.Accounts.Item("550000").ResetSheet() })
            {
                excel = new Application { SheetsInNewWorkbook = 1 };    // a workbook of one sheet is cleared too
                excel.Workbooks.Add();
                cell = ((Worksheet)excel.ActiveSheet).Cells[2, 2];
                cell.FormulaArray = "old";
                api.Tables.ZipCode.ExcelApp = api.Accounts.ExcelApp = excel;
                try { reset(); }
                catch (ArgumentException) { }
                Assert.Equal("", cell.FormulaArray);
            }

            // Exports into a stub Excel stop at their first ReleaseComObject (Mono); the worker reports it.
            api.Options.ClearSheet = false;
            // With ClearSheet and WithTitle off, existing cells stay and the data starts at the
            // selected cell without title rows.
            api.Options.WithTitle = false;
            excel = new Application { SheetsInNewWorkbook = 3 };
            excel.Workbooks.Add();
            Worksheet sheet = (Worksheet)excel.ActiveSheet;
            sheet.Cells[1, 1].FormulaArray = "keep";
            sheet.Cells[1, 3].Select();                           // export from column C
            ObdalinObject64.Log.Error = "";
            api.AccountTrans.ExcelApp = excel;
            // Nothing is polled here: the export writes the diary code BNK into C1 before failing,
            // and A1 keeps its value because clearing is off.
            api.AccountTrans.Item("550000,550000").ExportXL2("doc");
            Assert.NotEqual("", ObdalinObject64.Log.Error);
            Assert.Equal("keep", sheet.Cells[1, 1].FormulaArray);
            Assert.Equal("BNK", S(sheet.Cells[1, 3].FormulaArray));
            ObdalinObject64.Log.Error = "";
            api.Accounts.ExcelApp = excel;
            api.Accounts.Item("400000,499999").ExportXL2("doc");
            Assert.NotEqual("", ObdalinObject64.Log.Error);
            api.CloseDossier();
        }

        [Fact]
        public void HidesConfidentialAmounts()
        {
            // Logs in as a restricted user, so confidential amounts come back as strings of
            // asterisks whose length differs by method: ten for Balance and FastBalance, nine for
            // BalanceCur.
            ObdalinObject64 api = Install.Open("CLERK", "CLERK2024");
            AccountTransactions at = api.AccountTrans;
            at.YearTransaction = "2024";
            at.PeriodRange = "00,99";
            Assert.Equal("**********", at.Item("600000,699999").Balance());     // 620000 is secret
            Assert.Equal("**********", at.Item("620000,620000").FastBalance());
            Assert.Equal("*********", at.WichAccount("620000", 0).BalanceCur());
            // A non-confidential account in the same session still yields the plain decimal.
            Assert.Equal(16850m, at.Item("550000,550000").Balance());

            // Exports into a stub Excel stop after their first row (Mono: ReleaseComObject).
            api.Options.ClearSheet = false;
            api.Options.WithTitle = false;
            var excel = new Application { SheetsInNewWorkbook = 3 };
            excel.Workbooks.Add();
            at.ExcelApp = excel;
            AccountTransaction t = at.Item("620000,620000");
            t.ExportXL2("doc");
            Range cells = ((Worksheet)excel.ActiveSheet).Cells;
            // With WithTitle off, the first exported entry lands on row 1, and its masked amount
            // cell holds thirteen asterisks.
            Assert.Equal("*************", cells[1, 10].FormulaArray);              // AMOUNTEUR
            Assert.Equal("Salaires premier trimestre", S(t.fieldvalue("COMMENT"))); // LIST still holds the entries
            ObdalinObject64.Log.Error = "";
            // This report export logs asynchronously, so the test waits for Log.Error before
            // reading row 1.
            at.Item("604000,604000").ExportExcelWithReport2("doc");
            for (int i = 0; i < 100 && ObdalinObject64.Log.Error == ""; i++) Thread.Sleep(50);
            Assert.Equal("ACH", S(cells[1, 1].FormulaArray));                       // from the active column A
            // Unknown month names and quarter labels are both rejected and reset the range to
            // 1000.
            at.PeriodRange = "Xyz,Abc";
            Assert.Equal("1000", at.PeriodRange);
            at.PeriodRange = "Q1,Q2";
            Assert.Equal("1000", at.PeriodRange);
            api.CloseDossier();
        }

        [Fact]
        public void FastBalanceCountsTheClosingPeriod()
        {
            // Opens book year 2023, whose closing period holds an entry; after PrecCalcACT,
            // FastBalance must include that entry to equal Balance.
            ObdalinObject64 api = Install.Open(bookyear: "2023");
            AccountTransactions at = api.AccountTrans;
            at.YearTransaction = "2023";
            at.PeriodRange = "00,99";
            Assert.Equal(280m, at.Item("612000,612000").Balance());              // 200 in May, 80 in the closing period
            Assert.True(at.PrecCalcACT(1));
            Assert.Equal(280m, at.Item("612000,612000").FastBalance());
            api.CloseDossier();
        }
    }
}
