/*
 * Covers the session lifecycle of ObdalinObject64 on a fresh sample install. It checks
 * initialisation, login, the dossier list, opening a dossier and book year, the refusal codes,
 * access rights, captions and the log file. Several tests first edit the install's users.dbf,
 * PARAM table, INI file or registry, so that the API takes a given branch. The expected call order
 * is Init, Login, OpenDossier, then OpenBookYear, and calling out of order yields the
 * NotInitialized or LoginMustBeDone codes checked here.
 */
using System.IO;
using System.Linq;
using DbEngine;
using Microsoft.Win32;
using SolnoMex;
using SolnoMex.Tools;
using Xunit;

namespace SolnoMex.Tests
{
    public class SessionTests
    {
        [Fact]
        public void InitLoginAndDossierList()
        {
            var install = new Install();
            DbfTable users = DbfTable.Open(Path.Combine(install.Dir, "users.dbf"));
            foreach (string name in new[] { "SYSTEM", "ADMIN" })   // an archived copy of DEMO
            {
                // SYSTEM's row carries the archive's folder as PATH, while ADMIN's row carries a
                // 40-character value instead of a folder.
                int rec = users.Append();
                users.SetValue(rec, users.FieldIndex("NAME"), name);
                users.SetValue(rec, users.FieldIndex("CODESOC"), "DEMO-2022");
                users.SetValue(rec, users.FieldIndex("PATH"), name == "SYSTEM" ? install.Dir + "/data/DEMO-2022" : "1" + new string('0', 39));
            }
            int usersRow = users.Append();                        // the users-and-groups entry, never a dossier
            users.SetValue(usersRow, users.FieldIndex("NAME"), "ADMIN");
            users.SetValue(usersRow, users.FieldIndex("CODESOC"), "USERS");
            users.Save();
            File.WriteAllText(Path.Combine(install.Dir, "data", "DEMO", "DEMO_param.dbf"), "");   // DEMO's folder checked for a local copy
            // Snapshot of the temp folder, used later to check that listing dossiers leaves no new
            // tmp*.tmp file behind.
            string[] tempFiles = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp");
            using (RegistryKey older = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obdalin\Obdalin\7.12"))   // an older version, installed elsewhere
                older.SetValue("ObdalinPath", install.Dir + "-7.12");
            var api = new ObdalinObject64();
            // Login before Init is refused with NotInitialized.
            Assert.Equal(LoginReturnValue.NotInitialized, api.Login("ADMIN", "ADMIN2024"));
            InitializationReturnValue init = api.Init();
            // The 7.12 key is deleted before the Init result is asserted, so a failing assert
            // cannot leave it in the registry for later tests.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Obdalin\Obdalin\7.12");
            Assert.Equal(InitializationReturnValue.Succeeded, init);
            Assert.Equal(InitializationReturnValue.Succeeded, api.InitLocal());
            // The lower-case password is accepted, so the password check ignores case.
            Assert.Equal(LoginReturnValue.Succeeded, api.Login("ADMIN", "admin2024"));
            Assert.False(api.User.IsAdministrator());                 // rights are read at OpenDossier
            // By default only DEMO is listed; the archive rows and the USERS row are left out.
            Assert.Equal(new[] { "DEMO" }, api.Companies.GetCompanyListSorted().Select(c => c.Trim()));
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Except(tempFiles));
            api.Companies.ShowArchivedBookyears = true;
            // ShowArchivedBookyears adds DEMO-2022 but still never the USERS row.
            Assert.Equal(new[] { "DEMO", "DEMO-2022" }, api.Companies.GetCompanyListSorted().Select(c => c.Trim()));
            Assert.Equal("DBF stand-in", api.Version);
        }

        [Fact]
        public void OpenDossierRefusals()
        {
            var install = new Install();
            var api = new ObdalinObject64();
            api.Init();
            // Without Login, OpenDossier answers LoginMustBeDone.
            Assert.Equal(DossierReturnValue.LoginMustBeDone, api.OpenDossier("DEMO"));
            api.Login("ADMIN", "WRONG");
            // Login takes the wrong password without complaint; the refusal comes at OpenDossier,
            // with the text available from LastErrorMessage.
            Assert.Equal(DossierReturnValue.UserPasswordFailed, api.OpenDossier("DEMO"));
            Assert.Equal("Bad password", api.LastErrorMessage());
            api.Login("ADMIN", "ADMIN2024");
            Assert.Equal(DossierReturnValue.PathNotAvailable, api.OpenDossier("NONE"));
            string ini = Path.Combine(install.Dir, "ObdaLin.ini");
            // Replacing the serial line in ObdaLin.ini with a quoted value that begins with a
            // space makes OpenDossier report DemoVersion.
            File.WriteAllText(ini, File.ReadAllText(ini).Replace("Serial=50000001", "Serial=\" 0000001\""));
            Assert.Equal(DossierReturnValue.DemoVersion, api.OpenDossier("DEMO"));
        }

