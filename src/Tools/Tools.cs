using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using ObdalinOfficeApi;


namespace SolnoMex.Tools
{
	/// <summary>
	/// Class for all kind tools.
	/// </summary>
	static internal class Tools
	{	
		#region ==========================	Path Functions =================================================

		// For getting windows path.
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint GetWindowsDirectory(StringBuilder lpBuffer, uint uSize);

		/// <summary>
		/// Return the windows path.
		/// </summary>
		/// <returns></returns>
		public static string GetWindowsPath()
		{
			// GetWindowsDirectory returns the length written, so only that many characters are
			// kept from the buffer.
			StringBuilder WINDIR = new StringBuilder(255);
			int returnvalue = (int)GetWindowsDirectory(WINDIR, 255);

			return WINDIR.ToString(0, returnvalue);
		}
	    
		/// <summary>
		/// To Get main path for wBFiles and dlls
		/// </summary>
		public static string GetObdalinPath()
		{
			RegistryKey cleObdalin = null;
			// The 64-bit registry view is tried first; the 32-bit node is used when the key is
			// missing or has no version subkeys.
			cleObdalin = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obdalin\Obdalin");
			if (cleObdalin == null)
				cleObdalin = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Wow6432Node\Obdalin\Obdalin");
			else
			    if (cleObdalin.GetSubKeyNames().Count() == 0) //for this case it is important to have 1 version installed
			        cleObdalin = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Wow6432Node\Obdalin\Obdalin");

			string strMaxBVersion = "0";

			// Throws if neither key exists, since cleObdalin is then null.
			foreach (string strversion in cleObdalin.GetSubKeyNames())
			{
				// Versions are compared part by part, e.g. "8.0" above "7.12", so a non-numeric
				// subkey name throws.
				if (new Version(strversion + ".0") > new Version(strMaxBVersion + ".0"))
				{
					strMaxBVersion = strversion;
				}
			}

			// No usable version subkey leaves the marker "0", and an empty path is returned.
			if (strMaxBVersion.Equals("0"))
			{
				cleObdalin.Close();
				return "";
			}

			string strPath = cleObdalin.OpenSubKey(strMaxBVersion).GetValue("ObdalinPath").ToString();
			if (!strPath.EndsWith("\\")) strPath = strPath + "\\";
			cleObdalin.Close();
			return strPath;
		}

		public static string GetObdaLinMainPath()
		{
			// Throws if the per-user key is missing; a missing MainPath value yields an empty
			// string.
			RegistryKey cleObdalin = Registry.CurrentUser.OpenSubKey( @"Software\VB and VBA Program Settings\Obdalin\Installation");
			string strLocalPath = "";
			var keyValue = cleObdalin.GetValue("MainPath");
			if (keyValue != null)
			{
				strLocalPath = keyValue.ToString();
				if (!strLocalPath.EndsWith("\\")) strLocalPath = strLocalPath + "\\";
			}

			return strLocalPath;
		}

		#endregion 																// ------------------- end of Path functions

		#region ==========================    Misellaneous Functions =========================================

		/// <summary>
		/// Return True if dExpression is numerical.
		/// </summary>
		/// <param name="expression"></param>
		/// <returns></returns>
		public static bool IsNumeric(object expression)
		{
			double retNum;

			// Any number style under the invariant culture, so "1,234.5" counts as numeric but
			// "$5" does not, the invariant currency sign being "¤".
			return Double.TryParse(Convert.ToString(expression),
									System.Globalization.NumberStyles.Any,
									System.Globalization.NumberFormatInfo.InvariantInfo,
									out retNum);
		}

		/// <summary>
		/// Vb like function String repeating a specific string X times
		/// </summary>
		/// <param name="nbVal"></param>
		/// <param name="repeatChar"></param>
		/// <returns></returns>
		public static string String(int nbVal, string repeatChar)
		{
			string strReturn = "";
			for (int i = 0; i < nbVal; ++i)
			{
				strReturn += repeatChar;
			}
			return strReturn;
		}

		public static bool IsDate(object expression)
		{
			DateTime retDateTime;

			return DateTime.TryParse(Convert.ToString(expression), out retDateTime);
		}

