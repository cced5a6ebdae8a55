/*
 * Builds the list of CODESOC entries a user may open from the USERS table of a database wrapper,
 * and tests whether an entry also has a separate local copy of its data folder. Init dereferences
 * m_User and m_currentDB, so both must be assigned before it is called; GetCompanyListSorted
 * returns null instead when either is missing. GetCompanyListSorted walks the USERS records once.
 * It maps SYSTEM rows' paths to their codes and collects codes for the current or alternate user.
 * It adds a local-dossier entry when IsLocalDossierExist confirms one, then filters, removes
 * neighbouring duplicates and sorts. While LoginSucceeded is 1, the whole lookup is skipped and a
 * fixed one-entry list is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SolnoMex.Tools;
using Microsoft.Win32;
using static SolnoMex.ObdalinObject64;

namespace SolnoMex {
    /// <summary>
    /// Exposed to COM with a fixed class ID.
    /// </summary>
    [Guid("61304c5f-3982-4769-85d9-d23a8d876dc5")]
    [ComVisible(true)]
    public class Dossiers : IDossiers {
        /// <summary>
        /// Starts at 1, and while it stays 1 GetCompanyListSorted returns its fixed single entry
        /// without touching the database; any other value enables the USERS lookup.
        /// </summary>
        private long m_nLoginSucceeded = 1L;
        /// <summary>
        /// When true, GetCompanyListSorted keeps entries that its archive test marks as archived.
        /// </summary>
        private bool m_bShowArchivedBookyears = false;

        public long LoginSucceeded {
            get { return m_nLoginSucceeded; }
            set { m_nLoginSucceeded = value; }
        }

        public bool ShowArchivedBookyears {
            get { return m_bShowArchivedBookyears; }
            set { m_bShowArchivedBookyears = value; }
        }

        /// <summary>
        /// Set by the caller; its Name selects which USERS rows are collected.
        /// </summary>
        public User m_User;

        /// <summary>
        /// GetCompanyListSorted activates the USERS alias on this wrapper and moves its record
        /// pointer through to the end.
        /// </summary>
        internal DbClass m_currentDB;

        private string m_strMainPath;

        /// <summary>
        /// Dossier folders are built by appending "data\\" directly to this value, so it needs its
        /// trailing backslash.
        /// </summary>
        public string MainPath
        {
            get { return m_strMainPath; }
            set { m_strMainPath = value; }
        }

        public Dossiers()
        {
        }

        /// <summary>
        /// Throws NullReferenceException if m_User or m_currentDB has not been assigned yet.
        /// </summary>
        public void Init()
        {
            string sName = Tools.Tools.InsertCharInString(m_User.Name, ' ', 15);
            m_currentDB.LoadUserCursor(sName, false);
            m_currentDB.LoadPathCursor(false);
        }

        public string[] GetCompanyListSorted()
        {
            string[] strListOfCompanies = null;
            string[] arrSortedList = null;
            long i = 0;
            long j = 0;
            string strLoginName;
            string strFolderName;
            string strClientInUserTable, strPaddedLoginName, sLocalLoginName;
            Dictionary<string,string> pathDic = new Dictionary<string, string>();
            string strHiddenCodes, lastKey;
            bool bIsArchived = false;
            
            // LoginSucceeded is 1 unless changed, so callers get this single fixed entry without
            // any database access.
            if (m_nLoginSucceeded == 1L)
            {
                strListOfCompanies = new string[1];
                strListOfCompanies[0] = "PARFILUX";

                return strListOfCompanies;
            }

            if (m_currentDB == null || m_User == null) {
                return null;
            }

            strLoginName = m_User.Name;

            // Without a USERS alias or with a blank login name there is nothing to match, so null
            // is returned.
            if (! m_currentDB.IsAlias("USERS") || strLoginName.Trim() == "") {
                return null;
            }

            m_currentDB.ActivateAlias("USERS");

            // The alternate name is item 1 of the list returned for this user, given the same
            // width-15 treatment as the login name so the exact comparison below can match it
            // against the raw NAME field.
            sLocalLoginName = Tools.Tools.InsertCharInString(Tools.Tools.GetItemFromList(m_User.GetAlternateUsernameAndDossier(Tools.Tools.InsertCharInString(strLoginName,' ',15),false),1),' ', 15);
            //If no data, then make sure Local dossier is empty
            if (sLocalLoginName.Trim() == "")
            {
                sLocalLoginName = Tools.Tools.InsertCharInString("", '=', 15);
            }
            // For users other than SYSTEM, any entry whose "$code$" appears in this string is left
            // out of the result later on.
            if (Tools.Tools.InsertCharInString(strLoginName, ' ', 15) != Tools.Tools.InsertCharInString("SYSTEM", ' ', 15))
            {
                strHiddenCodes = "$USERS$GROUPS$";
            }
            else
            {
                strHiddenCodes = "";
            }

            // One pass over every USERS record: the first branch gathers SYSTEM rows, the second
            // this user's rows, and a record hits both when the user is SYSTEM.
            m_currentDB.MoveTop();
            strPaddedLoginName = Tools.Tools.InsertCharInString(strLoginName, ' ', 15);

            while (!m_currentDB.SelectionEof())
            {

                if (m_currentDB.GetFieldValue("USERS->NAME").ToString().Trim() == "SYSTEM")
                {
                    strClientInUserTable = m_currentDB.GetFieldValue("USERS->CODESOC").ToString().Trim().ToUpper();
                    strFolderName = m_currentDB.GetFieldValue("USERS->PATH").ToString().Trim(); //Globalpath
                    // Maps each trimmed PATH to its upper-cased CODESOC; a repeated path keeps the
                    // code of its first row, and the local-dossier check below looks a path up
                    // from a code.
                    if (!pathDic.ContainsKey(strFolderName))
                        pathDic.Add(strFolderName, strClientInUserTable);
                    if (strFolderName[strFolderName.Length-1] != '\\')
                        strFolderName += '\\';
                }
                // Exact, untrimmed comparison with the width-15 forms of the login and alternate
                // names, so NAME must be stored in that form to match.
                if (m_currentDB.GetFieldValue("USERS->NAME").ToString() == strPaddedLoginName ||
                    m_currentDB.GetFieldValue("USERS->NAME").ToString() == sLocalLoginName)
                {
                    string Etat_BkyEnc = m_currentDB.GetFieldValue("CODESOC").ToString().Trim(); //Is Locked Bookyear

                    //Do not take locked Bookyear into account.
                    bIsArchived = false;
                    // An entry counts as archived when a dash, not its first character, is
                    // followed by exactly four characters parsing to a number above 1900:
                    // "ABC-2019" is archived; "ABC-19", "-2019" and "ABC-20X9" are not, the last
                    // throwing a FormatException that is caught and leaves the flag false.
                    int pos = Etat_BkyEnc.LastIndexOf('-');
                    if (pos != -1) {
                        try {
                            bIsArchived = (Etat_BkyEnc.Length - pos - 1 == 4 && Convert.ToInt64(Etat_BkyEnc.Substring(pos + 1)) > 1900 && pos != 0);
                        }
                        catch (FormatException fe)
                        {

                        }
                    }

                    if (bIsArchived == false || m_bShowArchivedBookyears == true)
                    {
                        if (strListOfCompanies == null)
                        {
                            strListOfCompanies = new string[1];
                        }
                        else
                        {
                            strListOfCompanies = (string[]) Tools.Tools.ResizeArray(strListOfCompanies, strListOfCompanies.Length+1);
                        }

                        // The raw, untrimmed CODESOC is stored; trimming happens only in the
                        // hidden-code check later.
                        strListOfCompanies[strListOfCompanies.Length - 1] = m_currentDB.GetFieldValue("CODESOC").ToString();
                        
                        //Check for Dupplication in case of local dossier
                        string ClientInUserTable = m_currentDB.GetFieldValue("USERS->CODESOC").ToString().Trim().ToUpper();
                        // A second entry, the upper-cased code plus the local-dossier caption, is
                        // added when a SYSTEM row mapped a path to this code and
                        // IsLocalDossierExist finds a separate copy; being nested, it is also
                        // subject to the archive filter.
                        if (pathDic.ContainsValue(ClientInUserTable) && 
                                IsLocalDossierExist(Tools.Tools.findFirstKeyByValue(pathDic, ClientInUserTable), m_currentDB.GetFieldValue("USERS->CODESOC").ToString().Trim()) == true)
                        {
                           j++;

                            strListOfCompanies = (string[])Tools.Tools.ResizeArray(strListOfCompanies, strListOfCompanies.Length + 1);
                            strListOfCompanies[strListOfCompanies.Length - 1] = m_currentDB.GetFieldValue("USERS->CODESOC").ToString().Trim().ToUpper() + " " + Tools.ConstVariables.LOCAL_DOSSIER_CAPTION;
                        }
                        i++;
                    }
                }
                m_currentDB.MoveNext();
            }

            j = 0;
            // Sentinel for the first comparison, so the first entry examined is not skipped.
            lastKey = "@@@@@@@@@@@@@@@@";

            if (strListOfCompanies != null) {
                // Walks the list backwards, skipping an entry equal to the one just before it in
                // this walk and any listed in strHiddenCodes; since this runs before sorting, only
                // neighbouring duplicates go. For ["A","A","USERS","B"] and a non-SYSTEM user the
                // walk keeps B and A, sorted to ["A","B"].
                for (i = strListOfCompanies.Length - 1; i >= 0; i--) {
                    if (! (strListOfCompanies[i] == lastKey)) {
                        // With an empty strHiddenCodes, as for SYSTEM, IndexOf returns -1 for
                        // every entry, so nothing is hidden.
                        if (strHiddenCodes.IndexOf("$" + strListOfCompanies[i].Trim() + "$") == -1) {
                            if (arrSortedList == null) {
                                arrSortedList = new string[1];
                            } else {
                                arrSortedList = (string[]) Tools.Tools.ResizeArray(arrSortedList, arrSortedList.Length+1);
                            }
                            arrSortedList[j] = strListOfCompanies[i];
                            j++;
                        }
                    }
                    lastKey = strListOfCompanies[i];
                }
                if (arrSortedList != null) {
                    Array.Sort(arrSortedList);
                }
            } else {
                Log.Error = "No information found for user : " + strLoginName;
            }

            // Null when no rows matched (after logging) or when every entry was filtered out.
            return arrSortedList;
        }

        /// <summary>
        /// True only when the standard folder holds &lt;code&gt;_param.dbf and PathInUsersFile is a
        /// different location, either a UNC path naming another computer or a folder where a probe
        /// file does not appear. Null arguments, the standard path itself, a missing param file and
        /// any exception during the probe give false.
        /// </summary>
        public Boolean IsLocalDossierExist(string PathInUsersFile, string MyShortName )
        {
            int Pos = 0;
            string TempComputerName = null;
            string TempValueFileName = null;
            string strUserComputerName = "";

            if (PathInUsersFile == null || MyShortName == null)
            {
                Log.Error = "No PathInUsersFile or MyShortName";
                return false;
            }

            //Check if PathInUsersFile is different than the standard path
            if (PathInUsersFile.ToUpper().Trim() != (MainPath + "data\\" + MyShortName + "\\").ToUpper().Trim())
            {
                if (!PathInUsersFile.EndsWith("\\")) PathInUsersFile += "\\";
                //Extract the Computer Dns name
                if (PathInUsersFile.Substring(0, 2) == "\\\\")
                {
                    TempComputerName = PathInUsersFile.Substring(2);
                    Pos = TempComputerName.IndexOf("\\");
                    if (Pos != -1)
                        strUserComputerName = TempComputerName.Substring(0, Pos);
                }

                string sPath = m_strMainPath + "data\\" + MyShortName + "\\";
                if (File.Exists(sPath + MyShortName + "_param.dbf") == true)
                {
                    //If user on another computer then load for safety the local dossier
                    if ((strUserComputerName != Tools.Tools.GetComputerName()) && (strUserComputerName != ""))
                    {
                        return true;
                    }
                    else
                    {
                        int iCnt = Directory.GetFiles(sPath).Length; // Simple file count

                        // Only a random name is needed here; nothing is created in the temp folder.
                        TempValueFileName = Path.GetRandomFileName();
                        try
                        {
                            // An empty file is created in the standard folder and looked for under
                            // PathInUsersFile; if it shows up there, both paths reach the same
                            // folder and false results. It is deleted before returning, and any
                            // failure, including denied access, gives false.
                            File.Create(m_strMainPath + "data\\" + MyShortName + "\\" + TempValueFileName).Close();

                            bool bReturn = (!File.Exists(PathInUsersFile + TempValueFileName));

                            File.Delete(m_strMainPath + "data\\" + MyShortName + "\\" + TempValueFileName);

                            return bReturn; 
                        }
                        catch (UnauthorizedAccessException UAEx)
                        {
                            //Unauthorized Access
                            return false;
                        }
                        catch (Exception e)
                        {
                            //Other issue when testing
                            return false;
                        }
                    }
                }
            }
            return false;
        }

    }
}
