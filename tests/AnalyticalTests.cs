/*
 * Checks the analytical side of the API on the sample dossier: cumulative balances by plan,
 * section and account bounds, last period, year and debit or credit side, and plans crossed with
 * another plan's sections. It also checks the category, section, account and period lists, the
 * analytical parameters, section field values and the plan list export to a worksheet. Each test
 * starts from a fresh Install.Open. Filters are positional strings, and an empty string leaves a
 * bound open. The export test supplies an Excel Application through ExcelApp, changes Options and
 * the active language, and reads failures back through LastErrorMessage.
 */
using System.Linq;
using Microsoft.Office.Interop.Excel;
using SolnoMex;
using Xunit;

namespace SolnoMex.Tests
{
    /// <summary>Analytical jobs on the sample (make_sample.py ENTRIES): 2024 is open, ANT amounts in euro.</summary>
    public class AnalyticalTests
    {
        [Fact]
        public void BalancesOfPlansAndSections()
        {
            // BalanceCum takes the plan, the last period, then optional section and account
            // bounds; plan 1 gives 1220 + 3000 - 4500 = -280.
            Analyticals a = Install.Open().AnalyticalTrans;
            // 2024 up to period 12: ADMIN 1300 - 80, PROD 3000, VENTE -4500; plan 2: P01 -2500, P02 1000 - 2000
            Assert.Equal(-280m, a.BalanceCum("1", "12"));
            Assert.Equal(1220m, a.BalanceCum("1", "12", "ADMIN", "ADMIN"));
            // Plan 2 gives -2500 + 1000 - 2000 = -3500.
            Assert.Equal(-3500m, a.BalanceCum("2", "12"));
            // plan 1 entries crossed with plan 2 sections P01..P02: VENTE -500 -2500 -1500, PROD +1000
            Assert.Equal(-3500m, a.BalanceCum2("1", "12", "", "", "", "", 0, "2", "P01", "P02"));
            // BalancePerEx reaches the same -3500 with the crossing plan and its section bounds
            // placed before its integer argument.
            Assert.Equal(-3500m, a.BalancePerEx("1", "12", "", "", "", "", "2", "P01", "P02", 1));
        }

        [Fact]
        public void BalanceRangesPeriodsTypesAndTotals()
        {
            Analyticals a = Install.Open().AnalyticalTrans;
            // Section bounds compare as text, so P to VENTE takes PROD and VENTE: 3000 - 4500 =
            // -1500.
            Assert.Equal(-1500m, a.BalanceCum("1", "12", "P", "VENTE"));                       // PROD + VENTE
            Assert.Equal(20m, a.BalanceCum("1", "12", "ADMIN", "ADMIN", "612000", "612000"));  // -80 + 100
            Assert.Equal(1120m, a.BalanceCum("1", "03", "ADMIN", "ADMIN"));                    // periods 01..03
            // The integer argument 1 adds the previous year: 2280 + 1220 = 3500.
            Assert.Equal(3500m, a.BalanceCum("1", "12", "ADMIN", "ADMIN", "", "", 1));         // 2023 2280 + 2024 1220
            // The D and C sides split ADMIN into 1300 of debits and -80 of credits, which together
            // give the 1220 above.
            Assert.Equal(1300m, a.BalanceCum("1", "12", "ADMIN", "ADMIN", "", "", 0, "D"));
            Assert.Equal(-80m, a.BalanceCum("1", "12", "ADMIN", "ADMIN", "", "", 0, "C"));
            Assert.Equal(-2500m, a.BalanceCum2("1", "12", "", "", "", "", 0, "2", "P01", "P01"));
            // The 2024 crossing of -3500 plus -5300 from 2023 gives -8800.
            Assert.Equal(-8800m, a.BalanceCum2("1", "12", "", "", "", "", 1, "2", "P01", "P02")); // 2023 -5300
            // Split by side, the crossing is 1000 of PROD debits and -4500 of VENTE credits, net
            // -3500.
            Assert.Equal(1000m, a.BalancePerEx("1", "12", "", "", "", "", "2", "P01", "P02", 1, "D"));
            Assert.Equal(-4500m, a.BalancePerEx("1", "12", "", "", "", "", "2", "P01", "P02", 1, "C"));
        }