        [Fact]
        public void OpensTheDossierAndItsBookYear()
        {
            ObdalinObject64 api = Install.Open();
            // Open used book year 2024, yet Item(1) is 2023, the first of the two years, with 14
            // periods.
            Bookyear year = api.Param.BookYears.Item(1);
            Assert.Equal(2, api.Param.BookYears.Count);
            Assert.Equal("2023", year.ShortName);
            Assert.Equal(14, year.getPeriodsCount);
            Assert.Equal("Jan 2023", year.getPeriod(1).Name.Trim());
            Assert.True(api.IsFullAccess());
            // Opening the dossier leaves WbSql.cdx in the install folder, and its text holds the
            // IDUNIQUE tag.
            string cdx = File.ReadAllText(api.getpath + "WbSql.cdx");
            Assert.Contains("IDUNIQUE", cdx);
            // Bracketed names such as [CENTRALREPORTACCOUNT] are replaced by dossier variables
            // before the query runs.
            Assert.Equal("140000", api.Sql.WbSqlFunction("SELECT NUMBER FROM [ACF] WHERE NUMBER = '[CENTRALREPORTACCOUNT]'").ToString().Trim());
            FieldDef number = Enumerable.Range(1, api.Accounts.FieldS.Count).Select(i => api.Accounts.FieldS.Item(i)).First(f => f.Name == "NUMBER");
            Assert.Equal("Numéro", number.Caption);
            Assert.Equal("Projet", api.Accounts.FieldS.Item(api.Accounts.FieldS.Count).Caption);   // the last GL zone, ZONANA2
            api.CloseDossier();
            Assert.False(api.Param.IsFolderOpen);

            // 2024 closed: only 2023 is listed, and 2024's periods are read by its number
            DbfTable param = DbfTable.Open(api.getpath + "data/DEMO/DEMO_PARAM.DBF");
            // Sets VALUE to CLOSED on the PARAM row whose ID is BOOKYEAR2.STATUS.
            param.SetValue(Enumerable.Range(1, param.RecordCount).First(r => ((string)param.GetValue(r, param.FieldIndex("ID"))).Trim() == "BOOKYEAR2.STATUS"), param.FieldIndex("VALUE"), "CLOSED");
            param.Save();
            api.OpenDossier("DEMO");
            // OpenBookYear still succeeds for the closed 2024, although BookYears now lists only
            // 2023.
            Assert.Equal(BookYearReturnValue.Succeeded, api.OpenBookYear("2024"));
            Assert.Equal(1, api.Param.BookYears.Count);
            api.AccountTrans.PeriodRange = "Jan 2024,Jun 2024";                    // no YearTransaction: the current year
            // PeriodRange takes period names and stores them as two-digit period numbers joined by
            // a comma.
            Assert.Equal("01,06", api.AccountTrans.PeriodRange);
            // ValidatePeriod accepts both the month name and the period number.
            Assert.True(api.AccountTrans.ValidatePeriod("Jun"));
            Assert.True(api.AccountTrans.ValidatePeriod("06"));
            api.CloseDossier();
        }

        [Fact]
        public void ClerkHasNoFullAccessAndEnglishCaptions()
        {
            // CLERK opens 2023 and sees English captions where ADMIN sees French ones, so captions
            // follow the user's language.
            ObdalinObject64 api = Install.Open("CLERK", "CLERK2024", "2023");
            Assert.False(api.IsFullAccess());
            Assert.Equal("Number", Enumerable.Range(1, api.Accounts.FieldS.Count).Select(i => api.Accounts.FieldS.Item(i)).First(f => f.Name == "NUMBER").Caption);
        }

        [Fact]
        public void InitLogModeWritesItsLogFile()
        {
            var install = new Install();
            var api = new ObdalinObject64();
            api.Init();
            // With all five log switches on, the failed OpenDossier on an unknown dossier writes
            // its message into solnomexlog.xml in the install folder.
            api.InitLogMode(true, true, true, true, true);
            api.Login("ADMIN", "ADMIN2024");
            api.OpenDossier("NONE");
            string log = File.ReadAllText(Path.Combine(install.Dir, "solnomexlog.xml"));
            Assert.Contains("Cannot find path", log);
            api.InitLogMode();
        }
    }
}