		/// <summary>
		/// Checks if file is openened in exclusive mode.
		/// 
		/// Note: If you put your code in a retry loop, you should sleep 
		/// your currently running thread for 1 second or so before you 'retry'.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static bool IsFileOpenInExclusive(String filename)
		{
			try
			{
				var stream = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

				// The current code would have returned by now..  
				stream.Close();
			}
			catch (Exception)
			{
				return true;
			}

			return false;
		}

		public static string UnTrim(string value, int length)
		{
			value = value.Trim();
			value = value + Tools.String(length, " ");
			// Pads after trimming and then cuts, so the result is always exactly length
			// characters, e.g. ("ab ", 4) gives "ab  ".
			return value.Substring(0, length);
		}

		public static string ValYear(int Year)
		{
			// Year 0 to 35 maps to one character, e.g. 10 to "A"; outside that range Substring
			// throws.
			return "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Substring(Year, 1);
		}

		public static int YearVal(string Year)
		{
			int iReturn;
			int iTryYear;
			if (Int32.TryParse(Year, out iTryYear))
			{
				iReturn = iTryYear;
			}
			else
				iReturn = Convert.ToInt32(Year.ToCharArray()[0]) - 55;
			return iReturn;
		}

        public static bool ValidatePeriod(string _Period, Param _param)
        {
            //  Check if the period is defined (could be yearly period)
            if (_Period.IndexOf(",") != -1)
                _Period = _Period.Substring(0, _Period.IndexOf(","));

            if (_Period == "")
                return false;

			if (_param == null)
			{
				ObdalinObject64.Log.Error = "No param initialized";
				return false;
			}
            //  Find out the period name
            if (Tools.IsNumeric(_Period) == false)
            {
                _Period = Tools.AdjustPeriode(_Period, _param);
                if (_Period.CompareTo("Error") == 0)
                    return false;
            }
            else
            {
                try
                {
                    // A numeric period is an index into the current book year's period labels; a
                    // bad index empties the period, which then fails, except 99, the closing code.
                    _Period = _param.CurrentSocParam.PerLib().Substring(Convert.ToInt32(_Period) * 8, 8);
                }
                catch
                {
                    if (_Period != "99")
                        _Period = "";
                }

                if (_Period == "") // Period was wrong
                    return false;
            }
            return true;
        }

        public static string AdjustPer(string cPeriod)
        {
            //  Check for more than 1 character in period entity
            if (cPeriod.Trim().Length == 1)
                return "0" + cPeriod.Trim();
            else
                return cPeriod;
        }

	    private static string PeriodLabels = "";

        public static string AdjustPeriode(string per, Param _param)
        {
            string _period = "";

            // PeriodLabels holds the period list as one string and is kept in a static field, so concurrent
            // calls overwrite each other.
            PeriodLabels = _param.CurrentSocParam.PerLib();

            // Normalised to one capital followed by lower case so it matches names like "Jan"; an
            // input shorter than three characters is an "Error".
            per = per.Substring(0, 1).ToUpper() + per.Substring(1).ToLower();
            if (per.Length < 3)
                return "Error";

            // Cas ou Periode est composée de 3 caractéres
            if (PeriodLabels.IndexOf(per.Substring(0, 3), 1) != -1)
                return per.Substring(0, 3);

            // Cas ou periode est composée de plusieurs caractéres
            switch (per)
            {
                // Maps long or unaccented spellings to the three-letter accented forms used in the
                // list.
                case "Clot":
                    per = "Clô";
                    break;
                case "Clo":
                    per = "Clô";
                    break;
                case "Juin":
                    per = "Jun";
                    break;
                case "Aout":
                    per = "Aoû";
                    break;
                case "Juil":
                    per = "Jul";
                    break;
                case "Repo":
                    per = "Répé";
                    break;
                case "Rep":
                    per = "Répé";
                    break;
                case "Dece":
                    per = "Déc";
                    break;
            }

            // Every result is cut to three characters, e.g. "Répé" becomes "Rép".
            per = per.Substring(0, 3);

            if (PeriodLabels.IndexOf(per, 0) != -1)
            {
                _period = PeriodLabels.Substring(PeriodLabels.IndexOf(per, 0), 3);
            }

            if (_period == "")
            {
                _period = "Error";
            }

            return _period;
        }

