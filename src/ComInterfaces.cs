#pragma warning disable 1591

using System.Runtime.InteropServices;

namespace SolnoMex {
    [Guid("62e14e88-f342-4e3c-915c-c4b34d70a205")]
    [ComVisible(true)]
    public interface IAccountTransaction {
        string Number { get; }

        int Type { get; }

        string Range { set; }

        void ExportXL();

        void ExportXL2(string docname);

        void ExportExcelWithReport2(string docname);

        void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject);

        object fieldvalue(string FieldName);

        object fieldvalue(int FieldNum);

        void CancelOperation();

        bool IsThreadRunning();

        object Balance(string Total);

        object FastBalance(string Total);

        object BalanceCur(string Total);

        object TurnoverAcc { get; }

        object Turnover { get; }
    }
    
    [Guid("08579639-c25b-42dd-9c08-bfce8ab5d08f")]
    [ComVisible(true)]
    public interface IAccountTransactions {
        Fields FieldS { get; }

        string GetThePathofExisintFile { get; }

        bool WithMatched { get; set; }

        AccountTransaction Item(string rage);

        string YearTransaction { set; }

        int SortOrder { set; }

        string CategoryFilter { set; }

        bool CalcSum { set; }

        string GetPathOfactFile { get; }

        bool PrecCalcACT(byte TypeChoice, Microsoft.Vbe.Interop.Forms.TextBox CallbackObject);
    }
    
    [Guid("3f1922f9-40eb-40b0-bb94-69bfd043f869")]
    [ComVisible(true)]
    public interface IAnalytical {
        string Number { get; }

        int Type { get; }

        string Range { set; }

        void ExportXL();

        void ExportXL2(string docname);

        void ExportBalAna2(string Deb_per, string End_per, string docname);

        void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject);

        void InitializeCancel();

        int DeterminePlan { set; }

        string PeriodStart { set; }

        string periodEnd { set; }

        bool AllBookyear { set; }

        void CancelOperation();

        bool IsThreadRunning();
    }
    
    [Guid("8127b3d8-f43f-4e5b-a245-ff6f35054f17")]
    [ComVisible(true)]
    public interface IAnalyticals {
        Fields FieldS { get; }

        Analytical Item(string range);

        string[] EnumCategory { get; }

        string[] FromWichNumber(string tipe);

        string[] FromWichAccount();

        string[] FromPeriods { get; }

        void ExportListeOfAnalyticalPlan2(int SectionAna, string StartAccount = "", string EndAccount = "", string Category = "", string docname = "");

        string PeriodRange { get; set; }

        object BalanceCum(string PlanAna, string Periode, string StartAccount = "", string EndAccount = "", string StartAccountG = "", string EndAccountG = "", byte Typeofbal = 0, string Total = "");

        object BalanceCum2(string PlanAna, string Periode, string StartAccount = "", string EndAccount = "", string StartAccountG = "", string EndAccountG = "", byte Typeofbal = 0, string PlanAna2 = "", string StartAccount2 = "", string EndAccount2 = "");

        object BalancePerEx(string PlanAna, string Periode, string StartAccount = "", string EndAccount = "", string StartAccountG = "", string EndAccountG = "", string PlanAna2 = "", string StartAccount2 = "", string EndAccount2 = "", byte Typeofbal = 0, string Total = "");
    }
    
    [Guid("3f134d42-0a13-4b88-bab2-73839457e708")]
    [ComVisible(true)]
    public interface IBookYears {
        int Count { get; }

        Bookyear Item(int nIndex);
    }
    
    [Guid("6e12890d-9504-48e6-9ca8-30d33f99274a")]
    [ComVisible(true)]
    public interface IBookyear {
        string ShortName { get; set; }

        string LongName { get; set; }

        bool IsArchive { get; set; }

        int Num { get; set; }

        int getPeriodsCount { get; }

        Period getPeriod(int nIndex);
    }
    
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("14d6b22a-9db0-4fd4-9045-84d2dc56eef5")]
    [ComVisible(true)]
    public interface ICompte {
        string Number { get; }

        int AccountType { get; }

        string Range { set; }

        void ExportXL();

        void ExportXL2(string docname);

        void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject);

        void InitializeCancel();

        string fieldvalue(string FieldName);

        string fieldvalue(int FieldNum);

        void CancelOperation();

        bool IsThreadRunning();
    }
    
    [Guid("69114d27-5721-43cd-94fa-d458f3241d8f")]
    [ComVisible(true)]
    public interface IComptes {
        Fields FieldS { get; }

        bool OnlyBooked { get; set; }

        bool CalcSum { get; set; }

        bool WithInvisible { get; set; }

        int SortOrder { get; set; }

        Compte Item(string rage);

        void LoadAllAccount();

        Compte GetAccount(int nIndex);

        double GetAccountsNumber();

        void UnloadAllAccount();
    }
    
    [Guid("2ff97277-ac81-457a-b096-f8a0c1f06120")]
    [ComVisible(true)]
    public interface IDossiers {
        bool ShowArchivedBookyears { get; set; }

        string[] GetCompanyListSorted();
    }
    
    [Guid("2350db7a-9270-4295-91ae-6438234b15d7")]
    [ComVisible(true)]
    public interface IFieldDef {
        string Name { get; }

        string Caption { get; }

        bool Visible { get; set; }

        string Format { get; }

        string Expression { get; }

        string Decimals { get; }
    }
    
    [Guid("e409b202-c157-47c8-a6b5-ff965e5c361d")]
    [ComVisible(true)]
    public interface IFields {
        int Count { get; }

        FieldDef Item(int nIndex);
    }
    
    [Guid("512409c1-e214-4df9-bc1e-eda19608d7c3")]
    [ComVisible(true)]
    public interface IOptions {
        string Lang();

        void Lang(string strLang);

        bool NewSheet { get; set; }

        bool WithTitle { get; set; }

        bool ClearSheet { get; set; }
    }
    
    [Guid("0babdf43-a7d9-4387-b061-71132a5da917")]
    [ComVisible(true)]
    public interface IParam {
        BookYears BookYears { get; }

        bool IsAsset { get; }

        string PathName { get; }

        int CurrentBookYearNumBis(string ExName);

        string PathExcel { get; }

        bool IsFolderOpen { get; }
    }
    
    [Guid("6c5adbdd-43d7-43a1-983c-7cb5e66d22ba")]
    [ComVisible(true)]
    public interface IPeriod {
        string Name { get; }
    }
    
    [Guid("f8477dec-b2d3-460a-8d50-95b4dcc3b094")]
    [ComVisible(true)]
    public interface ISQLError {
        string Description { get; }

        void Clear();
    }
    
    [Guid("0c283c9b-4c41-414a-b587-c7beafe300f1")]
    [ComVisible(true)]
    public interface ISocParamAnalytical {
        bool IsInstalled();

        int SectionsCount { get; }

        string SectionType(int sectionnum);

        string SectionName(int sectionnum);
    }
    
    [Guid("aa5bfcf2-ece9-435d-8d34-4fba9d7c57cc")]
    [ComVisible(true)]
    public interface ISqlClass {
        SQLError Error();

        int ExecuteSqlQuery2(string QueryStatement, bool WithCallBack = false, string docname = "");

        void InitializeCallBack(Microsoft.Vbe.Interop.Forms.TextBox CallbackObject);

        object WbSqlFunction(string QueryStatement, bool WithCallBack = false);
    }
    
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("4d9992fc-8312-407e-aa66-8fa251bff034")]
    [ComVisible(true)]
    public interface ITableUser {
        string Number { get; }

        int Type { get; }

        string Range { set; }

        void ExportXL2(string docname);

        void CancelOperation();

        bool IsThreadRunning();
    }
    
    [Guid("1e6890a0-7272-4cea-8bb8-d9a27dc77300")]
    [ComVisible(true)]
    public interface ITables {
        TablesUser ZipCode { get; set; }

        TablesUser Countries { get; set; }

        TablesUser Civilities { get; set; }

        TablesUser Languages { get; set; }

        TablesUser PayCodes { get; set; }

        TablesUser MoneyRates { get; set; }

        TablesUser Diaries { get; set; }

        TablesUser CatAccountGen { get; set; }

        TablesUser CatCustomer { get; set; }

        TablesUser CatSupplier { get; set; }

        TablesUser CatAnalytique { get; set; }

        TablesUser CatAssets { get; set; }
    }
    
    [Guid("89411e27-e739-48d0-89ce-81c46a2d45bf")]
    [ComVisible(true)]
    public interface ITablesUser {
        int TableType { set; }

        int SortOrder { set; }
    }
    
    [Guid("d3486015-abfd-4d55-a823-fb2cb7ec771b")]
    [ComVisible(true)]
    public interface ITreeViewObject {
        string Selectedimage { get; }

        string Image { get; }

        string Text { get; }

        string Key { get; }

        string Relationship { get; }

        string Relative { get; }

        int GetChildCount();

        TreeViewOject getChildAtIndex(int nIndex);

        TreeViewOject getChild(string strWithKey);

        TreeViewOject getChildWithText(string strWithText);
    }
    
    [Guid("114d95cb-63a0-4eb1-994f-2f1f4893b4db")]
    [ComVisible(true)]
    public interface IUser {
        string GetLanguageOfCurrentUser(string strUser);
    }
    
    [Guid("7f6ed340-6a72-4192-9e49-0c2266a9e004")]
    [ComVisible(true)]
    public interface IWbApiUtilities {
        TreeViewOject FillTreeView { get; }

        bool SaveExistingQuery(string Id_query, string ID_statement);

        string SeekSelectedQuery(string Id_query);

        bool DeleteQuery(string Id_query);

        string GetFieldCommentForTreeView(string the_objNOd, string[] parentName);

        bool LoadExistingQuery(Microsoft.Vbe.Interop.Forms.ComboBox _combobox);

        bool SaveNewQuery(string Id_query, string ID_statement);
    }
    
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("25de6e2c-c810-4023-ae3e-63b25cc2559b")]
    [ComVisible(true)]
    public interface IObdalinObject64 {
        string LastErrorMessage();

        void InitLogMode(bool bSetDebug = false, bool bSetError = false, bool bSetWarning = false, bool bSetInfo = false, bool bSetFatal = false);

        void CloseDossier();

        InitializationReturnValue Init();

        InitializationReturnValue InitLocal();

        LoginReturnValue Login(string UserName, string Password, string Language = "");

        DossierReturnValue OpenDossier(string ShortName);

        BookYearReturnValue OpenBookYear(string bookyearshortname);

        Options Options { get; }

        BookYears Bookyear { get; }

        Dossiers Companies { get; }

        Param Param { get; }

        WbApiUtilities Utilities { get; }

        string setpath { set; }

        bool IsFullAccess();

        LanguageDll ActiveLanguage { set; }

        void LoadFieldDefs();

        SocParamAnalytical Analytical { get; }

        string Version { get; }

        AccountTransactions AccountTrans { get; }

        AccountTransactions SupplierTrans { get; }

        AccountTransactions CustomerTrans { get; }

        Comptes Accounts { get; }

        Comptes Customers { get; }

        Comptes Suppliers { get; }

        User User { get; }

        Tables Tables { get; }

        Analyticals AnalyticalTrans { get; }

        SqlClass Sql { get; }

        string PutInClipBoard { set; }

        void ReleaseExcel();
    }
}

