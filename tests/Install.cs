/*
 * Builds a fresh sample installation for each test and registers its folder as the installed
 * version. The sample script is run with python3 into a new temporary folder, and the path is
 * written under the version 8.0 key in HKLM. Since every install rewrites this machine-wide key,
 * parallel test runs are turned off for the assembly. Open adds the library's startup sequence on
 * top and asserts each step.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SolnoMex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolnoMex.Tests
{
    /// <summary>A fresh sample install (sample/make_sample.py) registered as the installed version.</summary>
    public sealed class Install
    {
        public readonly string Dir;

        public Install()
        {
            // Climbs from the test binary folder until it reaches the folder holding
            // sample/make_sample.py.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "sample", "make_sample.py"))) root = Path.GetDirectoryName(root);
            // A GUID in the folder name keeps each install apart, so edits made by one test stay
            // out of the next.
            Dir = Path.Combine(Path.GetTempPath(), "solnomex-" + Guid.NewGuid().ToString("N"));
            var python = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "sample", "make_sample.py") + "\" \"" + Dir + "\"") { UseShellExecute = false });
            python.WaitForExit();
            // A nonzero exit of the script fails the constructor at once.
            Assert.Equal(0, python.ExitCode);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obdalin\Obdalin\8.0"))
                key.SetValue("ObdalinPath", Dir);
        }

        /// <summary>The library as the add-in drives it: Init, Login, OpenDossier, OpenBookYear, LoadFieldDefs.</summary>
        public static ObdalinObject64 Open(string user = "ADMIN", string password = "ADMIN2024", string bookyear = "2024")
        {
            // The instance is not kept; only its folder and registry entry are needed by the calls
            // below.
            new Install();
            var api = new ObdalinObject64();
            Assert.Equal(InitializationReturnValue.Succeeded, api.Init());
            Assert.Equal(LoginReturnValue.Succeeded, api.Login(user, password));
            Assert.Equal(DossierReturnValue.Succeeded, api.OpenDossier("DEMO"));
            Assert.Equal(BookYearReturnValue.Succeeded, api.OpenBookYear(bookyear));
            api.LoadFieldDefs();
            return api;
        }
    }
}