        /// <summary>
        /// Sends the ItemNum'th item in the ListString.
        /// </summary>
        /// <param name="ListString"></param>
        /// <param name="itemnum"></param>	
        /// <returns></returns>
        public static string GetItemFromList(string ListString, long itemnum)
        {
            // Items are 1-based and comma-separated; item 0, a count past the end, or empty input
            // gives "".
            int sPos = 0;
            long iPos = 0;
            int curnum = 1;  // The current number
            if (ListString == null)
                return "";

            if (ListString == "")
                return "";


            if (itemnum == 0 || ListString.Length == 0)
                return "";


            while ((iPos = ListString.IndexOf(",", sPos)) != -1)
            {
                if (curnum == itemnum)
                {
                    return ListString.Substring(sPos, (int)iPos - sPos);
                }
                else
                {
                    sPos = (int)iPos + 1; // It begins after the comma.
                    curnum++;
                }
            }

            // Is it the last one ?
            if ((iPos == -1) && (curnum == itemnum))
            {
                return ListString.Substring(sPos, ListString.Length - sPos);
            }
            return "";
        }

        /// <summary>
        /// Get the number of the item. Note that case is ignored.
        /// </summary>
        /// <param name="StringList"></param>
        /// <param name="ItemName"></param>	
        /// <returns></returns>
        public static int GetItemNum(string StringList, string ItemName)
        {
            int LenItem = 0;
            int itemNum = 0;

            // A leading comma is added so the first item matches too; the match needs "name=", so
            // case is not actually ignored.
            int itempos = ("," + StringList).IndexOf("," + ItemName + "=");
            if (itempos == -1)
            {
                return 0; // No item !
            }
            if (itempos == 0)
            {
                return 1;  // first Item !
            }

            itemNum = 1;
            // Counts commas before the match to get the item number, e.g. "a=1,b=2" with "b" gives
            // 2.
            LenItem = StringList.Substring(0, itempos - 1).Length;
            for (int i = 0; i <= LenItem; i++)
            {
                if (StringList.Substring(i, 1) == ",")
                    itemNum = itemNum + 1;
            }
            return itemNum;
        }

        public static string GetItemValue(string the_string)
        {
            int pos = the_string.IndexOf("=");
            string retstring = "";
            if (pos == -1 || pos + 1 == the_string.Length) retstring = "";
            else retstring = the_string.Substring(pos + 1).TrimEnd(null).TrimStart(null);

            return retstring;
        }

        public static string InsertCharInString(String strText, char character = ' ', int totallength = 15)
        {
            // Trailing spaces are removed only while longer than totallength, and only when
            // padding with spaces; longer text is never cut otherwise.
            if (strText.Length > totallength && character == ' ')
            {
                while (strText.Length > totallength)
                {
                    if (strText.ElementAt(strText.Length - 1) == ' ')
                    {
                        strText = strText.Substring(0, strText.Length - 1);
                    }
                    else
                        break;
                }
            }


            for (int i = strText.Length; i < totallength; i++)
            {
                strText = strText + character;
            }

            return strText;
        }

        #endregion															// -------------------- end of Misellaneous

        #region ==========================    Windows main functions, misc tools =========================

        /// <summary>
        /// Get the universal path for a drive
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetUniversalPath(string path)
        {
			string strUniversalPath = path;
			try
			{
				DirectoryInfo isExist = new DirectoryInfo(path);
				
				// Only local shares are checked, administrative ones aside; the first share whose
				// folder holds the path wins, and any failure returns the path unchanged.
				Tools.GetNetShares api = new GetNetShares();
				string strServer = "127.0.0.1";
				foreach (GetNetShares.ShareInfo share in api.EnumNetShares(strServer))
				{
					if (share.Path.Length > 0 && (share.ShareType & 0x80000000u) == 0)
					{
						if (path.StartsWith(share.Path, StringComparison.OrdinalIgnoreCase) && (path.Length == share.Path.Length || share.Path.EndsWith("\\") || path[share.Path.Length] == '\\'))
						{
							string rest = path.Substring(share.Path.Length);
							// Example: "D:\Data\x" under share "Data" at "D:\Data" becomes
							// "\\HOST\Data\x" with the local machine name.
							return BuildPath(@"\\" + System.Environment.MachineName, share.ShareName, rest);
						}
					}
				}
			}
			catch 
			{
			}

			return strUniversalPath;
        }

