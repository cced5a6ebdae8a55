/*
 * Exposes the accounting API to COM clients as one entry object, driven in a fixed order: Init,
 * then Login, then OpenDossier, then OpenBookYear. Init locates the ini file, connects the
 * database layer and creates the account collections. Login opens the users table and builds the
 * dossier list. OpenDossier finds the dossier's path in that table, reads the licensing mode and
 * creates the transaction and table collections. OpenBookYear opens the year's files and the
 * stored-query file. Each stage hands the shared state (m_DB, m_Socparam, m_Options, m_ExcelApp)
 * to the collections by assignment, and the nested static Log writes an XML log whose Error value
 * is also the last-error message.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Xml;
using System.Windows.Forms;
using Obdalin = SolnoMex;
using System.IO;
using SolnoMex.Tools;

namespace SolnoMex
{
    /// <summary>
    ///     OBDALIN API THAT CONTAINS ALL COLLECTIONS/OBJECTS
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("41034e36-90d2-400f-b631-640b3b7842ca")]
    [ComVisible(true)]
    [ProgId("SolnoMex.ObdalinObject64")]

    public class ObdalinObject64 : IObdalinObject64
    {
        /// <summary>
        ///     CONSTRUCTOR WHEN THE OBJECT IS CREATED
        /// </summary>
        public ObdalinObject64()
        {
            // The log is static and shared by every instance, so a new object starts by clearing
            // the last error and resetting the log state left by earlier instances.
            Obdalin.ObdalinObject64.Log.Error = "";
            m_Options = new Options();          
            m_WBApiUtilities = new WbApiUtilities();
            Obdalin.ObdalinObject64.Log.InitLog();
        }


        /// <summary>
        ///     DESTRUCTOR WHEN THE OBJECT IS KILLED
        /// </summary>
        ~ObdalinObject64()
        {
            // Drops this object's reference to the running Excel instance attached in OpenDossier;
            // the collections that received the same reference are not touched here.
            if (m_ExcelApp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ExcelApp);
                m_ExcelApp = null;
            }
            Obdalin.ObdalinObject64.Log.CloseLogFile();
        }
        /// <summary>
        ///     RELEASE THE EXCEL APPLICATION
        /// </summary>
       public void ReleaseExcel()
        {
            // Same release as the finalizer, callable on demand; the collections still hold the
            // reference they were given, so they should not use it after this call.
            if (m_ExcelApp != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ExcelApp);
                m_ExcelApp = null;
            }
        }
        /// <summary>
        ///     Module number read from the vouchers when it is not numeric
        /// </summary>        
        internal string m_NEWMODULE_NUMBER = "";
        // Variable to see if the user can have all rights or not
        private bool m_bIsAccessToAllAccounts = false;
        /// <summary>
        /// Init stage marker: Init sets 2 when the users file is found, 1 when the ini file is
        /// missing and 0 on the other failures. CheckPreviousOperation(1) rejects 0, and Login
        /// grants full account access when the value is 1.
        /// </summary>
        private long m_nLoginSucceeded = 0;
        // The variable below indicate from where we must take information
        private Ini m_ObdalinIni;
        // Main part of the API
        private BookYears m_Bookyear = new BookYears();
        // Module number indicated on the license
        internal long m_ModuleNumber = 0;
        /// <summary>
        /// Set to true when the module value read in OpenDossier is not an integer, and copied into
        /// the SocParam. Nothing in this class sets it back to false, so the value carries over to
        /// later OpenDossier calls.
        /// </summary>
        internal bool m_bNEWVOUCHER = false;
        // Get paths
        private string m_FilePathforSql = "";
        /// <summary>
        /// getpath property
        /// </summary>
        public string getpath
        {
            get
            {
                // Reads WBSQL_Path from the OfficeApi section of the ini and adds a trailing
                // backslash. When that value is empty it falls back to the path given through
                // setpath. Needs Init to have created m_ObdalinIni.
                string path = m_ObdalinIni.ReadValue("OfficeApi", "WBSQL_Path");
                if (!string.IsNullOrEmpty(path))
                {
                    if (!path.EndsWith("\\")) { path += "\\"; }
                    return path;
                }
                else
                {
                    return m_FilePathforSql;
                }

            }
        }

        public User m_User = null;
        internal DbClass m_DB;
        /// <summary>
        /// Static, so the dossier list is shared by every instance in the process. Login replaces
        /// it on each call.
        /// </summary>
        private static Dossiers m_Companies = null;
        private WbApiUtilities m_WBApiUtilities;
        private Comptes m_Account;
        private Comptes m_Customers;
        private AccountTransactions m_CustomerTrans;
        private AccountTransactions m_SupplierTrans;
        private AccountTransactions m_AccountTrans;
        private Tables m_Tables;
        private Analyticals m_AnalyticalTrans;
        private Obdalin.Classes.SQL.VariablesSQL m_VariablesSQL;
        internal SocParam m_Socparam;
        private Param m_Param;
        private Options m_Options;
        private SocParamAnalytical m_Analytical;
        /// <summary>
        /// Reference to a running Excel instance, attached in OpenDossier; it stays null when Excel
        /// is not running.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application m_ExcelApp;


        /// <summary>
        /// Set once Init has created the three account collections. InitLocal refuses to run until
        /// this is true.
        /// </summary>
        protected bool m_bInitEarlyDone = false;
        /// <summary>
        /// Set by OpenBookYear from IsSimulatedTransactionsPresent and cleared by CloseDossier.
        /// </summary>
        private bool m_bIsTmpTransactionsInAct = false;

        private Comptes m_Suppliers;

        /// <summary>
        ///     SAVE SQL
        /// </summary> 
        public SqlClass Sql
        {
            get { return m_SQL; }
        }
        /// <summary>
        /// Created by Init and filled in by OpenDossier and OpenBookYear. OpenBookYear gives it the
        /// variables built by VariablesForSQLQueries.
        /// </summary>
        public SqlClass m_SQL;

        /// <summary>
        ///     LOGINSUCCESSED
        /// </summary>
       public long LoginSucceeded { get { return m_nLoginSucceeded; } set { m_nLoginSucceeded = value;} }

        /// <summary>
        ///     PROPERTY FILEPATHFORSQL
        /// </summary>

        public string setpath
        {
            set
            {
                // Always stores the path with a trailing backslash, e.g. "D:\Sql" becomes
                // "D:\Sql\". The value must not be null, because EndsWith is called on it. getpath
                // uses this only when the ini gives no path.
                m_FilePathforSql = value;
                if (!m_FilePathforSql.EndsWith("\\"))
                {
                    m_FilePathforSql = m_FilePathforSql + "\\";
                }
            }
        }

        /// <summary>
        ///     CURRENTLY USER OBJECT
        /// </summary>
        public User User { get { return m_User; } set { m_User = value; } }

        
        /// <summary>
        ///     DATABASE OBJECT
        /// </summary>
        internal DbClass Db { get { return m_DB; } set { m_DB = value; } }
        
        /// <summary>
        ///     ALL DOSSIERS AVAILABLE BY USER
        /// </summary>
        public Dossiers Companies { get { return m_Companies; } }

        
        /// <summary>
        ///     WBAPI TOOLS CLASS
        /// </summary>
        public WbApiUtilities Utilities {get { return m_WBApiUtilities; } set { m_WBApiUtilities = value; }}
        
        /// <summary>
        /// General Account Object, (currenlty is just an information object)
        /// </summary>      
        public Comptes Accounts { get { return m_Account; } }

        /// <summary>
        /// Customer Object
        /// </summary>
        public Comptes Customers { get { return m_Customers; } set { m_Customers = value; } }

        /// <summary>
        /// Supplier Object
        /// </summary>
        public Comptes Suppliers { get { return m_Suppliers; } set { m_Suppliers = value; } }

        /// <summary>
        /// Customers Transactions Object
        /// </summary>
        public AccountTransactions CustomerTrans { get { return m_CustomerTrans; } set { m_CustomerTrans = value; } }

        /// <summary>
        /// Suppliers transactions Object
        /// </summary>
        public AccountTransactions SupplierTrans { get { return m_SupplierTrans; } set { m_SupplierTrans = value; } }

        /// <summary>
        /// Account Transactions Object
        /// </summary> 
        public AccountTransactions AccountTrans { get { return m_AccountTrans; } set { m_AccountTrans = value; } }
        
        /// <summary>
        /// Table Object
        /// </summary>
        public Tables Tables { get { return m_Tables; } set { m_Tables = value; } }

        /// <summary>
        /// Analytical Transactions Object
        /// </summary>
        public Analyticals AnalyticalTrans { get { return m_AnalyticalTrans; } set { m_AnalyticalTrans = value; } }
        // Variables
        internal Obdalin.Classes.SQL.VariablesSQL VariablesSQL { get { return m_VariablesSQL; } set { m_VariablesSQL = value; } }

        /// <summary>
        /// Param Object
        /// </summary>
        public Param Param { get { return m_Param; } }

        /// <summary>
        /// Options Object
        /// </summary>
       public Options Options { get { return m_Options; } }

        /// <summary>
        /// Bookyear Object
        /// </summary>
       public BookYears Bookyear { get { return m_Bookyear; } }

        /// <summary>
        /// Analytical explanation
        /// </summary>
        public SocParamAnalytical Analytical { get { return m_Analytical; } }

        /// <summary>
        ///     RELEASE ALL COM OBJECTS OF THE WBAPI (NOT YET USED)
        /// </summary>
        /// <param name="obj"></param>
        private void releaseObject(object obj)
        {
            // Releases a COM object; on failure the exception text becomes the last error. A full
            // garbage collection runs in every case.
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                ObdalinObject64.Log.Error = ex.Message;
            }
            finally
            {
                GC.Collect();
            }
        }


        /// <summary>
        ///     INITIALIZE LOG MODE
        /// </summary>
        /// <param name="bSetDebug"></param>
        /// <param name="bSetError"></param>
        /// <param name="bSetWarning"></param>
        /// <param name="bSetInfo"></param>
        /// <param name="bSetFatal"></param>
        public void InitLogMode(bool bSetDebug = false, bool bSetError = false, bool bSetWarning = false,
            bool bSetInfo = false, bool bSetFatal = false)
        {
            // Sets all five severities at once, so any flag left out is turned off. Init calls
            // this with error, warning and fatal on, which overrides any earlier call.
            Log.IsDebugEnabled = bSetDebug;
            Log.IsErrorEnabled = bSetError;
            Log.IsFatalEnabled = bSetFatal;
            Log.IsInfoEnabled = bSetInfo;
            Log.IsWarningEnabled = bSetWarning;
        }

        public bool IsFullAccess()
        {
            // The flag is set by Login when LoginSucceeded is 1, and recomputed by OpenDossier
            // from the user's rights.
            if (m_bIsAccessToAllAccounts)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        ///     RETURN LAST ERROR RAISED BY THE COM IN A STRING VARIABLE
        /// </summary>
        /// <returns></returns>
        public string LastErrorMessage()
        {
            // Returns Log.Error, which is shared by all instances and is cleared by
            // CheckPreviousOperation and OpenBookYear.
            return ObdalinObject64.Log.Error;
        }
        
        /// <summary>
        ///     THIS METHODE MUST BE CALLED BEFORE EVERYTHING
        ///     IT IS USED TO AVOID OPERATION WITHOUT TRAINING
        /// </summary>
        /// <returns></returns>
        public InitializationReturnValue Init()
        {
            
            // An empty main path makes the call fail at once. The Fatal entry here and the one
            // below are written only if the caller turned fatal logging on before Init, since Init
            // sets the log flags later.
            string strObdalin = Tools.Tools.GetObdalinPath();

            // Rebuilds the DB-information holder that the log uses; this also discards any pending
            // SetDBInformation values.
            Log.InitLog();
            if (string.IsNullOrEmpty(strObdalin))
            {
                Log.Fatal(InitializationReturnValue.IniNotFound.ToString() + "Path: " + strObdalin);
                return InitializationReturnValue.IniNotFound;
            }
            else
            {
                // Remove the "\\" if it is found
                if (strObdalin.EndsWith("\\"))
                {
                    // The trailing backslash is removed so the file names below can be built with
                    // a single separator, e.g. "D:\Obdalin\" becomes "D:\Obdalin" and then
                    // "D:\Obdalin\ObdaLin.ini".
                    strObdalin = strObdalin.Substring(0, strObdalin.Length - 1);
                }
            }
            //Add the param 
           m_Param = new Param();
            // Param keeps the main path without a trailing backslash. OpenDossier later builds
            // local dossier paths from it and adds the separator itself.
            m_Param.MainPath = strObdalin;
            
            // Test if the file is there
            if (!File.Exists(strObdalin + "\\ObdaLin.ini"))
            {
                // A missing ini leaves the marker at 1. m_ObdalinIni stays null, so Login still
                // returns NotInitialized.
                m_nLoginSucceeded = 1;
                Log.Fatal(InitializationReturnValue.IniNotFound.ToString() + "Path: " + strObdalin);
                return InitializationReturnValue.IniNotFound;
            }
            m_ObdalinIni = new Ini();
            strObdalin = strObdalin + "\\ObdaLin.ini";
            m_ObdalinIni.FileName = strObdalin;
            // Log output is sent to the folder named by the ini. When that is empty, Log.FilePath
            // falls back to the main path.
            Log.FilePath = m_ObdalinIni.LogPath;

            //------------------------------------------
            // Initialize all log Mode enabled           
            InitLogMode(false, true, true, false, true);        
            // Info logging was just turned off by the call above, so this entry is written only if
            // it is enabled again later.
            Log.Info("ObdalinObject.Init()");
            //------------------------------------------


            //-------------------------------------------------------------------------
            // By Default all object are initalized here, 
            // just initalize dossier variable in the Login method
            //-------------------------------------------------------------------------

            // Account
            m_Customers = new Comptes();
            // The three account collections share one layout and differ only in AccountType.
            // OpenDossier later gives them the SocParam, and OpenBookYear gives them the Options.
            m_Customers.AccountType = (int)WBApiTAccounttype.CUSTOMER; Customers.Genre = 1;
            // Suppliers
            m_Suppliers = new Comptes();
            m_Suppliers.AccountType = (int)WBApiTAccounttype.SUPPLIER; Suppliers.Genre = 1;
            // General Account
            m_Account = new Comptes();
            m_Account.AccountType = (int)WBApiTAccounttype.ACCOUNT; m_Account.Genre = 1;
            // Marks the point InitLocal depends on. It is set before the database connects, so
            // InitLocal can run even after the connection below fails.
            m_bInitEarlyDone = true;
        

            //-----------------------------------------------------------------------------

            // Create sql class
            m_SQL = new SqlClass();
            // Create object DB
            m_DB = new DbClass();
            // Keeps the drive root of the Windows folder, e.g. "C:\Windows" gives "C:\", as the
            // first location to try for the database.
            string strdrive = System.Environment.GetEnvironmentVariable("windir");
            strdrive = strdrive.Substring(0, 3);

            // Initialize
            if (!m_DB.Initialize(strdrive, "AUTOMATIC"))
            {
                // Second attempt uses the users-file folder from the ini. If both attempts fail,
                // Init returns Failed before any collection gets a database.
                if (!m_DB.Initialize(m_ObdalinIni.UserDbfPath, "AUTOMATIC"))
                {
                    return InitializationReturnValue.Failed;
                }
            }

            //-----------------------------------------
            // Settings
            m_Suppliers.CurrentDB = m_DB;
            m_Customers.CurrentDB = m_DB;
            m_Account.CurrentDB = m_DB;
            m_ObdalinIni.CurrentDB = m_DB;
            m_Param.CurrentDB = m_DB;
            //---------------------------------------

            m_ObdalinIni.FileName = strObdalin;
            // The ini file name is assigned again after the database link is set, and the database
            // keeps a reference to the ini.
            m_DB.CurrentIniFile = m_ObdalinIni;

            // Analytical Account Object (booking)
            m_AnalyticalTrans = new Analyticals();
            m_AnalyticalTrans.CurrentDB = m_DB;
            m_AnalyticalTrans.Type = (int)WBApiTAccounttype.ANALYTICAL_ACCOUNT;
            m_AnalyticalTrans.Genre = (int)WBApiTGenretype.GENRE_DATA;
            m_AnalyticalTrans.SocParam = m_Socparam;
            m_AnalyticalTrans.Options = m_Options;
            // Analytical is still null before the first Login, and Login assigns ParamAna again
            // once it has created that object.
            m_AnalyticalTrans.ParamAna = Analytical;
            m_AnalyticalTrans.Param = m_Param;
            m_SQL._Options = m_Options;

            // Success requires users.dbf in the folder the ini names; the name is appended
            // directly, so UserDbfPath is expected to end with a separator.
            if (File.Exists(m_ObdalinIni.UserDbfPath + "users.dbf"))
            {
                m_nLoginSucceeded = 2;
                Log.Info(InitializationReturnValue.Succeeded.ToString());
                m_Options.LoadDefault();
                return InitializationReturnValue.Succeeded;
            }
            else
            {
                // Check if Users file is located in Main Path
                if (!System.IO.Path.GetDirectoryName(strObdalin).Equals(System.IO.Path.GetDirectoryName(m_ObdalinIni.UserDbfPath)))
                {
                    // The ini's folder and the users folder differ, so the users file is looked
                    // for next to the ini. If it is there, the ini is switched to local mode and
                    // the caller gets UsersFileLocalFounded, with the marker still 0.
                    if (File.Exists(System.IO.Path.GetDirectoryName(strObdalin) + "\\Users.dbf"))
                    {
                        m_nLoginSucceeded = 0;                       
                        m_ObdalinIni.UseLocal = true;
                        return InitializationReturnValue.UsersFileLocalFounded;
                    }
                    else
                    {                       
                        m_nLoginSucceeded = 0;
                        Log.Error = "Users file is not found";                        
                        Log.Fatal(InitializationReturnValue.UsersFileNotFound.ToString());
                        return InitializationReturnValue.UsersFileNotFound;
                    }
                }
                else
                {
                    // The users file is missing and there is no separate folder to fall back on,
                    // so Init fails.
                    m_nLoginSucceeded = 0;
                    Log.Fatal("Error when initialized obdalinobject");
                    return InitializationReturnValue.Failed;
                }
            }
        }

        /// <summary>
        /// INIT_LOCAL
        /// </summary>
        /// <returns></returns>
        public InitializationReturnValue InitLocal()
        {
            // InitLocal depends on the objects Init created, so it refuses to run before Init has
            // reached that point.
            if (!m_bInitEarlyDone)
            {
                m_nLoginSucceeded = 0;                
                Log.Error = "Please try the init before this";
                return InitializationReturnValue.Failed;
            }

            // Local mode is forced before the check below, so UserDbfPath is read in local mode. A
            // success sets the marker to 2, the same as a normal Init.
            m_ObdalinIni.UseLocal = true;
            // Since we are working locally, we can login
            if (File.Exists(m_ObdalinIni.UserDbfPath + "users.dbf"))
            {
                m_nLoginSucceeded = 2;                
                Log.Info(InitializationReturnValue.Succeeded.ToString());             
                if (m_Options != null)
                {
                    m_Options.LoadDefault();
                }
                return InitializationReturnValue.Succeeded;
            }
            else
            {
                m_nLoginSucceeded = 0;             
                Log.Fatal("Error when initialized obdalinobject");
                return InitializationReturnValue.Failed;
            }
        }

        /// <summary>
        ///     INITIALIZE LANGUAGE DLL 
        /// </summary>
        private string m_WbLanguage;

        /// <summary>
        /// ACTIVE LANGUAGE : This method load the Receive message dll file corresponding of the language chosen
        ///     
        /// </summary>
        public LanguageDll ActiveLanguage
        {          
            set
            {
                // Maps the enum to a one-letter code; any value not listed becomes "E". The setter
                // has no getter, and Login later overwrites the code with the user's stored
                // language.
                switch (value)
                {
                    case LanguageDll.ENGLISH:
                        {
                            
                            m_WbLanguage = "E";                          
                            break;
                        }
                    case LanguageDll.FRANCAIS:
                        {
                            m_WbLanguage = "F";                            
                            break;
                        }
                    case LanguageDll.NEEDERLANS:
                        {
                           
                            m_WbLanguage = "N";                         
                            break;
                        }
                    case LanguageDll.GERMAN:
                        {
                            
                            m_WbLanguage = "G";                          
                            break;
                        }
                    default:
                        {
                            
                            m_WbLanguage = "E";                           
                            break;
                        }
                }

                // Transactions get the code only after Init has created them, while the static
                // utility language is always set.
                if (m_AnalyticalTrans != null)
                {
                    m_AnalyticalTrans.Language = m_WbLanguage;
                    m_AnalyticalTrans.WbLanguage = m_WbLanguage;
                }
                // WBCLanguage is static, so every instance sees the new code.
                WbApiUtilities.WBCLanguage = m_WbLanguage;
            }

        }

        /// <summary>
        ///     SEE THE VERSION OF THE CURRENTLY DB USED
        /// </summary>
        public string Version
        {
            // Returns an empty string when Init has not created the database object.
            get { return m_DB == null ? "" : m_DB.Version(); }
        }
        
        /// <summary>
        ///     CLOSE DOSSIER
        /// </summary>
        public void CloseDossier()
        {
            if (m_DB != null && m_Socparam != null)
            {
                // if valid: Empty and No spaces
                if (m_Socparam.Name != null && m_Socparam.Name.Trim() != "")
                {
                    // A dossier with a name but no path is left open; nothing is closed or cleared
                    // in that case.
                    if (m_Socparam.PathName.Trim() == "")
                    { return; }
                    // All dossier files and the users table are closed before the disconnect, and
                    // the simulation flag is reset for the next dossier.
                    m_DB.FileCloseAll(false);
                    m_DB.FileClose("USERS");
                    m_bIsTmpTransactionsInAct = false;
                    m_DB.Disconnect(false);
                    // Clearing the name and path makes a second CloseDossier return without doing
                    // anything.
                    m_Socparam.PathName = "";
                    m_Socparam.Name = "";
                }
            }
        }

        /// <summary>
        ///     LOGIN METHOD CONNECT THE USER WITH ITS NAME AND ITS PASSWORD
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="Password"></param>
        public LoginReturnValue Login(String UserName, String Password, String Language = "")
        {
            // Initialization
            m_Companies = null;            
            // Every Login starts over: the dossier list is dropped and full access is withdrawn
            // until the checks below grant it again.
            m_bIsAccessToAllAccounts = false;
            Log.Debug("Login()");
            Log.Debug(String.Format("Username={0}", UserName));

            // Init returned before creating the ini object (main path empty or ini missing), so
            // Login cannot continue.
            if (m_ObdalinIni == null)
            {               
                Log.Error = "obdalin ini not initialized";
                return LoginReturnValue.NotInitialized;
            }

            string sserial = m_ObdalinIni.ReadValue("Install", "Serial");
            string strSerial = string.Empty;
            if (!string.IsNullOrEmpty(sserial))
            {
                // Keeps the seven characters after the first one of the install serial. A serial
                // shorter than eight characters makes Substring throw.
                strSerial = sserial.Substring(1, 7);
            }
            else
            {               
                Log.Error = "Can not found serial";
                return LoginReturnValue.CannotFoundSerial;
            }
            // Operation 1 fails only while the Init marker is 0, so Login needs an Init that found
            // the users file or a successful InitLocal.
            if (CheckPreviousOperation(1) > 0)
            {
                Log.Error = "not initialized";
                return LoginReturnValue.NotInitialized;

            }

            // Remove all "NULL" characters
            UserName = UserName.Replace("\0", "");
            // Embedded null characters are removed so names and passwords passed in from COM
            // compare as plain text.
            Password = Password.Replace("\0", "");

            m_User = new User();
            m_User.m_CurrentDBClass = this.m_DB;
            m_User.Name = "";
            m_User.Password = "";
            // The user's name and password are stored only after the users file has been found and
            // opened. An early return leaves a User with empty name, which OpenDossier treats as
            // no login.
            if (!File.Exists(m_ObdalinIni.UserDbfPath + "users.dbf"))
            {
                Log.Error = "Users files doesn't exist";              
                return LoginReturnValue.CannotOpenUsersFile;
            }


            // The users table is opened through the same DbClass that every collection shares.
            if (!(m_DB.OpenUserFile(false)))
            {
                Log.Error = "Cannot open users file";               
                return LoginReturnValue.CannotOpenUsersFile;
            }
            m_User.Name = UserName;
            m_User.Password = Password;

            // Always true here, because the list was cleared at the start of Login.
            if (m_Companies == null) { m_Companies = new Dossiers(); }
            if (m_DB != null) { m_DB.USER = m_User; }
            if (m_Companies != null)
            {
                m_Companies.m_currentDB = m_DB;
                m_Companies.m_User = m_User;
                m_Companies.MainPath = Tools.Tools.GetObdalinPath();
                // The dossier list gets the database, the user and the main path, and is
                // initialised with the current Init marker.
                m_Companies.LoginSucceeded = LoginSucceeded;
                m_Companies.Init();
            }
            // Analytical
            if (m_Analytical == null)
            {
                m_Analytical = new SocParamAnalytical();
            }
            m_Analytical.Param = m_Socparam;
            m_Analytical.ModuleNumber = m_ModuleNumber;
            // The analytical parameter object is reused across logins. It takes the SocParam of
            // any dossier still open, which is null before the first OpenDossier.
            m_Analytical.LoginSucceeded = m_nLoginSucceeded;

            m_AnalyticalTrans.SocParam = m_Socparam;
            if (m_AnalyticalTrans != null) { m_AnalyticalTrans.ParamAna = Analytical; }
            if (Utilities != null)
            {
                Utilities.CurrentDB = m_DB;
                Utilities.CurrentSocParam = m_Socparam;
            }
            // Only marker 1 grants full access here. OpenDossier recomputes the flag from the
            // user's rights in any case.
            switch (LoginSucceeded)
            {
                case 0:                   
                    break;
                case 1:
                    m_bIsAccessToAllAccounts = true;   
                    break;
            }
            // Load user Language property
            m_WbLanguage = m_User.GetLanguageOfCurrentUser(m_User.Name);
            WbApiUtilities.WBCLanguage = m_WbLanguage;
            m_DB.WbLanguage = m_WbLanguage;
            m_User.Language = m_DB.WbLanguage;            
            return LoginReturnValue.Succeeded;
        }

        /// <summary>
        /// OPEN BOOKYEAR
        /// </summary>
        /// <param name="bookyearshortname"></param>
        /// <returns></returns>
        public BookYearReturnValue OpenBookYear(string bookyearshortname)
        {
            int iBookyearnum = 0;

            // A dossier must have been opened (OpenDossier creates the SocParam). Without one, the
            // result is NoShortName.
            if (m_Socparam == null)
            {
                return BookYearReturnValue.NoShortName;
            }

            // old token
            m_Socparam.ProtectBy = "";
            // Clear all
            Log.Error = "";

            // Check if dossier name already set
            if (m_Socparam.Name.Trim() == "")
            {
                Log.Error = ("You must first open a folder !");
                return BookYearReturnValue.NoShortName;
            }

            // A dossier whose parameters list no accounting period fails before any name lookup.
            if (m_Socparam.BookyearCount == 0)
            {                
                Log.Error = ("Can not find the accounting period for the dossier " + m_Socparam.Name + " !");
                return BookYearReturnValue.NoBookYearInParam;
            }
            // Look for bookyear number from short name
            iBookyearnum = m_Socparam.GetBookyearNumFromName(bookyearshortname.Trim());
            // The number is stored before it is checked, so a failed lookup leaves the current
            // book year at 0.
            m_Socparam.CurrentBookYearNum = iBookyearnum;
            if (iBookyearnum == 0)
            {
                Log.Error = ("Can not find the accounting period for the dossier " + m_Socparam.Name + " !");
                return BookYearReturnValue.NoBookYear;
            }
           
            // Opens all of the year's files in shared mode under the numeric year, e.g. year 3
            // opens with "3". The ACF, DBK and ACT aliases used below depend on this call.
            m_DB.FilesOpenAll(iBookyearnum.ToString(), "SHARED");
            // Must run after the files are open, because it queries the DBK and ACT aliases.
            m_bIsTmpTransactionsInAct = IsSimulatedTransactionsPresent();

            // Set the analytical , in case the bookyear you're opening doesn't have any transaction
            if (m_Socparam.IsAnalytical)
            {
                // Prepares the analytical descriptions even when the year has no transactions yet.
                m_Socparam.InitializeAnalDescription();
            }

            // Open WbSql
            var newSQL = new SqlClass();
            // The temporary SqlClass is used only to check for the query file and create it. The
            // file is then opened through m_DB by OpenSqlFile.
            newSQL.CurrentDBClass = m_DB;
            // getpath ends with a separator, so the query file's name can be appended directly.
            if (newSQL.IsFileWbSqlExist(getpath))
            {
                OpenSqlFile();
            }
            else
            {
                newSQL.CreateFileSql(getpath);
                OpenSqlFile();
            }
            // Initialization of the variables
            VariablesForSQLQueries();
            // When the ACF alias is missing, VariablesForSQLQueries returns early and the previous
            // variables stay in place and are passed on here.
            if (m_SQL != null)
            {
                m_SQL.VariablesSQL = m_VariablesSQL;
            }         
            // The account collections get the Options only now, although Init already gave them to
            // the analytical transactions.
            m_Suppliers.Options = Options;
            m_Customers.Options = Options;
            m_Account.Options = Options;
            return BookYearReturnValue.Succeeded;
        }

        /// <summary>
        ///     OPEN DOSSIER
        /// </summary>
        public DossierReturnValue OpenDossier(String ShortName)
        {            
            // bIsLocal records whether the short name carried the local-dossier caption; it
            // decides how the path is built below.
            bool bIsLocal = false;
            String strObdalinPath = "";           

            Log.Info("OpenDossier()");
            Log.Debug(string.Format("ShortName={0}", ShortName));
            // A login that returned early leaves a User whose name is empty, and such a user is
            // treated as not logged in.
            if (m_User == null) { return DossierReturnValue.LoginMustBeDone; }
            if (m_User.Name == null) { return DossierReturnValue.LoginMustBeDone; }
            if (m_User.Name == "") { return DossierReturnValue.LoginMustBeDone; }

            if (string.IsNullOrEmpty(ShortName)) { return DossierReturnValue.DossierNameIsMissing; }
            if ((m_DB == null) || (m_User == null)) { return DossierReturnValue.InitializationMissing; }
            // Initialization
            strObdalinPath = "";

            // Initialization of socparam
            m_Socparam = new SocParam(m_DB);

            // Reopens the users table when its alias is not active.
            if (!m_DB.IsAlias("USERS") || string.IsNullOrEmpty(m_User.Name))
            {
                if (!(m_DB.OpenUserFile(false)))
                {
                    Log.Error = "Cannot open users file";
                    return DossierReturnValue.DossierNotAccessible;
                }
            }

            // Pass socparam object to all objects
            m_Suppliers.SocParam = m_Socparam;
            m_Customers.SocParam = m_Socparam;
            m_Account.SocParam = m_Socparam;

            // The new SocParam replaces the one of any previous dossier in every collection that
            // exists. Transaction collections created by an earlier OpenDossier keep the old one
            // until they are rebuilt below.
            Bookyear.CurSocParam = m_Socparam;
            if (m_AnalyticalTrans != null)
            {
                m_AnalyticalTrans.SocParam = m_Socparam;
            }
            if (Utilities != null)
            {
                Utilities.CurrentSocParam = m_Socparam;
            }
            // Search the path for the folder
            string strUserName = Tools.Tools.UnTrim(m_User.Name, 15);

            // Check first if the dossier has local in the nameand remove the caption
            if (ShortName.Contains(ConstVariables.LOCAL_DOSSIER_CAPTION))
            {
                bIsLocal = true;
            }
            // The caption is removed from the name before matching, e.g. a name with the caption
            // and trailing spaces becomes the bare dossier code.
            ShortName = ShortName.Replace(ConstVariables.LOCAL_DOSSIER_CAPTION, "").TrimEnd();

            // Walks the users table from the top. Both loops below move the same cursor, so the
            // outer loop ends after the first matching record.
            m_DB.ActivateAlias("USERS");
            m_DB.MoveTop();
            while (!m_DB.SelectionEof())
            {
                // The key compares the NAME and CODESOC fields, joined together, with the
                // upper-cased user name and the dossier code, each passed through UnTrim with
                // width 15.
                string strRecordUserAndDossier = string.Concat(m_DB.GetFieldValue("USERS->NAME"), m_DB.GetFieldValue("USERS->CODESOC"));
                string strWantedUserAndDossier = string.Concat(Tools.Tools.UnTrim(m_User.Name.ToUpper(), 15), Tools.Tools.UnTrim(ShortName, 15));
              
                if (strRecordUserAndDossier.Equals(strWantedUserAndDossier))
                {

                    // The path is still empty here. Name and PathName are assigned again once the
                    // search below has found the path.
                    strObdalinPath = strObdalinPath.Trim();                    
                    // Delete the "\" if it is present 
                    if (strObdalinPath.EndsWith("\\") || strObdalinPath.EndsWith("/"))
                    {                        
                        strObdalinPath = strObdalinPath.Substring(0, strObdalinPath.Length - 1);
                    }
                     m_Socparam.Name =ShortName.Trim();
                    // put the name in the socparam.ShortName
                    m_Socparam.PathName = strObdalinPath.Trim();

                    
                    // A wrong password stops the call here, so no collection has received an Excel
                    // reference yet and the dossier files stay closed.
                    if (!(m_User.CheckPassword(m_User.Name, ShortName)))
                    {
                        Log.Error = "Bad password";                       
                        return DossierReturnValue.UserPasswordFailed;

                    }
                    // The rights string is read from the record's PATH field. The check below uses
                    // the character at index 36, so a shorter string makes Substring throw.
                    m_User.Rights = (string)m_DB.GetFieldValue("USERS->PATH");
                    m_User.Language = (string)m_DB.GetFieldValue("USERS->LANGUAGE");
                    
                    if (m_User.IsAdministrator())
                    {
                        m_bIsAccessToAllAccounts = true;
                    }
                    else
                    {                      
                        // Non-administrators get full account access unless the character at index
                        // 36 of their rights is "1".
                        m_bIsAccessToAllAccounts = (this.User.Rights.Substring(36, 1) != "1");
                    }

                    // A second scan from the top looks for the SYSTEM record of the same dossier,
                    // whose PATH field gives the dossier folder.
                    m_DB.MoveTop();
                    while (!m_DB.SelectionEof())
                    {
                        strRecordUserAndDossier = string.Concat(m_DB.GetFieldValue("USERS->NAME"), m_DB.GetFieldValue("USERS->CODESOC"));
                        strWantedUserAndDossier = string.Concat(Tools.Tools.UnTrim("SYSTEM", 15), Tools.Tools.UnTrim(m_Socparam.Name, 15));
                        if (!bIsLocal)
                        {
                            // SEE THE INFORMATION ABOUT THE SYSQDOSS FOLDER, NORMALLY IS THE SAME AS THE OTHER ONE FOR THE MAIN USED BY THIS
                            if (strRecordUserAndDossier.Equals(strWantedUserAndDossier))
                            {
                                // Only the first SYSTEM match is used; break leaves the inner
                                // loop, and the outer break follows.
                                strObdalinPath = (string)m_DB.GetFieldValue("USERS->PATH");
                                break;
                            }
                        }
                        else
                        {
                            // Local dossier(s)
                            strObdalinPath = m_Param.MainPath;
                            // Local dossiers live under the main path, e.g. "D:\Obdalin" with code
                            // "ACME" gives "D:\Obdalin\data\ACME\". The path is built the same way
                            // on every pass until the table ends.
                            if (!strObdalinPath.EndsWith("\\")) { strObdalinPath += "\\"; }
                            strObdalinPath = strObdalinPath + "data" + "\\" + ShortName + "\\";                            
                        }
                        // The inner loop leaves the cursor at the SYSTEM record or at end of
                        // table, and the break that follows stops the outer scan.
                        m_DB.MoveNext();
                    }
                    // exit the loop when Eof
                    break;
                }
                // Advances only when the current record belongs to another user or dossier.
                m_DB.MoveNext();
            }

            // if empty the dossier does not exist in users.dbf
            if (string.IsNullOrEmpty(strObdalinPath))
            {
                // An empty path means either no record matched this user and dossier, or no SYSTEM
                // record was found for a non-local dossier.
                Log.Error = "Cannot find path";
                return DossierReturnValue.PathNotAvailable;
            }
           
            // get the excel app link
            try
            {
                // Attaches to an Excel instance that is already running and never starts one. If
                // none is available, every collection below gets null.
                m_ExcelApp =
                    (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject(
                        "Excel.Application");
            }
            catch (COMException)
            {
                m_ExcelApp = null;
            }
            catch
            {
                m_ExcelApp = null;
            }
            // All collections share the one Excel reference, so releasing it through ReleaseExcel
            // affects all of them.
            m_Suppliers.ExcelApp = m_ExcelApp;
            m_Customers.ExcelApp = m_ExcelApp;
            m_Account.ExcelApp = m_ExcelApp;
            m_AnalyticalTrans.ExcelApp = m_ExcelApp;
            if (m_SQL != null)
            {
                m_SQL.ExcelApp = m_ExcelApp;
            }           
            // Removes one trailing separator, e.g. "D:\Data\ACME\" becomes "D:\Data\ACME", because
            // the parameter file name is appended with its own backslash.
            strObdalinPath = strObdalinPath.Trim();
            if (strObdalinPath.EndsWith("\\") || strObdalinPath.EndsWith("/"))
            {
                strObdalinPath = strObdalinPath.Substring(0, strObdalinPath.Length - 1);
            }
            m_Socparam.Name = ShortName.Trim();

            // put the name in the socparam.ShortName
            m_Socparam.PathName = strObdalinPath.Trim();
            // The database now points at the new dossier's parameters and at the analytical object
            // Login created, which is null if no Login got that far.
            m_DB.CurrentSocParam = m_Socparam;
            // Analytical information
            m_DB.CurrentSocParamAnalytical = m_Analytical;
            if (m_SQL != null)
            {
                m_SQL.SocParam = m_Socparam;
                m_SQL._user = m_User;
                m_SQL.CurrentDBClass = this.m_DB;
            }

            // Open the dossier
            if (!File.Exists(m_Socparam.PathName + "\\" + m_Socparam.Name + "_PARAM.DBF"))
            {               
                Log.Error = "Cannot find param params";
                return DossierReturnValue.CannotAccessToFolder;
            }
            else
            {
                // The existence check comes first so that a missing folder is reported as
                // CannotAccessToFolder and a failed open as DossierNotAccessible.
                if (!(m_DB.OpenFileParam(m_Socparam.PathName, m_Socparam.Name, "SHARED")))
                {                                
                    Log.Error = "Cannot open parameters file";
                    return DossierReturnValue.DossierNotAccessible;
                }
                // The first character of the install serial selects where the module number comes
                // from; strObdalinPath is reused here to hold the raw module value.
                string sserial = m_ObdalinIni.ReadValue("Install", "Serial");
                strObdalinPath = "";
                string strLicensingMode = sserial.Substring(0, 1);
                // Any character other than the three handled leaves the module number and voucher
                // fields as they were before this call.
                switch (strLicensingMode)
                {
                    case " ":
                        // Demo mode returns before the transaction collections are created, so
                        // they stay null, or keep the ones from an earlier dossier.
                        return DossierReturnValue.DemoVersion;
                    case "1":
                        // In this case the modules are read from the vouchers
                        strObdalinPath = m_ObdalinIni.ReadValue("Fiduc", "Fiduc_Modules");
                        try
                        {
                            // A numeric value from the Fiduc section becomes the module number.
                            // Only FormatException is caught, so a value too large for Int32
                            // throws out of OpenDossier.
                            m_ModuleNumber = Convert.ToInt32(strObdalinPath);
                            m_Socparam.NEWVOUCHER = false;
                            m_Socparam.NEWMODULE_NUMBER = "";
                        }
                        catch (FormatException)
                        {                     
                            // A non-numeric value is kept as text and marks new-style vouchers,
                            // and the module number keeps its previous value.
                            m_NEWMODULE_NUMBER = strObdalinPath;                          
                            m_bNEWVOUCHER = true;      
                        }
                        break;
                    case "9":
                        m_DB.ActivateAlias("PARAM");
                        // Looks for the live SOC_MODULES record in the dossier's PARAM table. If
                        // there is none, the module fields are left as they were.
                        if (m_DB.Locate("UPPER(ID)='SOC_MODULES' .AND. .NOT. DELETED()", true))
                        {
                            object oModuleValue = m_DB.GetFieldValue("VALUE");
                            if (oModuleValue != null)
                            {
                                strObdalinPath = (string)oModuleValue;
                                try
                                {                       
                                    // The value is trimmed before parsing here, unlike the ini
                                    // value in the case above.
                                    m_ModuleNumber = Convert.ToInt32(strObdalinPath.Trim());
                                }
                                catch (FormatException)
                                {                                   
                                    m_NEWMODULE_NUMBER = strObdalinPath;                                   
                                    m_bNEWVOUCHER = true;                            
                                }
                            }
                        }
                        break;
                }
                // Set information to socparam
                m_Socparam.NEWVOUCHER = m_bNEWVOUCHER;
                m_Socparam.NEWMODULE_NUMBER = m_NEWMODULE_NUMBER;
                m_Socparam.ObdalinIni = m_ObdalinIni;
                m_Socparam.LoginSucceeded = m_nLoginSucceeded;
                m_Socparam.ModuleNumber = m_ModuleNumber;
                m_Param.ShowArchivedBookyears = false;

                // Archived book years are always hidden when a dossier opens, and the dossier list
                // takes the same setting.
                if (m_Param == null) { m_Param = new Param(); }
                m_Param.CurrentSocParam = m_Socparam;
                m_Param.ModuleNumber = m_ModuleNumber;
                m_Param.LoginSucceeded = m_nLoginSucceeded;
                if (m_DB.MainPath != null && m_DB.MainPath != "") { m_Param.MainPath = m_DB.MainPath; }      
                if (m_Companies != null) { m_Companies.ShowArchivedBookyears = m_Param.ShowArchivedBookyears; }
                // The book-year collection is refilled from the new dossier's parameters and
                // replaces the object that Init created.
                m_Param.FillCollectionOfBookyears();
                m_Bookyear = m_Param.BookYears;

                if (m_Companies != null) { m_Companies.LoginSucceeded = m_nLoginSucceeded; }

                if (m_SQL != null)
                {
                    m_SQL.IsAccessToAllAccounts = m_bIsAccessToAllAccounts;
                }

                //intialization of the Account transactions
                m_AccountTrans = new AccountTransactions();
                // Each transaction collection is created again for every opened dossier and gets
                // the same database, SocParam, Param, Excel and Options, differing only in Type.
                m_AccountTrans.SocParam = m_Socparam;
                m_AccountTrans.CurrentDB = m_DB;
                m_AccountTrans.Param = this.Param;
                m_AccountTrans.Type = (int)WBApiTAccounttype.ACCOUNT;
                m_AccountTrans.Genre = (int)WBApiTGenretype.GENRE_DATA;
                m_AccountTrans.ExcelApp = m_ExcelApp;
                m_AccountTrans.Options = m_Options;
                m_AccountTrans.IsAccessToAllAccounts = m_bIsAccessToAllAccounts;
                // intialization of the Customer transactions 
                m_CustomerTrans = new AccountTransactions();
                m_CustomerTrans.SocParam = m_Socparam;
                m_CustomerTrans.CurrentDB = m_DB;
                m_CustomerTrans.Param = this.Param;
                m_CustomerTrans.Type = (int)WBApiTAccounttype.CUSTOMER;
                m_CustomerTrans.Genre = (int)WBApiTGenretype.GENRE_DATA;
                m_CustomerTrans.ExcelApp = m_ExcelApp;
                m_CustomerTrans.Options = m_Options;
                m_CustomerTrans.IsAccessToAllAccounts = m_bIsAccessToAllAccounts;
                // initialization of the Supplier transactions
                m_SupplierTrans = new AccountTransactions();
                m_SupplierTrans.SocParam = m_Socparam;
                m_SupplierTrans.CurrentDB = m_DB;
                m_SupplierTrans.Param = this.Param;
                m_SupplierTrans.Type = (int)WBApiTAccounttype.SUPPLIER;
                m_SupplierTrans.Genre = (int)WBApiTGenretype.GENRE_DATA;
                m_SupplierTrans.ExcelApp = m_ExcelApp;
                m_SupplierTrans.Options = m_Options;
                m_SupplierTrans.IsAccessToAllAccounts = m_bIsAccessToAllAccounts;
                // The account collections created by Init get the access flag here, the same value
                // as the transaction collections.
                if (m_Account != null) { m_Account.IsAccessToAllAccounts = m_bIsAccessToAllAccounts; }
                if (m_Suppliers != null) { m_Suppliers.IsAccessToAllAccounts = m_bIsAccessToAllAccounts; }
                if (m_Customers != null) { m_Customers.IsAccessToAllAccounts = m_bIsAccessToAllAccounts; }
                // initialization of the Tables
                m_Tables = new Tables();
                m_Tables.SocParam = m_Socparam;
                m_Tables.CurrentDB = m_DB;
                m_Tables.ExcelApp = m_ExcelApp;
                m_Tables.Options = Options;
                // Created here if no Login has created it yet, so the dossier always has an
                // analytical parameter object.
                if (m_Analytical == null)
                {
                    m_Analytical = new SocParamAnalytical();
                }
                m_Analytical.Param = m_Socparam;
                m_Analytical.ModuleNumber = m_ModuleNumber;
                m_Analytical.LoginSucceeded = m_nLoginSucceeded;

                // The add-in check runs only when Excel is running. Add-ins are scanned in AddIns2
                // first and then in AddIns.
                if (m_ExcelApp != null && m_ExcelApp.Workbooks != null)
                {
                    //Check if the addin is open
                    for (int i = 1; i <= m_ExcelApp.AddIns2.Count; i++)
                    {
                        try
                        {
                            // COM collections are indexed from 1, so the loop runs from 1 to
                            // Count.
                            Microsoft.Office.Interop.Excel.AddIn addIn = m_ExcelApp.AddIns2[i];
                            if (addIn.IsOpen)
                            {
                                // Finding either add-in name makes the result depend on the
                                // licence for module 2; an add-in that is not open is skipped.
                                if (addIn.Name == "Obdalin.xla" || addIn.Name == "Obdalin64.xla")
                                {                                  
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(addIn);
                                    addIn = null;
                                    // The add-in reference was already released above, so only the
                                    // licence test remains before returning.
                                    if(m_Socparam.IsModuleRegistered(m_ModuleNumber, 2))
                                        return DossierReturnValue.Succeeded;
                                    else
                                    {                                      
                                        Log.Error = "You do not have the license to use the module 'Obdalin for Excel'";                                       
                                        return DossierReturnValue.LicensingIsNotCorrect;
                                    }
                                }
                            }
                            // Add-ins that do not match are released at once. Any COM error on one
                            // entry is swallowed and the scan goes on.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(addIn);
                            addIn = null;
                        }
                        catch { }
                    }
                    // Same check as the loop above, repeated over the AddIns collection.
                    for (int i = 1; i <= m_ExcelApp.AddIns.Count; i++)
                    {
                        try
                        {
                            Microsoft.Office.Interop.Excel.AddIn addIn = m_ExcelApp.AddIns[i];
                            if (addIn.IsOpen)
                            {
                                if (addIn.Name == "Obdalin.xla" || addIn.Name == "Obdalin64.xla")
                                {                                    
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(addIn);
                                    addIn = null;
                                    if (m_Socparam.IsModuleRegistered(m_ModuleNumber, 2))
                                        return DossierReturnValue.Succeeded;
                                    else
                                    {                                      
                                        Log.Error = "You do not have the license to use the module 'Obdalin for Excel'";                           
                                        return DossierReturnValue.LicensingIsNotCorrect;
                                    }
                                }
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(addIn);
                            addIn = null;
                        }
                        catch { }
                    }
                }
            }
            // Reached when Excel is not running or neither add-in is open; the licence for module
            // 2 is then not checked.
            return DossierReturnValue.Succeeded;
        }

        /// <summary>
        ///     CHECK THE LAST OPERATION EXECUTED ON THE COM
        /// </summary>
        /// <param name="currentoperation"></param>
        /// <returns></returns>
        private long CheckPreviousOperation(long currentoperation)
        {
        
            // The last error is cleared before the check, so a successful check also wipes any
            // earlier message.
            Log.Error = "";
            // Only operation 1 has a rule: it fails while the Init marker is 0. Any other code
            // passes.
            if (currentoperation == 1)
            {
                //OnlyInit
                if (m_nLoginSucceeded == 0)
                {
                    Log.Error = ("Please init before");                   
                    return 1;
                }
                return 0;

            }
            else
            {
                return 0;
            }

        }

        /// <summary>
        ///     LOADFIELDDEF THIS WILL BE THE EQUIVALENCE OF THE .LOADFIELDLIST WHICH WAS NOT WORKING
        /// </summary>

        public void LoadFieldDefs()
        {
            // load Supplier
            if (m_Suppliers != null) { m_Suppliers.LoadFieldDefs(); }
            // The transaction collections and Tables exist only after OpenDossier, so calling this
            // before that loads only the three account collections.
            if (m_Customers != null) { m_Customers.LoadFieldDefs(); }
            if (m_Account != null) { m_Account.LoadFieldDefs(); }
            if (m_SupplierTrans != null) { m_SupplierTrans.LoadFieldDefs(); }
            if (m_CustomerTrans != null) { m_CustomerTrans.LoadFieldDefs(); }
            if (m_AccountTrans != null) { m_AccountTrans.LoadFieldDefs(); }
            if (m_Tables != null) { m_Tables.LoadFieldDefs(); }
            if (m_AnalyticalTrans != null) { m_AnalyticalTrans.LoadFieldDefs(); }
        }

        /// <summary>
        ///     DEFINE LAIS VARIOUS FOR SQL QUERIONS IN THE VARIABLESQL CLASS;
        /// </summary>
        private void VariablesForSQLQueries()
        {
            // Both the database and the SocParam must exist; otherwise only the last error is set
            // and the previous variables are kept.
            if (m_DB == null)
            {                
                Log.Error = ("No db object initialized");
                return;
            }
            if (m_Socparam == null)
            {                
                Log.Error = ("No Socparam object initialized");
                return;
            }
            string strPreviousAlias;
            string strCurrentBookYearNum;
            string strIndiceGLCentral;
            string strCentralReportAccount;
            string strFullBooyearReport;
            string strCurrentBookYearCurrency;
            
            // ACF is one of the year's files, so before OpenBookYear this returns without changing
            // the variables.
            if (!m_DB.IsAlias("ACF")) {
                return;
            }
            // From here the variables are rebuilt from scratch, and the alias that was active is
            // saved so it can be restored at the end.
            VariablesSQL = null;
            // get the previous alias
            strPreviousAlias = m_DB.GetCurrentAlias();

            strCurrentBookYearNum = m_Socparam.CurrentBookYearNum.ToString();
            // SigIndiceOfYear(0) gives the number appended to GLCENTRAL to name the index used
            // below, and it is also stored as CurrentBookyearIndice.
            strIndiceGLCentral = m_Socparam.SigIndiceOfYear(0).ToString();
            strCurrentBookYearCurrency = m_Socparam.SocCurrency(m_Socparam.CurrentBookYearNum.ToString());
            strCentralReportAccount = "";
            
            
            // The flag is stored as text, "1" for a full-year report and "0" otherwise.
            strFullBooyearReport = m_Socparam.IsFullBookYearReport ? "1" : "0";

            // Take the account central report
            m_DB.AddQuery("ACF", "BROWSEACF", "GLCENTRAL" + strIndiceGLCentral, "", 0, "", "", "NO_COMMENT");
            // Opens a browse of ACF ordered by the year's GLCENTRAL index, so the seek below
            // searches that index.
            m_DB.ActivateQuery("BROWSEACF");

            m_DB.MoveTop();
            // When no key REP67 is found, the central report account variable stays empty.
            if (Db.SeekKey("REP67")) { strCentralReportAccount = m_DB.sx_GetString("ACF->NUMBER").Trim(); }
            VariablesSQL = new Obdalin.Classes.SQL.VariablesSQL();
            VariablesSQL.ADD("CentralReportAccount", strCentralReportAccount);
            VariablesSQL.ADD("CurrentBookYearNumber", strCurrentBookYearNum);
            VariablesSQL.ADD("CurrentBookyearIndice", strIndiceGLCentral); // "1" -->Num in index
            VariablesSQL.ADD("IsFullBookyearReport", strFullBooyearReport);
            // The previous year is the current number minus one, e.g. 5 gives "4". Its rate
            // variable is "40.3399" when that year's currency is "BEF", otherwise "1".
            VariablesSQL.ADD("PreviousBookyearCurrencyRate", m_Socparam.SocCurrency((m_Socparam.CurrentBookYearNum - 1).ToString()) == "BEF" ? "40.3399" : "1");
            VariablesSQL.ADD("PreviousBookyearCurrency", m_Socparam.SocCurrency((m_Socparam.CurrentBookYearNum - 1).ToString()));
            VariablesSQL.ADD("CurrentBookyearCurrency", strCurrentBookYearCurrency);
            // Reactivates the alias that was current on entry, since the browse changed it.
            m_DB.ActivateAlias(strPreviousAlias);
        }

        /// <summary>
        /// GET THE SIMULATION INFORMATION
        /// </summary>
        /// <returns></returns>
        private bool IsSimulatedTransactionsPresent()
        {
            // Returns false, and sets the last error, when the database or the SocParam is
            // missing; a missing DBK alias also gives false.
            if (m_DB == null)
            {
                Log.Error = ("No DB object");
                return false;
            }
            if (m_Socparam == null)
            {
                Log.Error = ("No Socparam object");
                return false;
            }
            string strSimulationJournalId = "";            
            string strPreviousAlias;
            strPreviousAlias = m_DB.GetCurrentAlias(); 
            bool isSimulatedTransactionsPresent = false;
            // Without the DBK alias the saved alias is not restored, but nothing was activated in
            // that case.
            if (m_DB.IsAlias("DBK"))
            {
                // Builds a temporary DBK selection on the ID index, scans it and removes it before
                // the ACT query.
                m_DB.AddQuery("DBK", "DBKSIMUL", "ID", "", 0, "5", "5", "NO COMMENT");
                m_DB.ActivateQuery("DBKSIMUL");
                while (!m_DB.SelectionEof())
                {
                    // A journal whose DBKTYPE2 is "6" is taken as the simulation journal. When
                    // several match, the last one scanned wins.
                    if (m_DB.GetFieldValue("DBKTYPE2").ToString() == "6")
                    {
                        strSimulationJournalId = m_DB.GetFieldValue("DBKID").ToString();
                    }
                    m_DB.MoveNext();
                }
                // The selection is removed right after the scan, so the query name can be used
                // again on the next call.
                m_DB.RemoveQuery("DBKSIMUL");
                // Write information SQL
                if (strSimulationJournalId != "")
                {
                    // The ACT selection on the JNL index is limited to a single key, the journal
                    // id followed by ValYear of the current year, so any record it finds belongs
                    // to that journal and year.
                    m_DB.AddQuery("ACT", "ACTSIMUL", "JNL", "", 0, strSimulationJournalId + Tools.Tools.ValYear(m_Socparam.CurrentBookYearNum), strSimulationJournalId + Tools.Tools.ValYear(m_Socparam.CurrentBookYearNum), "NO COMMENT");
                    m_DB.ActivateQuery("ACTSIMUL");
                    // Only whether the selection has any records matters; the records themselves
                    // are not read.
                    if (m_DB.SelectionRecCount != 0)
                    {
                        isSimulatedTransactionsPresent = true;
                    }
                    m_DB.RemoveQuery("ACTSIMUL");
                }
                // The alias active on entry is restored only when there was one.
                if (strPreviousAlias != "")
                {
                    m_DB.ActivateAlias(strPreviousAlias);
                }
            }
            // False means no simulation journal was found or it has no entries in this year.
            return isSimulatedTransactionsPresent;
        }

        /// <summary>
        ///     FUNCTION CALLED TO OPEN AND CREATE SQL FILE
        /// </summary>        
        private void OpenSqlFile()
        {
            string strFile = "";            
            int bFirstVersion = 0;
            string strIndex = "";          
            // Both file names come from getpath, which always ends with a separator. bFirstVersion
            // is always 0, so the index path is always set.
            strFile = getpath + "WbSql.DBF";  
            if (bFirstVersion == 0)
            {               
                strIndex = getpath + "WbSql.cdx";
            }
            // The query table is opened in exclusive mode under the alias SQL.
            m_DB.OpenFileExternal("SQL", strFile, "EXCLUSIVE", false, false);
            // Both indexes key on the upper-cased IDSTR of live records. Deleted records get 100
            // spaces as their key, so they group together instead of matching real ids.
            DbClass.IndexStructure sqlIndex = new DbClass.IndexStructure("SQL", "ID", strIndex, "iif(.not. deleted(),upper(IDSTR),space(100))", DbClass.IndexStructure.IndexType.idxNone, DbClass.IndexStructure.IndexDirection.idxAscend);
            m_DB.CreateNewIndexes(sqlIndex);
            // The second index uses the same expression but is unique, so no two live records
            // share an upper-cased IDSTR.
            sqlIndex = new DbClass.IndexStructure("SQL", "IDUNIQUE", strIndex, "iif(.not. deleted(),upper(IDSTR),space(100))", DbClass.IndexStructure.IndexType.idxUnique, DbClass.IndexStructure.IndexDirection.idxAscend);
            m_DB.CreateNewIndexes(sqlIndex);
        }

        /// <summary>
        /// FUNCTION CALLED TO PUT IN CLIPBOARD
        /// </summary>
        public string PutInClipBoard
        {
            set
            {
                // The clipboard is cleared even when the value is null or empty, so such a value
                // simply empties it. System.Windows.Forms.Clipboard needs an STA thread.
                System.Windows.Forms.Clipboard.Clear();
                if (value != null && value != "")
                {
                    System.Windows.Forms.Clipboard.SetText(value);
                }
            }
        }

        /// <summary>
        ///		Cette Class est utilisée pour la gestion des logs
        /// </summary>
        public static class Log
        {

            /// <summary>
            /// Création XmlDocument pour sauvegarder le fichier log
            /// </summary> 
            private static XmlDocument m_xmlLogFile = null;
            // Booléen pour déterminer s'il y a possibilité d'ecrire sur le fichier log
            private static bool m_bCanSaveToFile = true;      
            // Node de la balise <LogLines> 
            private static XmlNode m_logLines = null;
            // Gère la mise en place de logs de type Error
            private static bool m_bIsErrorEnabled = false;
            // Gère la mise en place de logs de type Debug
            private static bool m_bIsDebugEnabled = false;
            // Gère la mise en place de logs de type Warning
            private static bool m_bIsWarningEnabled = false;
            // Gère la mise en place de logs de type Info
            private static bool m_bIsInfoEnabled = false;
            // Gère la mise en place de logs de type Fatal
            private static bool m_bIsFatalEnabled = false;
            // Last error message
            private static string m_LastErrorMessage = "";
            // FilePath
            private static string m_FilePath = "";
            // DBLog
            private static DBLog m_DBlog = null;
            /// <summary>
            /// Lancement des logs
            /// </summary>
            public static void InitLog()
            {       
                // Called from the constructor and from Init. It allows file output again after an
                // earlier failed save and starts an empty DB-information holder.
                m_bCanSaveToFile = true;
                m_DBlog = new DBLog();           
            }

            /// <summary>
            /// Mise en place du log Fatal
            /// </summary>
            public static bool IsFatalEnabled { private get { return m_bIsFatalEnabled; } set { m_bIsFatalEnabled = value; } }

            /// <summary>
            /// Mise en place du log Info
            /// </summary>
            public static bool IsInfoEnabled { private get { return m_bIsInfoEnabled; } set { m_bIsInfoEnabled = value; } }

            /// <summary>
            /// Mise en place du log Warning
            /// </summary>
            public static bool IsWarningEnabled { private get { return m_bIsWarningEnabled; } set { m_bIsWarningEnabled = value; } }

            /// <summary>
            /// Mise en place du log Debug
            /// </summary>
            public static bool IsDebugEnabled { private get { return m_bIsDebugEnabled; } set { m_bIsDebugEnabled = value; } }

            /// <summary>
            /// Mise en place du log Error
            /// </summary>
            public static bool IsErrorEnabled { private get { return m_bIsErrorEnabled; } set { m_bIsErrorEnabled = value; } }

            /// <summary>
            /// Dernier message d'erreur
            /// </summary>
            public static string Error
            {
                get { return m_LastErrorMessage; }
                set
                {      
                    // The message is always kept as the last error, even with error logging off.
                    // An empty value clears it without writing a log line.
                    m_LastErrorMessage = value;
                    // Si le message est vide on enregistre rien
                    if (string.IsNullOrEmpty(value)) { return; }
                    if (IsErrorEnabled)
                    {
                        // Skipping one frame makes frame 0 the code that set Error rather than
                        // this setter; the line number is 0 when no debug symbols are present.
                        StackTrace stackTrace = new StackTrace(1, true);

                        if (stackTrace != null)
                        {
                            StackFrame stackFrame = stackTrace.GetFrame(0);

                            System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                            // Each entry records the caller's class, method and line with severity
                            // "Error".
                            Logtofile(value, methodBase.ReflectedType.Name, methodBase.Name, stackFrame.GetFileLineNumber().ToString(), "Error");
                        }
                        else
                            Logtofile(value, "", "", "", "Error");
                    }
                }
            }

            /// <summary>
            /// Log sous la forme DEBUG pour aider lors du développement
            /// </summary>
            public static void Debug(string strMessage)
            {
                // Debug entries are dropped unless debug logging was turned on; Init always turns
                // it off.
                if (IsDebugEnabled)
                {
                    StackTrace stackTrace = new StackTrace(1, true);

                    if (stackTrace != null)
                    {
                        StackFrame stackFrame = stackTrace.GetFrame(0);

                        System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                        Logtofile(strMessage, methodBase.ReflectedType.Name, methodBase.Name, stackFrame.GetFileLineNumber().ToString(), "Debug");
                    }
                    else
                        Logtofile(strMessage, "", "", "", "Debug");
                }
            }

            /// <summary>
            /// Log sous la forme WARNING pour signaler les warnings
            /// </summary>
            public static void Warning(string strMessage)
            {
                // Warning entries are written only while the warning flag is on, which Init sets.
                if (IsWarningEnabled)
                {
                    StackTrace stackTrace = new StackTrace(1, true);

                    if (stackTrace != null)
                    {
                        StackFrame stackFrame = stackTrace.GetFrame(0);

                        System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                        Logtofile(strMessage, methodBase.ReflectedType.Name, methodBase.Name, stackFrame.GetFileLineNumber().ToString(), "Warning");
                    }
                    else
                        Logtofile(strMessage, "", "", "", "Warning");
                }

            }

            /// <summary>
            /// Log sous la forme INFO pour signaler tout ce qui peut être utile à l'utilisateur
            /// </summary>
            public static void Info(string strMessage)
            {
                // Info entries are written only while the info flag is on; Init turns it off.
                if (IsInfoEnabled)
                {
                    StackTrace stackTrace = new StackTrace(1, true);
                    if (stackTrace != null)
                    {
                        StackFrame stackFrame = stackTrace.GetFrame(0);

                        System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                        Logtofile(strMessage, methodBase.ReflectedType.Name, methodBase.Name, stackFrame.GetFileLineNumber().ToString(), "Info");
                    }
                    else
                        Logtofile(strMessage, "", "", "", "Info");
                }
            }

            /// <summary>
            /// Log sour la forme FATAL pour les gros problèmes
            /// </summary>
            public static void Fatal(string strMessage)
            {
                // Fatal entries are written only while the fatal flag is on. Init enables it, but
                // Fatal calls made before that point depend on earlier settings.
                if (IsFatalEnabled)
                {
                    StackTrace stackTrace = new StackTrace(1, true);
                    if (stackTrace != null)
                    {
                        StackFrame stackFrame = stackTrace.GetFrame(0);

                        System.Reflection.MethodBase methodBase = stackFrame.GetMethod();
                        Logtofile(strMessage, methodBase.ReflectedType.Name, methodBase.Name, stackFrame.GetFileLineNumber().ToString(), "Fatal");
                    }
                    else
                        Logtofile(strMessage, "", "", "", "Fatal");
                }
            }

            /// <summary>
            /// Set current information
            /// </summary>
            public static void SetDBInformation(string ServerPath = "", string SQL = "", string QueryBegin = "", 
                string QueryEnd = "", string QueryFilter = "", string DataBasePath = "", string AliasName = "", string ConnectionMode = "", 
                string FieldName = "")
            {
                // All nine values are replaced on every call, so fields not passed become empty.
                // They are attached to the next log line written and then cleared. InitLog must
                // have run first.
                m_DBlog.ServerPath = ServerPath;
                m_DBlog.SQL = SQL;
                m_DBlog.QueryBegin = QueryBegin;
                m_DBlog.QueryEnd = QueryEnd;
                m_DBlog.QueryFilter = QueryFilter;
                m_DBlog.DataBasePath = DataBasePath;
                m_DBlog.AliasName = AliasName;
                m_DBlog.ConnexionMode = ConnectionMode;
                m_DBlog.FieldName = FieldName;
            }

            private static void Logtofile(string strMessage, string strClassName, string strfunctionName, string strLineNumber, string strSeverity)
            {
                // Double quotes are removed from the message before it is written.
                strMessage = strMessage.Replace("\"", "");
                //Création du Xml s'il n'a pas encore eu la chance d'être créé
                if (m_xmlLogFile == null && m_bCanSaveToFile)
                {
                    // The XML document is created once per process, on the first entry written.
                    // After that, m_bCanSaveToFile no longer stops lines from being added; it is
                    // checked only here.
                    try
                    {
                        m_xmlLogFile = new XmlDocument();
                    }
                    catch (IOException e)
                    {
                        System.Console.WriteLine(e.Message);
                        m_bCanSaveToFile = false;
                        return;
                    }

                    // nous créons la balise <Log/>
                    if (m_xmlLogFile != null)
                    {
                        // The tree is Log, holding ComputerInformation (company, version and path
                        // of the host executable) and LogLines, which receives one LogLine per
                        // entry.
                        XmlNode logNode = m_xmlLogFile.CreateElement("Log");
                        m_xmlLogFile.AppendChild(logNode);

                        // nous créons la balise <ComputerInformation/>
                        XmlNode computerInformationNode = m_xmlLogFile.CreateElement("ComputerInformation");
                        logNode.AppendChild(computerInformationNode);

                        // nous créons les attributs de <ComputerInformation>
                        // nous les ajoutons aussi
                        XmlAttribute computerAttribute = m_xmlLogFile.CreateAttribute("Company");
                        computerInformationNode.Attributes.Append(computerAttribute);
                        computerAttribute.Value = Application.CompanyName;

                        computerAttribute = m_xmlLogFile.CreateAttribute("Version");
                        computerInformationNode.Attributes.Append(computerAttribute);
                        computerAttribute.Value = Application.ProductVersion;

                        computerAttribute = m_xmlLogFile.CreateAttribute("Path");
                        computerInformationNode.Attributes.Append(computerAttribute);
                        computerAttribute.Value = Application.ExecutablePath;

                        // nous créons la balise <LogLines/> dans laquelle ns mettrons les lignes de logs
                        m_logLines = m_xmlLogFile.CreateElement("LogLines");
                        logNode.AppendChild(m_logLines);
                    }
                }

                // s'il n'y pas d'erreur dans la création du document
                if (m_xmlLogFile != null)
                {
                    //  nous creons un <LogLine/> et nous l'ajoutons au node <LogLines/>
                    XmlNode logLineNode = m_xmlLogFile.CreateElement("LogLine");
                    // Every entry adds a LogLine under LogLines, and the whole document, holding
                    // every line since the first entry, is saved again after each one.
                    m_logLines.AppendChild(logLineNode);

                    // nous creons les attributs de <LogLine>
                    XmlAttribute attribute = m_xmlLogFile.CreateAttribute("Date");
                    logLineNode.Attributes.Append(attribute);
                    // Time and date use the current culture's long formats.
                    attribute.Value = DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString();

                    attribute = m_xmlLogFile.CreateAttribute("Class");
                    logLineNode.Attributes.Append(attribute);
                    attribute.Value = strClassName;
                    attribute = m_xmlLogFile.CreateAttribute("Function");
                    logLineNode.Attributes.Append(attribute);
                    attribute.Value = strfunctionName;
                    attribute = m_xmlLogFile.CreateAttribute("Line");
                    logLineNode.Attributes.Append(attribute);
                    attribute.Value = strLineNumber;
                    attribute = m_xmlLogFile.CreateAttribute("Severity");
                    logLineNode.Attributes.Append(attribute);
                    attribute.Value = strSeverity;

                    attribute = m_xmlLogFile.CreateAttribute("Message");
                    logLineNode.Attributes.Append(attribute);
                    // On empêche de couper la chaine de message à si l'on trouve le caractère
                    if (strMessage.IndexOf("\0") != -1)
                    {
                        // The message is cut at the first null character, so only the text before
                        // it is kept.
                        strMessage = strMessage.Substring(0, strMessage.IndexOf("\0"));
                    }
                    attribute.Value = strMessage;

                    // Log DBF informations
                    if (m_DBlog.AddInformationToLog())
                    {
                        // Pending DB information is attached under the LogLine just added and then
                        // cleared, so it appears in only one entry.
                        m_DBlog.Serialize(m_xmlLogFile);
                        m_DBlog.Initialize();
                    }
                    try
                    {
                        // if the directory exist, Save the Xml document to the File
                        if (Directory.Exists(FilePath))
                        {
                            // The folder must already exist; it is not created. The file is
                            // overwritten on each save with the full document.
                            m_xmlLogFile.Save(FilePath + "solnomexlog.xml");
                        }
                        else
                        {
                            // can not save file             
                            m_bCanSaveToFile = false;
                        }

                    }
                    catch (Exception)
                    {
                        // Any save error is swallowed so that logging never makes the calling
                        // operation fail.
                        m_bCanSaveToFile = false;
                    }
                }
            }

            /// <summary>
            /// Path for save Log file
            /// </summary>
            public static string FilePath
            {
                get
                {
                    // A set path gets a trailing backslash added on read and stored back, e.g.
                    // "D:\Logs" becomes "D:\Logs\". The file name is then appended directly.
                    if (!string.IsNullOrEmpty(m_FilePath))
                    {
                        if (!m_FilePath.EndsWith("\\")) { m_FilePath += "\\"; }
                        return m_FilePath;
                    }
                    else
                    {
                        // Without a set path, the main program path is used as it comes from
                        // Tools.Tools.GetObdalinPath.
                        return Tools.Tools.GetObdalinPath();
                    }
                }
                set { m_FilePath = value; }
            }

            /// <summary>
            /// Called by the finalizer; no file is open between saves, so there is nothing to
            /// close.
            /// </summary>
            public static void CloseLogFile()
            {
            }

            /// <summary>
            /// DB Log clss
            /// </summary>
            public class DBLog
            {
                /// <summary>
                /// Holds the database context for the next log entry; every value starts as an
                /// empty string and goes back to empty after being written.
                /// </summary>
                public string ServerPath
                {
                    get { return m_ServerPath; }
                    set { m_ServerPath = value; }
                }
                public string SQL
                {
                    get { return m_SQL; }
                    set { m_SQL = value; }
                }
                public string QueryBegin
                {
                    get { return m_QueryBegin; }
                    set { m_QueryBegin = value; }
                }
                public string QueryEnd
                {
                    get { return m_QueryEnd; }
                    set { m_QueryEnd = value; }
                }
                public string QueryFilter
                {
                    get { return m_QueryFilter; }
                    set { m_QueryFilter = value; }
                }
                public string DataBasePath
                {
                    get { return m_DataBasePath; }
                    set { m_DataBasePath = value; }
                }
                public string AliasName
                {
                    get { return m_AliasName; }
                    set { m_AliasName = value; }
                }
                public string ConnexionMode
                {
                    get { return m_ConnexionMode; }
                    set { m_ConnexionMode = value; }
                }
                public string FieldName
                {
                    get { return m_FieldName; }
                    set { m_FieldName = value; }
                }


                /// <summary>
                /// Empties every field so the values are not repeated on the next log entry.
                /// </summary>
                public void Initialize()
                {
                    m_ServerPath = "";
                    m_SQL = "";
                    m_QueryBegin = "";
                    m_QueryEnd = "";
                    m_QueryFilter = "";
                    m_DataBasePath = "";
                    m_AliasName = "";
                    m_ConnexionMode = "";
                    m_FieldName = "";
                }

                /// <summary>
                /// True when at least one field is non-empty, which is the test Logtofile uses
                /// before writing DB information.
                /// </summary>
                public bool AddInformationToLog()
                {
                    // Check existance of all informations
                    return (m_ServerPath != "" || m_SQL != "" || m_QueryBegin != ""
                        || m_QueryEnd != "" || m_QueryFilter != "" || m_DataBasePath != ""
                        || m_AliasName != "" || m_ConnexionMode != "" || m_FieldName != "");
                }

                /// <summary>
                /// Only non-empty fields become attributes of a DBFInformations element, so an
                /// entry lists only the context that was set.
                /// </summary>
                public void Serialize(XmlDocument xmlFile)
                {
                    XmlNode DBNode = xmlFile.CreateElement("DBFInformations");
                    if (m_ServerPath != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("ServerPath");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_ServerPath;
                    }
                    if (m_SQL != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("SQL");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_SQL;
                    }
                    if (m_QueryBegin != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("QueryBegin");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_QueryBegin;
                    }
                    if (m_QueryEnd != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("QueryEnd");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_QueryEnd;
                    }
                    if (m_QueryFilter != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("QueryFilter");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_QueryFilter;
                    }
                    if (m_DataBasePath != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("DataBasePath");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_DataBasePath;
                    }
                    if (m_AliasName != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("AliasName");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_AliasName;
                    }
                    if (m_ConnexionMode != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("ConnexionMode");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_ConnexionMode;
                    }
                    if (m_FieldName != "")
                    {
                        XmlAttribute attribute = xmlFile.CreateAttribute("FieldName");
                        DBNode.Attributes.Append(attribute);
                        attribute.Value = m_FieldName;
                    }
                    // The element goes under the last LogLine in the document, which is the entry
                    // Logtofile has just appended.
                    xmlFile.SelectSingleNode("Log/LogLines/LogLine[last()]").AppendChild(DBNode);
                }

                /// <summary>
                /// Every field starts empty, so AddInformationToLog is false until SetDBInformation
                /// passes some value.
                /// </summary>
                private string m_ServerPath = "";
                private string m_SQL = "";
                private string m_QueryBegin = "";
                private string m_QueryEnd = "";
                private string m_QueryFilter = "";
                private string m_DataBasePath = "";
                private string m_AliasName = "";
                private string m_ConnexionMode = "";
                private string m_FieldName = "";
            }
        }
    }
}
