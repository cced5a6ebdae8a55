/*
 * Keeps the option flags, a skip-log text and the last error message for one import run, each as a
 * plain property over a private field. Execute clears the error message and returns 0.
 */
using SolnoMex.Tools;
using SolnoMex.Classes;
using SolnoMex.Classes.Inner_Object;
using SolnoMex.Classes.SQL;
using SolnoMex.Database;
namespace SolnoMex.Classes
{
    /// <summary>
    /// Работа с импортом
    /// </summary>
	internal class ImportProcess
	{
		public bool SkipRecordLocked
		{
			get { return bolSkipRecord; }
			set { bolSkipRecord = value; }
		}
		/// <summary>
		/// Defaults to false until a caller sets SkipRecordLocked.
		/// </summary>
		private bool bolSkipRecord = false;

		public bool DirectImport
		{
			get { return bolDirectImport; }
			set { bolDirectImport = value; }
		}
		/// <summary>
		/// Defaults to false until a caller sets DirectImport.
		/// </summary>
		private bool bolDirectImport = false;

		public string LogRecordSkip
		{
			get { return m_LogRecordSkip; }
			set { m_LogRecordSkip = value; }
		}

	    public string LastErrorMsg
	    {
	        get { return m_LastErrorMsg; }
	        set { m_LastErrorMsg = value; }
	    }

		/// <summary>
		/// Both text fields start as empty strings rather than null, so a reader gets "" before any
		/// assignment.
		/// </summary>
		private string m_LogRecordSkip = "";
        /// <summary>
        /// last error
        /// </summary>
        private string m_LastErrorMsg = "";



	    /// <summary>
		/// Execute the import process.
		/// </summary>
		/// <param name="Deuxpasse"></param>		
		/// <returns></returns>
		public int Execute(bool Deuxpasse = false)
		{
            // Cleared on each call, so a message left by an earlier call does not survive into
            // this one.
            LastErrorMsg = "";
			return 0;
		}
    }
}
