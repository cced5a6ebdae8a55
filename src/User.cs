/*
 * Represents one project user as a COM-visible object and checks it against the USERS table
 * reached through a shared DbClass. CheckPassword and GetLanguageOfCurrentUser search USERS with a
 * filter expression. GetAlternateUsernameAndDossier runs SQL on a separate connection handle.
 * m_CurrentDBClass must be assigned before any of these calls. The alternate lookup caches its
 * last answer per user name, and the lookups that switch aliases put the caller's alias back
 * afterwards.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using SolnoMex.Tools;
using static SolnoMex.ObdalinObject64;

namespace SolnoMex
{
    #region User
    /// <summary>
    /// This class provide all information and data access linked with a user of a project
    /// </summary>
    [ComVisible(true)]
    [Guid("334b33b3-207c-42f9-b2e8-ec552b580a37")]
    public class User : IUser
    {
        #region private members
        /// <summary>
        /// Shared database wrapper; CheckPassword and GetAlternateUsernameAndDossier use it without
        /// a null check, and only GetLanguageOfCurrentUser tests for null.
        /// </summary>
        internal DbClass m_CurrentDBClass;
        private string m_password = string.Empty;
        /// <summary>
        /// Cached result of GetAlternateUsernameAndDossier, valid only for the name held in
        /// m_CurrentUserNameForAlternateSearch.
        /// </summary>
        private string m_CurrentAlternateUserNameAndDossier =""; // soc
        private string m_CurrentUserNameForAlternateSearch =""; // username

        #endregion

        #region construtors
        /// <summary>
        /// Starts every string as empty so that IsAdministrator and CheckPassword work on a fresh
        /// instance without extra checks.
        /// </summary>
        public User()
        {
            this.Name = "";
            this.Level = "";
            this.Password = "";
            this.Language = "";
            this.Rights = "";
            this.PrefsPath = "";
        }
        #endregion

        #region public members

        public string Name { get; set; }

        public string Level { get; set; }

        public string Language { get; set; }

        public string Password
        {
            get { return m_password; }
            // Stored uppercased, so CheckPassword compares the uppercased form of whatever was
            // assigned.
            set { m_password = value.ToUpper(); }
        }

        public string Rights { get; set; }

        public string PrefsPath { get; set; }

        #endregion

        #region methodes
        public bool CheckPassword(string username, string soc)
        {
            // Leaves USERS as the active alias; Locate then positions USERS on the matching
            // record, which the PASSWORD read below depends on.
            m_CurrentDBClass.ActivateAlias("USERS");

            // SYSTEM may exist for several CODESOC values, so it must also match soc; any other
            // name is matched on NAME alone.
            if (username.ToUpper().Equals("SYSTEM"))
            {
                string strRequest = string.Format("NAME={0} .AND. CODESOC={1} .AND. .NOT. DELETED()",   ToFilterLiteral(Tools.Tools.UnTrim(username.ToUpper(), 15)), ToFilterLiteral(Tools.Tools.UnTrim(soc.ToUpper(), 15)));

                if (!m_CurrentDBClass.Locate(strRequest, true))
                {
                    Log.Warning(string.Format("CheckPassword ->\"{0}\"", strRequest));

                    return false;
                }
            }
            else
            {
                string strRequest = string.Format("NAME={0} .AND. .NOT. DELETED()", ToFilterLiteral(Tools.Tools.UnTrim(username.ToUpper(), 15)));

                if (!m_CurrentDBClass.Locate(strRequest, true))
                {
                    Log.Warning(string.Format("CheckPassword ->\"{0}\"", strRequest));

                    return false;
                }
            }

            // Both sides are padded to 15, so trailing spaces don't matter: "ABC" matches a stored
            // "ABC" followed by 12 spaces.
            if (this.Password.PadRight(15).Equals(Convert.ToString(m_CurrentDBClass.GetFieldValue("USERS->PASSWORD")).PadRight(15)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Quotes a value for a filter expression and splits out embedded quotes, so null gives ''
        /// and O'NEIL gives 'O'+CHR(39)+'NEIL'.
        /// </summary>
        private static string ToFilterLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'+CHR(39)+'") + "'";
        }

        public bool IsAdministrator()
        {
            // True only when the first rights character is "1"; an empty Rights gives false.
            return Rights.StartsWith("1");
        }

        public string GetAlternateUsernameAndDossier(string UserName, bool ForceRecalculation = false)
        {
            string retVal = "";
            string strVrAlias;
            string listpath;
            IntPtr usersdbaccess;
            string strVrComm;
           
            // Normalises the name to its first 15 characters in uppercase, so the cache and the
            // SQL both use the same key.
            UserName = Tools.Tools.InsertCharInString(UserName, ' ', 15).Substring(0,15).ToUpper();

            if (UserName == Tools.Tools.InsertCharInString(ConstVariables.USERSYSTEM, ' ', 15).Substring(0, 15))
            {
                return UserName;
            }

            // Returns the cached answer, which may be "", unless a recalculation is forced.
            if (UserName == m_CurrentUserNameForAlternateSearch && !ForceRecalculation)
                return m_CurrentAlternateUserNameAndDossier;

            m_CurrentAlternateUserNameAndDossier = "";
            m_CurrentUserNameForAlternateSearch  = UserName;

            strVrAlias = m_CurrentDBClass.GetCurrentAlias();

            // Prefers the start-user client/server handle and falls back to the local connection
            // when it is zero.
            if (m_CurrentDBClass.GetHandleStartUserInClientServerConnection() != IntPtr.Zero)
            {
                usersdbaccess = m_CurrentDBClass.GetHandleStartUserInClientServerConnection();
            }
            else
            {
                usersdbaccess = m_CurrentDBClass.GetHandleLocalConnection();
            }

            // Single quotes are doubled for SQL, so O'NEIL becomes O''NEIL; ORDER BY CODESOC makes
            // the record read below the one with the lowest CODESOC.
            strVrComm = "select codesoc,path from [USERS] where (NAME ='" + UserName.Replace("'", "''") + "' AND (LEFT(PATH,2)='11' OR LEFT(PATH,2)='02')) ORDER BY CODESOC";
            listpath = m_CurrentDBClass.ExecuteSQL(strVrComm, false, usersdbaccess);
            try
            {
                // Item 2 of the list returned by ExecuteSQL is turned into the result-set handle;
                // the same item is closed as an alias afterwards.
                IntPtr resultHandle = Tools.Tools.ConvertStringToIntPtr(Tools.Tools.GetItemFromList(listpath, 2));
                if (m_CurrentDBClass.GetRecordCount(resultHandle) != 0)
                {
                    string strPath = m_CurrentDBClass.GetFieldValue(resultHandle, "PATH", true).ToString();
                    // A PATH starting "11" maps to USERSYSTEM followed by a comma; otherwise the
                    // first two characters are dropped, so "02ABC" gives "ABC".
                    if (strPath.Substring(0, 2) == "11")
                    {
                        m_CurrentAlternateUserNameAndDossier = ConstVariables.USERSYSTEM + ",";
                        retVal = m_CurrentAlternateUserNameAndDossier;
                        m_CurrentUserNameForAlternateSearch = UserName;
                    }

                    else
                    {
                        m_CurrentAlternateUserNameAndDossier = strPath.Substring(2);
                        retVal = m_CurrentAlternateUserNameAndDossier;
                        m_CurrentUserNameForAlternateSearch = UserName;
                    }
                }
                else
                {
                    m_CurrentAlternateUserNameAndDossier = "";
                    m_CurrentUserNameForAlternateSearch  = UserName;
                }
            }
            catch (Exception e_Exception)
            {
                System.Diagnostics.Debug.WriteLine(e_Exception.Message);
                Log.Error = e_Exception.Message;
                // Clears the cached name, so the next call queries again instead of returning the
                // empty result.
                m_CurrentUserNameForAlternateSearch = "";
            }

            // Closes the result alias and restores the caller's alias on every path, including
            // after an exception.
            this.m_CurrentDBClass.CloseAlias(Tools.Tools.GetItemFromList(listpath, 2));
            this.m_CurrentDBClass.ActivateAlias(strVrAlias);
            return  retVal;
        }

        /// <summary>
        /// Returns "E" with no database object and "F" when USERS is missing or no row matches.
        /// Unlike CheckPassword, strUser is used as given, without uppercasing or padding.
        /// </summary>
        public string GetLanguageOfCurrentUser(string strUser)
        {
            if (m_CurrentDBClass == null)
            {
                Log.Error = "No db object initialized";
                return "E";
            }
            if (!m_CurrentDBClass.IsAlias("USERS"))
            {
                return "F";
            }

            string strVrAlias = m_CurrentDBClass.GetCurrentAlias();
            m_CurrentDBClass.ActivateAlias("USERS");

            string result = "F";
            if (m_CurrentDBClass.Locate("NAME=" + ToFilterLiteral(strUser) + " .AND. .NOT. DELETED()", true))
            {
                result = m_CurrentDBClass.GetFieldValue("USERS->LANGUAGE").ToString().Trim();
            }
            
            m_CurrentDBClass.ActivateAlias(strVrAlias);
            return result;
        }
        #endregion
    }
    #endregion
}