namespace SolnoMex.Classes.Inner_Object {
    [Guid("109576ee-9f60-467a-9794-7125bd2be684")]
    [ComVisible(true)]
    public interface IErrorCode {
        string CurrentErrorCode { set; }

        SolnoMex.Enumerations.TypeSolution SetResolution { set; }

        int GetResolution();

        string Description { get; }

        string AllowableActions { get; }
    }
    
    [Guid("6de731fb-492b-41df-a172-94af830f1194")]
    [ComVisible(true)]
    public interface IErrorCodes {
        ErrorCode Item(string Error);

        int Count();
    }
    
    [Guid("0872b439-d41f-486d-86fa-1550f7f8bebb")]
    [ComVisible(true)]
    public interface IFatalError {
        string Param { get; set; }

        string Code { get; set; }
    }
    
    [Guid("41fa6cfe-e95f-4a47-abf2-2a4eef235388")]
    [ComVisible(true)]
    public interface IFatalErrors {
        FatalError Item(int Range);

        int Count { get; }

        FatalError LItem(long Range);

        long LCount();
    }
    
    [Guid("a217c1e8-7b9f-4287-9df2-5a67cf3eceb0")]
    [ComVisible(true)]
    public interface IWarning {
        string Code { get; set; }

        string Param { get; set; }

        bool IsRepaired { get; }
    }
    
    [Guid("fb2d382a-cc97-46d0-9a33-a3f2393eb4a4")]
    [ComVisible(true)]
    public interface IWarnings {
        Warning Item(int Range);

        int Count { get; }

        Warning LItem(int Range);

        long LCount { get; }
    }
}


#pragma warning restore 1591
