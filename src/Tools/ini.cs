using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SolnoMex.Tools
{
    ///<summary>
    /// Create an Ini file object.
    ///</summary>
    internal class Ini
    {
        /// <summary>
        /// The return type here is long while the native function returns a 32-bit BOOL; the result
        /// is never read, so the mismatch has no effect on callers.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string cle, string valeur, string chemin_ini);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string cle, string valeur_defaut, System.Text.StringBuilder valeur, int taille, string chemin_ini);


        /// <summary>
        /// Only read by the FileName setter, so it must be assigned before FileName is set or the
        /// USERS alias lookup is skipped.
        /// </summary>
        internal DbClass CurrentDB { get; set; }

        private string _iniFileName;
        private string LocalIniFileName;
        private string LocalUsersFolder;

        public string SetFileName { set { _iniFileName = value; } }

        /// <summary>
        /// Reads go to LocalIniFileName while UseLocal is true, otherwise to whatever the setter
        /// settled on in _iniFileName.
        /// </summary>
        public string FileName
        {
            get
            {
                if (!this.UseLocal)
                    return _iniFileName;
                else
                    return LocalIniFileName;
            }
            set
            {
                // The given path is recorded three ways before any lookup, because ReadValue below
                // already reads through FileName.
                _iniFileName = value;
                LocalIniFileName = _iniFileName;
                LocalUsersFolder = _iniFileName;
                if (!string.IsNullOrEmpty(LocalUsersFolder))
                {
                    //  Clean up the asigned path
                    LocalUsersFolder = Path.GetDirectoryName(LocalUsersFolder);
                    //  Must contain one '\\' at the end
                    if (!LocalUsersFolder.ToUpper().EndsWith("\\"))
                        LocalUsersFolder = LocalUsersFolder + "\\";
                }

                //  See if there is an UserPath value in all case
                string strValue;
                // When the file names an Install UserPath, the settings file in that folder wins
                // over the given one, but only if it exists on disk.
                strValue = this.ReadValue("Install", "UserPath");
                if (!String.IsNullOrEmpty(strValue))
                {
                    //  It really seems to be a string with a valid Users.dbf file path value               
                    //  We clean up the value of UserPath

                    // Remove 'USER.DBF'
                    if (strValue.ToUpper().EndsWith("USERS.DBF"))
                        strValue = strValue.ToUpper().Replace("USERS.DBF", "");

                    // Finish with a '\\'
                    if (!strValue.ToUpper().EndsWith("\\"))
                        strValue = strValue + "\\";

                    // Example: UserPath "C:\Data\Users.dbf" is upper-cased to "C:\DATA\" and gives
                    // "C:\DATA\obdalin.ini".
                    _iniFileName = strValue +"obdalin.ini";
                    // Check if ini file exist, otherwise the the normal ini path (the one we got from the process opened)
                    if (!System.IO.File.Exists(_iniFileName))
                    {
                        // Falls back to the given path; the folder computed into strValue after
                        // this is not used further.
                        _iniFileName = value;
                        // Complete normal value
                        strValue = Path.GetDirectoryName(_iniFileName);
                        if (!strValue.ToUpper().EndsWith("\\"))
                            strValue = strValue + "\\";
                    }
                    
                    
                }

                // UserDbfPath is read after _iniFileName may have changed, so it reflects the
                // redirected file.
                if (!string.IsNullOrEmpty(UserDbfPath) && CurrentDB != null)
                {
                    if (CurrentDB.IsAlias("USERS"))
                    {
                        // A USERS alias in the database takes priority; otherwise a folder holding
                        // USERS.DBF and obdalin.ini but no obdalin.exe supplies the secondary
                        // file.
                        AlternativeFileName = CurrentDB.BaseName("USERS");
                    }
                    else
                    {
                        if (!new FileInfo(UserDbfPath + "obdalin.exe").Exists && new FileInfo(UserDbfPath + "USERS.DBF").Exists &&  new FileInfo(UserDbfPath + "obdalin.ini").Exists)
                            AlternativeFileName = UserDbfPath + "OBDALIN.INI";
                    }
                }
            }
        }

        public string AlternativeFileName { get; set; }

        /// <summary>
        /// write section value
        /// </summary>
        public void WriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.FileName);
        }

        /// <summary>
        /// read value from section key
        /// </summary>
        public string ReadValue(string Section, string Key)
        {
            // Values longer than 254 characters are cut off by the native call, since the buffer
            // holds 255 including the terminator.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.FileName);

			// An empty value in the main file, present or not, sends the read to
			// AlternativeFileName; an empty result from both comes back as string.Empty.
			if (string.IsNullOrEmpty(temp.ToString()))
			{
				if (!string.IsNullOrEmpty(AlternativeFileName))
					GetPrivateProfileString(Section, Key, "", temp, 255, AlternativeFileName);
			}

			if (!String.IsNullOrEmpty(temp.ToString()))
                return temp.ToString();

            return string.Empty;
        }

        ///<summary>
        /// When true we force app to write in ini/db
        ///</summary>    
        public bool UseLocal
        {
            get { return m_bUseLocal; }
            set { m_bUseLocal = value; }
        }
        private bool m_bUseLocal = false;    // Use local is false by default


        ///<summary>
        /// User the 'UserPath' path information
        ///</summary>
        public string UserDbfPath
        {
            get
            {
                // In local mode the folder of the given file is returned without consulting the
                // settings file.
                if (UseLocal)
                {
                    return this.LocalUsersFolder;
                }

                string strValue;
                // Always ends in a backslash; the last fallback is the install path from the
                // registry, which is empty when no version is registered.
                strValue = ReadValue("Install", "UserPath");
                if (!String.IsNullOrEmpty(strValue))
                {
                    //  If the ini file seems to be a 6.45 than we clean up the string.
                    if (strValue.ToUpper().EndsWith("USERS.DBF"))
                        strValue = strValue.ToUpper().Replace("USERS.DBF", "");

                    // The path must be finishing with a '\\'
                    if (!strValue.ToUpper().EndsWith("\\"))
                        strValue = strValue + "\\";

                    return strValue;
                }
                else
                {
                    //  Return the home full name path from the currently ini used.
                    if (!string.IsNullOrEmpty(_iniFileName))
                    {
                        strValue = Path.GetDirectoryName(_iniFileName);
                        // The path must be finishing with a '\\'
                        if (!strValue.ToUpper().EndsWith("\\"))
                            strValue = strValue + "\\";
                        return strValue;
                    }
                    else
                    {
                        return Tools.GetObdalinPath();
                    }
                }
            }
        }

        ///<summary>
        ///Connection Mode indiqué dans l'ini, AUTOMATIC par défaut
        ///</summary>
        public string DBConnectionMode
        {
            get
            {
                string strValue = ReadValue("Connection", "Mode");
                if (!String.IsNullOrEmpty(strValue))
                {
                    // CLIENTSERVER together with AskLocal=YES is reported as AUTOMATIC; any other
                    // Mode is returned as written.
                    string askLocal = ReadValue("Connection", "AskLocal");
                    if (!String.IsNullOrEmpty(askLocal))
                    {
                        if (strValue.ToUpper() == "CLIENTSERVER" && askLocal.ToUpper() == "YES")
                            strValue = "AUTOMATIC";
                    }
                    return strValue;
                }
                else
                    return "AUTOMATIC";
            }
        }


        ///<summary>
        ///Terminal Server status
        ///</summary>
        public string TsConnection
        {
            get
            {
                // Null rather than empty signals that no TS value is set, which IsTerminalServer
                // treats as "ask Windows".
                string strValue = ReadValue("Connection", "TS");
                if (!String.IsNullOrEmpty(strValue))
                    return strValue;
                else
                    return null;
            }
        }

        ///<summary>
        ///Log path for the access rights
        ///</summary>
        public string LogPath
        {

            get
            {
                string strValue;
                // Falls back to the user folder; the result is empty only if both are empty.
                strValue = ReadValue("OfficeApi", "Log_Path");
                if (string.IsNullOrEmpty(strValue))
                    strValue = UserDbfPath;

                if (!String.IsNullOrEmpty(strValue))
                    if (!strValue.EndsWith("\\"))
                        strValue = strValue + "\\";

                return strValue;
            }
        }
    }
}