        [Fact]
        public void CategoriesSectionsAccountsAndPeriods()
        {
            Analyticals a = Install.Open().AnalyticalTrans;
            // The lists come back padded, so each value is trimmed before comparing.
            Assert.Equal(new[] { "DIR", "IND" }, a.EnumCategory.Select(s => s.Trim()));
            Assert.Equal(new[] { "ADMIN", "PROD", "VENTE" }, a.FromWichNumber("1").Select(s => s.Trim()));
            Assert.Equal(new[] { "P01", "P02" }, a.FromWichNumber("2").Select(s => s.Trim()));
            string[] accounts = a.FromWichAccount();
            Assert.Equal(13, accounts.Length);
            Assert.Equal("700000", accounts.Last().Trim());
            // FromPeriods has 14 labels: the opening period at index 0, twelve months, and the
            // closing period at 13.
            string[] periods = a.FromPeriods;
            Assert.Equal(14, periods.Length);
            Assert.Equal(new[] { "Rép 2024", "Mar 2024", "Clô 2024" }, new[] { periods[0], periods[3], periods[13] });
            // PeriodRange accepts these labels and stores period numbers; unknown labels reset it
            // to 1000.
            a.PeriodRange = "Mar 2024,Mai 2024";
            Assert.Equal("03,05", a.PeriodRange);
            a.PeriodRange = "Xyz,Abc";
            Assert.Equal("1000", a.PeriodRange);
        }

        [Fact]
        public void AnalyticalParametersWithoutModule()
        {
            SocParamAnalytical p = Install.Open().Analytical;
            Assert.False(p.IsInstalled());   // ISANA=1 but no analytical module registered
            Assert.Equal(2, p.SectionsCount);
            // SectionName is 1-based and returns an empty string past SectionsCount.
            Assert.Equal(new[] { "Centre de coût", "Projet", "" }, new[] { p.SectionName(1), p.SectionName(2), p.SectionName(3) });
            Assert.Equal("AT", p.SectionType(2));
            p.LoginSucceeded = 1;            // password right, user id wrong
            Assert.False(p.IsInstalled());
        }

        [Fact]
        public void SectionFieldValues()
        {
            Analyticals a = Install.Open().AnalyticalTrans;
            // A section code asked for under another plan yields empty field values rather than an
            // exception.
            Assert.Equal("Production", a.WichSectionPlan("1", "PROD").fieldvalue("NAME1").Trim());
            Assert.Equal("DIR", a.WichSectionPlan("2", "P02").fieldvalue("category").Trim());
            Assert.Equal("", a.WichSectionPlan("1", "P02").fieldvalue("NAME1").Trim());
            // Totals such as TOTDEB2 come back as strings.
            Assert.Equal("1300", a.WichSectionPlan("1", "ADMIN").fieldvalue("TOTDEB2"));
            // FieldS is 1-based, so the lookup by name runs from 1 to Count.
            Assert.Equal("Numeric", Enumerable.Range(1, a.FieldS.Count).Select(i => a.FieldS.Item(i)).First(f => f.Name == "LINEORDER").GetFieldType);
        }

        [Fact]
        public void ExportsThroughTheExcelStandIn()
        {
            ObdalinObject64 api = Install.Open();
            Analyticals a = api.AnalyticalTrans;
            // The list is written into the given Application; NewSheet and ENGLISH decide where it
            // goes and the language of its headings and sheet name.
            var xl = new Application();
            a.ExcelApp = xl;
            api.Options.NewSheet = true;
            api.ActiveLanguage = LanguageDll.ENGLISH;
            a.ExportListeOfAnalyticalPlan2(1, "", "", "DIR");
            var ws = (Worksheet)xl.ActiveSheet;
            // Joins the trimmed texts of columns A to D of one row with pipes, so an empty row
            // reads |||.
            string Row(int r) => string.Join("|", Enumerable.Range(1, 4).Select(c => ((string)ws.Cells[r, c].FormulaArray).Trim()));
            Assert.StartsWith("Cost accounts list to ", ws.Name);
            // Rows 1 and 2 hold the dossier name and book year, row 4 the headings, then only the
            // DIR sections of plan 1, with row 7 empty after them.
            Assert.Equal("Dossier Démo Comptabilité SPRL|||", Row(1));
            Assert.Equal("Bookyear 2024|||", Row(2));
            Assert.Equal("Section|Referency|Name|Category", Row(4));
            Assert.Equal("Centre de coût|PROD|Production|DIR", Row(5));
            Assert.Equal("Centre de coût|VENTE|Service des ventes|DIR", Row(6));
            Assert.Equal("|||", Row(7));
            api.ActiveLanguage = LanguageDll.FRANCAIS;   // a second list, its long French title cut to 31 characters
            a.ExportListeOfAnalyticalPlan2(1, "", "", "DIR");
            // The longer French title is cut to fit the sheet name, leaving three two-digit groups
            // at its end.
            Assert.Matches(@"^Liste des comptes anal \d\d \d\d \d\d$", ((Worksheet)xl.ActiveSheet).Name);
            // The threaded exports get the stand-in and stop at their first control (their cells need COM).
            a.Options = null;
            Analytical item = a.Item("ADMIN,VENTE");
            item.DeterminePlan = 1;
            item.ExportXL();
            Assert.Equal("No option object", api.LastErrorMessage());
            ObdalinObject64.Log.Error = "";
            item.ExportBalAna2("00", "12", "");
            Assert.Equal("No option object", api.LastErrorMessage());
        }
    }
}
