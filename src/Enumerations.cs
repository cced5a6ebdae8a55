/*
 * Defines the fixed numeric codes the library exchanges with its callers: result codes for
 * initialization, login, dossier and book-year operations, and selector values for data kinds,
 * file formats, languages, lists, accounts, write modes, right modules and conflict resolutions.
 * Five enums carry a Guid and ComVisible, so COM clients see them under stable type identities.
 * Every member has an explicit value, so renumbering a member would change what existing callers
 * receive. Warning 1591, for missing XML documentation, is silenced for the whole file and
 * restored at its end.
 */
#pragma warning disable 1591

using System.Runtime.InteropServices;

namespace SolnoMex {
    [Guid("c7954a41-a0c5-42e8-a48c-ba51d96fc3df")]
    [ComVisible(true)]
    public enum BookYearReturnValue {
        Succeeded = 0,
        NoShortName = 1,
        NoBookYearInParam = 2,
        NoBookYear = 3,
        CantOpenBookYear = 4,
    }

    /// <summary>
    /// Values are not declared in numeric order: 0 through 9 are each used once, and 7 is declared
    /// last. A new code must therefore take an unused number such as 10, not simply the value after
    /// the last line.
    /// </summary>
    [Guid("be2c1598-579e-4c3a-b7f2-8ee2ec946f2d")]
    [ComVisible(true)]
    public enum DossierReturnValue {
        Succeeded = 0,
        LoginMustBeDone = 3,
        DossierNameIsMissing = 1,
        InitializationMissing = 2,
        UserPasswordFailed = 4,
        DossierNotAccessible = 5,
        PathNotAvailable = 6,
        DemoVersion = 8,
        CannotAccessToFolder = 9,
        LicensingIsNotCorrect = 7,
    }

    /// <summary>
    /// Codes start at 101 and skip 108, so an integer cast into this type between 101 and 113 is
    /// not always a named member; Enum.IsDefined tells which are.
    /// </summary>
    public enum EnumDataType {
        DtaPostcode = 101,
        DtaCountry = 102,
        DtaCivility = 103,
        DtaLanguage = 104,
        DtaPayCode = 105,
        DtaCurrency = 106,
        DtaDbkCode = 107,
        DtaGeneralAccountCategory = 109,
        DtaCustAccountCategory = 110,
        DtaSupplierAccountCategory = 111,
        DtaAnalyticalAccountCategory = 112,
        DtaAssetsAccountCategory = 113,
    }

    public enum FileType {
        ExcelFile = 0,
        DbfFile = 1,
        TxtFile = 2,
        XmlFile = 3,
    }

    [Guid("cfe94ce0-8dc7-412c-8e71-831bcc1c3cf8")]
    [ComVisible(true)]
    public enum InitializationReturnValue {
        Succeeded = 0,
        IniNotFound = 3,
        UsersFileNotFound = 1,
        UsersFileLocalFounded = 4,
        Failed = 2,
    }

    [Guid("e6712f8a-83ab-4923-9f29-d81868d55872")]
    [ComVisible(true)]
    public enum LanguageDll {
        FRANCAIS = 0,
        NEEDERLANS = 1,
        ENGLISH = 2,
        GERMAN = 3,
    }

    public enum ListType {
        ACCOUNTS = 0,
        CUSTOMERS = 1,
        SUPPLIERS = 2,
    }

    [Guid("9436d9df-c875-493e-b5f3-797fb3c78c7b")]
    [ComVisible(true)]
    public enum LoginReturnValue {
        Succeeded = 0,
        NotInitialized = 1,
        CannotOpenUsersFile = 2,
        CannotFoundSerial = 3,
    }

    public enum Mode {
        Overwrite = 0,
        Append = 1,
    }

    public enum RightModules {
        RM_DbkEncode = 0,
        RM_Print = 1,
        RM_Reminders = 2,
        RM_Paiements = 3,
        RM_Param = 4,
        RM_Reindex = 5,
        RM_Restore = 6,
        RM_UsersFile = 7,
        RM_Closing = 8,
        RM_UpGrade = 9,
        RM_TestCpt = 10,
        RM_ImpExp = 11,
        RM_BackUp = 12,
        RM_Document = 13,
        RM_MailBox = 14,
        RM_Encrypt = 15,
        RM_FAC_Design = 16,
        RM_FAC_Article = 17,
        RM_FAC_Encodage = 18,
        RM_FAC_Consultation = 19,
        RM_FAC_Facturation = 20,
        RM_ANA_Analytic = 21,
        RM_ANA_Compte = 22,
        RM_ANA_OD = 23,
        RM_ANA_Util = 24,
        RM_Windows = 25,
        RM_DbkCode = 26,
        RM_CptTitre = 27,
        RM_Cat_Gen = 28,
        RM_Cat_Cli = 29,
        RM_Cat_Fou = 30,
        RM_Cat_Art = 31,
        RM_Cpt_Confidentiel = 32,
        RM_Opendossier = 33,
        RM_Modify_Toolbar = 34,
        RM_Modify_Option = 35,
        RM_Param_DefaultPath = 36,
        RM_OPTION_SCANMOD = 37,
        RM_ReadOnly = 38,
        RM_ApprobFac = 39,
        RM_ANA_AccessToBlocking = 40,
        RM_Transfert = 41,
        RM_Enc_Achats = 42,
        RM_Enc_Ventes = 43,
        RM_Enc_Financiers = 44,
        RM_Enc_OpDiverses = 45,
        RM_Dbk_Confidentiel = 46,
    }

    public enum WBApiTAccounttype {
        ACCOUNT = 0,
        CUSTOMER = 1,
        SUPPLIER = 2,
        ANALYTICAL_ACCOUNT = 3,
    }

    /// <summary>
    /// The only member has value 2, while an enum field defaults to 0, so an unset field of this
    /// type holds no named member.
    /// </summary>
    public enum WBApiTGenretype {
        GENRE_DATA = 2,
    }
}

namespace SolnoMex.Enumerations {
    /// <summary>
    /// The default value of an unset field of this type is wbToResolve, because that member is 0.
    /// </summary>
    public enum TypeSolution {
        wbToResolve = 0,
        wbAccept = 1,
        wbReplace = 2,
        wbBlankRecord = 3,
        wbIgnore = 4,
        WbDontCopy = 5,
        wbEraseAll = 6,
        wbInformation = 7,
    }
}


#pragma warning restore 1591