		/// <summary>
		/// get name of computer
		/// </summary>
		/// <returns></returns>
		public static string GetComputerName()
		{
			return System.Windows.Forms.SystemInformation.ComputerName;
		}

		/// <summary>
		/// Build path from path parts
		/// </summary>
		/// <param name="pathPart1"></param>
		/// <param name="pathPart2"></param>
		/// <param name="pathPart3"></param>
		/// <returns></returns>
		public static string BuildPath(string pathPart1, string pathPart2, string pathPart3)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(pathPart1);

			// Throws on an empty first or second part because the last character is indexed.
			if (pathPart1[pathPart1.Length - 1] != '\\')
				sb.Append(@"\");

			sb.Append(pathPart2);

			if (pathPart2[pathPart2.Length - 1] != '\\')
				sb.Append(@"\");

			sb.Append(pathPart3);
			return sb.ToString();

		}

		/// <summary>
		/// Get first filename
		/// </summary>
		/// <param name="strPath"></param>
		/// <param name="strfileNamePatern"></param>
		/// <returns></returns>
		public static string GetFirstFileName(string strPath, string strfileNamePatern = "*")
		{
			if (!strPath.EndsWith("\\"))
				strPath = strPath + "\\";

			DirectoryInfo di = new DirectoryInfo(@strPath);

			// The default pattern takes any file; an empty one matches no files, so "" is returned.
			FileInfo[] fileInfo = di.GetFiles(strfileNamePatern);

			if (fileInfo.Length > 0) return fileInfo[0].Name;
			return "";
		}

	    public static bool IsTerminalServer(Ini _ini)
	    {
			if (_ini == null)
			{
				ObdalinObject64.Log.Error = "No ini object";
				return false;
			}
           string value = "";

            value = _ini.TsConnection;
            // The ini value ON or OFF overrides Windows; any other value falls back to the session
            // check.
            if (value != null)
                if (!string.IsNullOrEmpty(value))
                {
                    value = value.ToUpper();
                    if (value == "OFF")
                        return false;
                    if (value == "ON")
                        return true;
                }

            try
            {
                return System.Windows.Forms.SystemInformation.TerminalServerSession;
            }
            catch { }
		    
            return false;
        }

        /// <summary>
        /// Format the object accoring a predicted excel format in order to avoid error.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="strFormat"></param>
        /// <returns></returns>
        public static object FormatValueToExcelString(object obj, string strFormat)
        {
            if (obj != null)
            {
                try
                {
                    // Doubles and decimals are returned as decimal; other types, or a failed
                    // conversion, come back unchanged, and null becomes "".
                    if (obj.GetType().ToString().ToUpper() == "SYSTEM.DOUBLE")
                    {
                        return Convert.ToDecimal(obj);
                    }
                    if (obj.GetType().ToString().ToUpper() == "SYSTEM.DECIMAL")
                    {
                        return Convert.ToDecimal(obj);
                    }
                }
                catch { }
                return obj;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Format a decimal value using the expected excel format
        /// </summary>
        /// <param name="doubleVal"></param>
        /// <param name="strFormat"></param>
        /// <returns></returns>
        public static string FormatDecimalToExcelString(double doubleVal, string strFormat)
        {
            // Throws OverflowException for doubles outside the decimal range, and for NaN or
            // infinity.
            return FormatDecimalToExcelString(Convert.ToDecimal(doubleVal), strFormat);
        }

        /// <summary>
        /// Format a decimal value using the expected excel format
        /// </summary>
        /// <param name="dec"></param>
        /// <param name="strFormat"></param>
        /// <returns></returns>
        public static string FormatDecimalToExcelString(decimal dec, string strFormat)
        {
            if (strFormat != "")
            {
                System.Globalization.NumberFormatInfo numberFormatInfo = new System.Globalization.NumberFormatInfo();
                int decimalDigits = 0;
                string separatstr = "";

                // Digits after the last '.' in the format set the decimals, e.g. "#,##0.00" gives 2
                // with "."; a ',' groups thousands, as in Excel's NumberFormat ("#,###" has no
                // decimals). Index 0 is never checked.
                for (int z = strFormat.Length - 1; z != 0; z--)
                {
                    if (strFormat.ElementAt(z) == '.')
                    {
                        separatstr = strFormat.ElementAt(z).ToString();
                        break;
                    }
                    decimalDigits++;
                }

                // With no separator found the value is formatted with no decimals, and both
                // separators come from the default number format.
                if (separatstr == "")
                {
                    decimalDigits = 0;
                    separatstr = numberFormatInfo.NumberDecimalSeparator;
                }

                numberFormatInfo.NumberDecimalDigits = decimalDigits;
                numberFormatInfo.CurrencyDecimalSeparator = separatstr;
                numberFormatInfo.NumberDecimalSeparator = separatstr;
                return dec.ToString("N", numberFormatInfo);
            }
            else
            {
                return dec.ToString();
            }
        }

		/// <summary>
		/// Convert a string to an IntPtr.
		/// </summary>
		/// <param name="strValue"></param>
		/// <returns></returns>
		public static IntPtr ConvertStringToIntPtr(String strValue)
		{
			if (strValue.Trim() != "")
			{
				IntPtr ptrFromInt = IntPtr.Zero;
				try
				{
					// The text must be a base-10 integer; anything unparseable or out of range
					// gives IntPtr.Zero.
					Int64 intVal = Convert.ToInt64(strValue);
					ptrFromInt = new IntPtr(intVal);
				}
				catch (FormatException)
				{
					return IntPtr.Zero;
				}
				catch
				{
					return IntPtr.Zero;
				}
				return ptrFromInt;
			}
			else
				return IntPtr.Zero;
		}

	    public static Array ResizeArray(Array oldArray, int newSize)
        {
            int oldSize = oldArray.Length;
            Type elementType = oldArray.GetType().GetElementType();
            // Keeps the element type; elements beyond newSize are dropped, added slots hold
            // default values.
            Array newArray = Array.CreateInstance(elementType, newSize);
            int preserveLength = Math.Min(oldSize, newSize);
            if (preserveLength > 0)
                Array.Copy(oldArray, newArray, preserveLength);
            return newArray;
        }

		public static string findFirstKeyByValue(Dictionary<string, string> Data_Array, string value)
		{
			// Get a list of every key in Data_Array which has a value of value.
			if (Data_Array.ContainsValue(value))
			{
				// Because there can be more than one, return the first.
				foreach (string Key in Data_Array.Keys)
				{
					if (Data_Array[Key].Equals(value))
					{
						return Key;
					}
				}
			}
			// Return null if there is no matching value.
			return null;
		}



		/// <summary>
		/// Return the temporary path
		/// </summary>
		/// <param name="bForceLocalTemp"></param>
		/// <param name="_DBclass"></param>
		/// <param name="_socParam"></param>
		/// <param name="_iniFile"></param>
		/// <param name="_user"></param>
		/// <returns></returns>
		public static string TempPath(bool bForceLocalTemp, DbClass _DBclass, SocParam _socParam, Ini _iniFile, User _user)
		{
			string strReturn = "";
			try
			{
				// For remote user and net mode and terminal serv path is in soc file
				if ((_DBclass.IsClientServer() || _DBclass.IsInternetServer() || IsTerminalServer(_iniFile)) && _socParam.PathName.Trim() != "" && !bForceLocalTemp)
				{
					// Per user folder under the shared company path; an empty return means it
					// could not be created.
					strReturn = _socParam.PathName + "\\USERS\\$Tmp$\\" + _user.Name.Trim();
					if (!Directory.Exists(strReturn))
						Directory.CreateDirectory(strReturn);
					if (!Directory.Exists(strReturn))
					{
						System.Windows.Forms.MessageBox.Show("Problem getting TempPath");
						return "";
					}

					return strReturn;
				}
				else
				{
					strReturn = System.IO.Path.GetTempPath();
					if (!Directory.Exists(strReturn))
						strReturn = GetWindowsPath() + @"\TMP\";

					// Appended without a separator; Path.GetTempPath ends in a backslash, as does
					// the fallback.
					strReturn += "Obdalin";
					if (!Directory.Exists(strReturn))
						Directory.CreateDirectory(strReturn);

					return strReturn;
				}
			}
			catch (Exception e)
			{
				ObdalinObject64.Log.Error = e.Message;
				strReturn = "";
			}
			return strReturn;
		}

		/// <summary>
		/// uses netapi32.dll to enumerate network shares 
		/// </summary>
		public class GetNetShares
		{
			#region Dll Import

			[DllImport("Netapi32.dll", SetLastError = true)]
			static extern int NetApiBufferFree(IntPtr Buffer);

			[DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
			private static extern int NetShareEnum(StringBuilder ServerName, int level, ref IntPtr bufPtr, uint prefmaxlen, ref int entriesread, ref int totalentries, ref int resume_handle);
			#endregion

			#region Private Enumerations
			private enum NetErrorResults : uint
			{
				Success = 0,
				//
				// Summary:
				//     base for network error codes
				BASE = 2100,
				//
				// Summary:
				//     The device or share name is invalid
				UnknownDevDir = 2116,
				//
				// Summary:
				//     A share with this name already exists
				DuplicateShare = 2118,
				//
				// Summary:
				//     The buffer is too small
				BufTooSmall = 2123
			}
			private enum SHARE_TYPE : uint
			{
				//
				// Summary:
				//     Normal disk share
				DiskTree = 0u,
				//
				// Summary:
				//     Printer share
				PrintQ = 1u,
				//
				// Summary:
				//     Device share
				Device = 2u,
				//
				// Summary:
				//     IPC share
				IPC = 3u,
				//
				// Summary:
				//     Special share
				Special = 2147483648u
			}

			#endregion private enumerations

			/// <summary>
			/// Defines ShareInfo structure.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
			public struct ShareInfo
			{
				public string ShareName;
				public uint ShareType;
				public string Remark;
				public uint Permissions;
				public uint MaxUses;
				public uint CurrentUses;
				public string Path;
			    public string Password;

				public ShareInfo(string netname, uint type, string remark, uint permissions, uint max_uses, uint current_uses, string path, string password)
				{
					ShareName = netname;
					ShareType = type;
					Remark = remark;
					Permissions = permissions;
					MaxUses = max_uses;
					CurrentUses = current_uses;
					Path = path;
				    Password = password;
				}
			}

			private const int SuccessCode = 0;
			private const uint MAX_PREFERRED_LENGTH = uint.MaxValue;

			public List<ShareInfo> EnumNetShares(string Server)
			{
				List<ShareInfo> ShareInfos = new List<ShareInfo>();
				int entriesread = 0;
				int totalentries = 0;
				int resume_handle = 0;
				// Marshal.SizeOf of this struct equals the native level-2 entry, whose eight fields
				// it repeats in the same order, so the stride between entries is right.
				int nStructSize = Marshal.SizeOf(typeof(ShareInfo));
				IntPtr bufPtr = IntPtr.Zero;

				StringBuilder server = new StringBuilder(Server);
				// Level 2 returns paths as well as names, which GetUniversalPath needs; it can
				// require administrator rights, and any failure yields an empty list.
				int ret = NetShareEnum(server, 2, ref bufPtr, MAX_PREFERRED_LENGTH, ref entriesread, ref totalentries, ref resume_handle);
				if (ret == SuccessCode)
				{
					IntPtr currentPtr = bufPtr;
					for (int i = 0; i < entriesread; i++)
					{
						ShareInfo shareEntry = (ShareInfo)Marshal.PtrToStructure(currentPtr, typeof(ShareInfo));
						ShareInfos.Add(shareEntry);
						currentPtr += nStructSize;
					}
					// The buffer is freed only on success, after all entries were copied into
					// managed structures.
					NetApiBufferFree(bufPtr);
					return ShareInfos;
				}
				else
				{
					return new List<ShareInfo>();
				}
			}
		}

		#endregion     												// ------------- end of windows main function and misc tools
    }
}
