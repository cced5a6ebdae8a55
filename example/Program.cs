/*
 * Runs the add-in's sequence of calls against the SolnoMex API from the command line and prints
 * each result. It initializes, logs in, lists the dossiers and opens the given dossier. It then
 * lists its book years, opens the given book year and loads field definitions. Finally it reads
 * one account's name and balance, runs an SQL count and closes the dossier.
 */
using System;
using SolnoMex;

/// <summary>
///     PLAYS THE HOST (THE EXCEL ADD-IN): Example USER PASSWORD DOSSIER BOOKYEAR ACCOUNT
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        // Fewer than five arguments print the usage and exit with code 2.
        if (args.Length < 5)
        {
            Console.WriteLine("usage: Example USER PASSWORD DOSSIER BOOKYEAR ACCOUNT");
            return 2;
        }
        // The add-in creates SolnoMex.ObdalinObject64 and calls it through its COM interface.
        IObdalinObject64 api = new ObdalinObject64();
        Console.WriteLine("Init: " + api.Init());
        Console.WriteLine("Login: " + api.Login(args[0], args[1]));
        // A null list is replaced by an empty array, so string.Join prints nothing.
        Console.WriteLine("Dossiers: " + string.Join(", ", api.Companies.GetCompanyListSorted() ?? new string[0]));
        Console.WriteLine("OpenDossier: " + api.OpenDossier(args[2]));
        // Book years are indexed from 1 through Count inclusive.
        for (int i = 1; i <= api.Param.BookYears.Count; i++)
        {
            Bookyear year = api.Param.BookYears.Item(i);
            Console.WriteLine("Book year " + year.ShortName + ": " + year.LongName + ", " + year.getPeriodsCount + " periods");
        }
        Console.WriteLine("OpenBookYear: " + api.OpenBookYear(args[3]));
        api.LoadFieldDefs();
        Console.WriteLine("Account " + args[4] + ": " + api.Accounts.Item(args[4]).fieldvalue("NAME11"));
        api.AccountTrans.YearTransaction = args[3];
        api.AccountTrans.PeriodRange = "00,99";
        // The transaction key is the account number twice, joined by a comma: account 400000 gives
        // "400000,400000".
        Console.WriteLine("Balance: " + api.AccountTrans.Item(args[4] + "," + args[4]).Balance(""));
        Console.WriteLine("SQL count of accounts: " + api.Sql.WbSqlFunction("SELECT COUNT(*) FROM [ACF]"));
        api.CloseDossier();
        return 0;
    }
}
