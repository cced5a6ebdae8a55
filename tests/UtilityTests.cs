/*
 * Covers the helper objects of the library. These are saved SQL queries, the tree of tables,
 * variables and functions with their comments, Options kept in the registry, language switching,
 * the clipboard setter and import conflict resolution. Tests that need a dossier start from
 * Install.Open. OptionsSavedAndLoaded, PutInClipBoard and ImportConflictResolution instead build
 * ObdalinObject64 directly, without a dossier.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SolnoMex;
using SolnoMex.Classes.Inner_Object;
using SolnoMex.Enumerations;
using Xunit;
using ComboBox = Microsoft.Vbe.Interop.Forms.ComboBox;

namespace SolnoMex.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void SavedQueries()
        {
            WbApiUtilities u = Install.Open().Utilities;
            var combo = new ComboBox();
            // The sample starts with two saved queries, which are listed into the combo box.
            Assert.True(u.LoadExistingQuery(combo));
            Assert.Equal(2, combo.ListCount);
            // Forty OR terms push the query beyond 510 characters, so saving and reading back a
            // long text is covered.
            string query = "SELECT NUMBER FROM [ACF] WHERE " + string.Join(" OR ", Enumerable.Range(100, 40).Select(i => "NUMBER = '" + i + "000'"));
            Assert.True(query.Length > 510);
            Assert.True(u.SaveNewQuery("Bank", query));
            // An unknown name gives an empty string.
            Assert.Equal("", u.SeekSelectedQuery("Other"));
            // Names match regardless of case: SaveNewQuery refuses "bank" once "Bank" exists, and
            // SaveExistingQuery accepts "BANK".
            Assert.False(u.SaveNewQuery("bank", "SELECT 1"));
            Assert.Equal(query, u.SeekSelectedQuery("bank").TrimEnd());
            // SaveExistingQuery fails for a name that was never saved.
            Assert.False(u.SaveExistingQuery("Other", "SELECT 3"));
            Assert.True(u.SaveExistingQuery("BANK", "SELECT 2"));
            Assert.Equal("SELECT 2", u.SeekSelectedQuery("Bank").TrimEnd());
            Assert.True(u.LoadExistingQuery(combo));
            Assert.Equal(3, combo.ListCount);
            Assert.True(u.DeleteQuery("bank"));
            Assert.Equal("", u.SeekSelectedQuery("Bank"));
            u.LoadExistingQuery(combo);
            Assert.Equal(2, combo.ListCount);
        }

        [Fact]
        public void TreeViewOfTablesVariablesAndFunctions()
        {
            ObdalinObject64 api = Install.Open();
            TreeViewOject tree = api.Utilities.FillTreeView;
            // ADMIN's tree has three root nodes, with captions in French.
            Assert.Equal(new[] { "Fichiers", "Variables", "Fonctions" }, Enumerable.Range(0, 3).Select(i => tree.getChild(i).Text));
            // Nodes are looked up by key, first TABLE and then the table code. Field nodes are
            // keyed by table code plus position, e.g. ACF2 is NUMBER, and their text shows name,
            // type and length.
            TreeViewOject acf = tree.getChild("TABLE").getChild("ACF");
            Assert.Equal(33, acf.GetChildCount());
            Assert.Equal("NUMBER(C,8)", acf.getChild("ACF2").Text);
            Assert.Equal(9, tree.getChild("TABLE").getChild("DBK").GetChildCount());
            Assert.Equal("DOCTYPE(C,1)", tree.getChild("TABLE").getChild("ACT").getChild("ACT1").Text);
            // GetFieldCommentForTreeView takes the node text and the texts of its parents, with
            // the table code in parentheses, and returns the field caption. A root text that does
            // not match, such as Files, gives an empty string.
            Assert.Equal("Localité", api.Utilities.GetFieldCommentForTreeView("CITY(C,30)", new[] { "", "Clients(CSF)", "Fichiers" }));
            Assert.Null(tree.getChild("TABLE").getChild("ANF"));   // ISANA=1 but no analytical module registered
            // Variable nodes show name=value.
            Assert.Equal("CentralReportAccount=140000", tree.getChild("STRING").getChild("CPTCENTRAL").Text);
            Assert.Equal("Numéro", api.Utilities.GetFieldCommentForTreeView("NUMBER(C,8)", new[] { "", "Comptes généraux(ACF)", "Fichiers" }));
            Assert.Equal("Compte général de report", api.Utilities.GetFieldCommentForTreeView("CentralReportAccount=140000", new[] { "", "Variables" }));
            Assert.Equal("Returns the absolute value of a numeric.", api.Utilities.GetFieldCommentForTreeView("ABS(num)", new[] { "", "Mathématiques", "Fonctions" }));
            Assert.Equal("", api.Utilities.GetFieldCommentForTreeView("NUMBER(C,8)", new[] { "", "Comptes généraux(ACF)", "Files" }));
        }

        [Fact]
        public void OptionsSavedAndLoaded()
        {
            Options o = new ObdalinObject64().Options;
            o.NewSheet = true; o.WithTitle = false; o.ClearSheet = false; o.Lang("NL");
            // Save stores the values; LoadDefault reads them back and overwrites the changes made
            // after saving.
            o.Save();
            o.NewSheet = false; o.WithTitle = true; o.ClearSheet = true;
            o.LoadDefault();
            Assert.True(o.NewSheet);
            Assert.False(o.WithTitle);
            Assert.False(o.ClearSheet);
            Assert.Equal("NL", Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\ObdalinForOffice\Excel", "Langue", null));
            // Puts back NewSheet off, WithTitle and ClearSheet on, and EN, since the saved values
            // stay in the registry after the test.
            o.NewSheet = false; o.WithTitle = true; o.ClearSheet = true; o.Lang("EN");
            o.Save();
        }

        [Fact]
        public void LanguageOfTheUserAndActiveLanguage()
        {
            ObdalinObject64 api = Install.Open("CLERK", "CLERK2024");
            // CLERK's language code is E, so the tree shows English. Setting ActiveLanguage to
            // NEEDERLANS gives Dutch, while GERMAN gives the French text.
            Assert.Equal("E", api.User.GetLanguageOfCurrentUser("CLERK"));
            Assert.Equal("Files", api.Utilities.FillTreeView.getChild("TABLE").Text);
            api.ActiveLanguage = LanguageDll.NEEDERLANS;
            Assert.Equal("Bestanden", api.Utilities.FillTreeView.getChild("TABLE").Text);
            api.ActiveLanguage = LanguageDll.GERMAN;
            Assert.Equal("Fichiers", api.Utilities.FillTreeView.getChild("TABLE").Text);
        }

        [Fact]
        public void PutInClipBoard()
        {
            var api = new ObdalinObject64();
            api.PutInClipBoard = "2245.00";
            Assert.Equal("2245.00", Clipboard.GetText());
            // An empty string clears the clipboard, so no text remains.
            api.PutInClipBoard = "";
            Assert.False(Clipboard.ContainsText());
        }

        [Fact]
        public void ImportConflictResolution()
        {
            var api = new ObdalinObject64();
            // WbLanguage "E" selects the English text for the DOC_NUM code.
            ErrorCode error = new ErrorCodes { WbLanguage = "E" }.Item("DOC_NUM");
            Assert.Equal("There are already transactions for one of the imported periods", error.Description);
            Assert.Equal("wbReplace,wbIgnore,wbEraseAll", error.AllowableActions);
            error.SetResolution = TypeSolution.wbAccept;
            // wbAccept resolves to 0 and leaves no error message.
            Assert.Equal(0, error.GetResolution());
            Assert.Equal("", api.LastErrorMessage());
            // Accepted; without a database (VBA's ErrorCodes has none) nothing is written.
            error.SetResolution = TypeSolution.wbEraseAll;
            // wbEraseAll resolves to 6.
            Assert.Equal(6, error.GetResolution());
            Assert.Equal("No database Object", api.LastErrorMessage());
            // An unknown code gives an item with no allowable actions.
            Assert.Equal("", new ErrorCodes().Item("UNKNOWN").AllowableActions);
        }
    }
}
