/*
 * Gathers fixed values used across the application into one class that cannot be instantiated:
 * numeric module offsets, two-character module codes, a rights enumeration, sector and list
 * identifiers, currency values and file-format identifiers. No member refers to another, so
 * pairing an offset with its code or a sector with a list kind is left to the calling code. The
 * const members are copied into referring code at compile time, so code in another assembly keeps
 * an old value until it is rebuilt. The static string fields above the consts are ordinary fields,
 * read at run time and open to reassignment.
 */
using System.Windows.Forms;

namespace SolnoMex.Tools
{
    /// <summary>
    /// permet de definir des constantes pour elles soit accessibles de  toutes l'application
    /// </summary>
    public class ConstVariables
    {

        // Nom du cap pour le BookYear
        public static string FISCANNUS = "BOOKYEAR";
        // Caption DB 
        public static string LOCAL_DOSSIER_CAPTION = "(Locally)";
        //user Système
        public static string USERSYSTEM = "SYSTEM";
        // serial demo.
        public static string DEMO_SERIAL_NUMBER = "99999999";

        // chaines des modules
        public static string DEMO_MODULE_STRING = "691882";


        /// <summary>
        /// From 2 up to OFFSET_MOD_OFFICELIGHT at 16384, each value is a distinct power of two and
        /// so occupies its own bit of a long. For example, OFFICE | FAC gives 2 | 8 = 10, and
        /// testing (10 &amp; 8) != 0 finds FAC.
        /// </summary>
        public const long OFFSET_MOD_OFFICE = 2;
        public const long OFFSET_MOD_ANA = 4;
        public const long OFFSET_MOD_FAC = 8;
        public const long OFFSET_MOD_IMPORTEXPORT = 16;
        public const long OFFSET_MOD_SCAN = 32;
        public const long OFFSET_MOD_NETWORK = 64;
        public const long OFFSET_MOD_SECURITY = 128;
        public const long OFFSET_MOD_CODA = 256;
        public const long OFFSET_MOD_DICO = 512;
        public const long OFFSET_MOD_ABON = 1024;
        public const long OFFSET_MOD_AMORT = 2048;
        public const long OFFSET_MOD_TERMINAL = 4096;
        public const long OFFSET_MOD_BANKLINKBE = 8192;

        // New Modules
        public const long OFFSET_MOD_OFFICELIGHT = 16384;
        public const long OFFSET_MOD_RECUP = 32764;
        public const long OFFSET_MOD_ANALIGHT = 65528;
        public const long OFFSET_MOD_BANKLINK = 131056;
        public const long OFFSET_MOD_EXTLINK = 262112;
        public const long OFFSET_MOD_INTRASTAT = 524224;
        public const long OFFSET_MOD_REVALDEVISE = 1048448;
        public const long OFFSET_MOD_AUDIT = 2096896;
        public const long OFFSET_MOD_FORFAIT = 4193792;
        public const long OFFSET_MOD_BANKLINKFOR = 8387584;
        public const long OFFSET_MOD_ACCESSBNB = 16775168;
        public const long OFFSET_MOD_ACCESSVAT = 33550336;
        public const long OFFSET_MOD_SCANENT = 67100672;
        public const long OFFSET_MOD_SCANPRO = 134201344;
        public const long OFFSET_MOD_CUSTOML = 268402688;
        public const long OFFSET_MOD_COMPANYWEB = 536805376;

        /// <summary>
        /// Each module also has a two-character string code made of a letter and a digit. These
        /// codes are separate from the numeric offsets above, and nothing in this class maps one to
        /// the other.
        /// </summary>
        public const string OFFSET_MODNEW_OFFICE = "F3";
        public const string OFFSET_MODNEW_ANA = "C3";
        public const string OFFSET_MODNEW_FAC = "C6";

        public const string OFFSET_MODNEW_IMPORTEXPORT = "A3";

        public const string OFFSET_MODNEW_SCAN = "G0";

        public const string OFFSET_MODNEW_NETWORK = "I0";

        public const string OFFSET_MODNEW_SECURITY = "H6";

        public const string OFFSET_MODNEW_CODA = "I6";

        public const string OFFSET_MODNEW_DICO = "A6";

        public const string OFFSET_MODNEW_ABON = "D0";

        public const string OFFSET_MODNEW_AMORT = "D3";

        public const string OFFSET_MODNEW_BANKLINKBE = "B6";

        // New Modules
        public const string OFFSET_MODNEW_OFFICELIGHT = "F0";
        public const string OFFSET_MODNEW_RECUP = "I3";
        public const string OFFSET_MODNEW_ANALIGHT = "C0";
        public const string OFFSET_MODNEW_BANKLINK = "B0";
        public const string OFFSET_MODNEW_EXTLINK = "H3";
        public const string OFFSET_MODNEW_INTRASTAT = "E6";
        public const string OFFSET_MODNEW_REVALDEVISE = "J0";
        public const string OFFSET_MODNEW_AUDIT = "E3";
        public const string OFFSET_MODNEW_FORFAIT = "J3";
        public const string OFFSET_MODNEW_BANKLINKFOR = "B3";
        public const string OFFSET_MODNEW_ACCESSVAT = "D6";
        public const string OFFSET_MODNEW_SCANENT = "G3";
        /// <summary>
        /// SCANPRO and the four SCANP names below it all hold "G6". A stored "G6" therefore
        /// identifies only this group, not which of the five names was meant.
        /// </summary>
        public const string OFFSET_MODNEW_SCANPRO = "G6";
        public const string OFFSET_MODNEW_SCANPR2 = "G6";
        public const string OFFSET_MODNEW_SCANPR5 = "G6";
        public const string OFFSET_MODNEW_SCANP10 = "G6";
        public const string OFFSET_MODNEW_SCANP15 = "G6";
        public const string OFFSET_MODNEW_SCANFID = "G9";
        public const string OFFSET_MODNEW_CUSTOMLIST = "J6";
        public const string OFFSET_MODNEW_COMPANYWEB = "E0";

        /// <summary>
        /// liste des modules possibles dans obdalin 
        /// permet de definir dans le fichier manager 
        /// quels modules sont actifs pour la compagnie desiree
        /// </summary>
        public enum RIGHTS_MODULES
        {
            /// <summary>
            /// The members take implicit values starting at 0 and increasing by one in declaration
            /// order. Inserting or reordering a member shifts the value of every member after it,
            /// which changes the meaning of any right stored as a number.
            /// </summary>
            RM_DbkEncode,
            RM_Print,
            RM_Reminders,
            RM_Paiements,
            RM_Param,
            RM_Reindex,
            RM_Restore,
            RM_UsersFile,
            RM_Closing,
            RM_UpGrade,
            RM_TestCpt,
            RM_ImpExp,
            RM_BackUp,
            RM_Document,
            RM_MailBox,
            RM_Encrypt,
            RM_FAC_Design,
            RM_FAC_Article,
            RM_FAC_Encodage,
            RM_FAC_Consultation,
            RM_FAC_Facturation,
            RM_ANA_Analytic,
            RM_ANA_Compte,
            RM_ANA_OD,
            RM_ANA_Util,
            RM_Windows,
            RM_DbkCode,
            RM_CptTitre,
            RM_Cat_Gen,
            RM_Cat_Cli,
            RM_Cat_Fou,
            RM_Cat_Art,            
            RM_Cpt_Confidentiel,
            RM_Opendossier,
            RM_Modify_Toolbar,
            RM_Modify_Option,
            RM_Param_DefaultPath,
            RM_OPTION_SCANMOD,
            RM_ReadOnly,
            RM_ApprobFac,
            RM_ANA_AccessToBlocking,
            RM_Transfert,    
            RM_Enc_Achats,
            RM_Enc_Ventes,
            RM_Enc_Financiers,
            RM_Enc_OpDiverses,    
            RM_Dbk_Confidentiel,  
            RM_Opr_RecupCoda,                    
        }
 
        /// <summary>
        /// list de fonctionalite des secteurs
        /// </summary>
        public const int GEN = 0;
        /// <summary>
        /// These identifiers follow GEN = 0 above and are all distinct from one another. A new
        /// entry must avoid every value already used here, for example 98–113 and 199–205.
        /// </summary>
        public const int CLI = 1;
        public const int FOU = 2;
        public const int ANA = 3;
        public const int ANACPT = 99;
        public const int ANATRANS = 100;
        public const int DICOANA = 98;
        public const int ASSETCPT = 199;
        public const int FACIHDC = 204;
        public const int FACILDC = 205;
        public const int ASSETTRANS = 200;
        public const int ART = 201;
        public const int VatCode = 202;
        public const int ZIP = 101;
        public const int COUNTRY = 102;
        public const int CIVILITY = 103;
        public const int Language = 104;
        public const int PAYCODE = 105;
        public const int CURCY = 106;
        public const int DRBOOK = 107;
        public const int LOGINBOOK = 108;
        public const int CATACCOUNT = 109;
        public const int CATCUST = 110;
        public const int CATSUPP = 111;
        public const int CATANA = 112;
        public const int CATASSET = 113;

        /// <summary>
        /// GENRE_LIST and GENRE_TRANS reuse 1 and 2, the same numbers as CLI and FOU. They form a
        /// separate set and only mean something when compared against each other.
        /// </summary>
        public const int GENRE_LIST = 1;
        public const int GENRE_TRANS = 2;

        /// <summary>
        /// Held as a double, so any amount multiplied or divided by it carries binary
        /// floating-point rounding until it is rounded for display or storage.
        /// </summary>
        public const double COURSEURO = 40.3399;

        /// <summary>
        /// Held as text, so a match must be a string comparison; an integer 1000 will not equal it
        /// without conversion.
        /// </summary>
        public const string ERROR_PERIOD = "1000";

        /// <summary>
        /// The ISO 4217 currency code for the euro.
        /// </summary>
        public const string CODEEURO = "EUR";


        /// <summary>
        /// The three file-format identifiers are consecutive, 21 to 23, and distinct from each
        /// other.
        /// </summary>
        public const int COMMA_DELIM = 21;
        public const int SDF_FILE = 22;
        public const int TAB_DELIM = 23;


        /// <summary>
        /// Shares the value 2 with FOU and GENRE_TRANS, so it only has meaning where it is compared
        /// with values of its own kind.
        /// </summary>
        public const int SDEFOX = 2;

        // constructeur privé pour empécher sa création explicite
        private ConstVariables() { }
    }
}
