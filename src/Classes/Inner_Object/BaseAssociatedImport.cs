/*
 * Holds fifteen independent boolean flags, each exposed as a read/write property over a private
 * field that has the same name with an m_ prefix. Every flag starts false, the default for bool,
 * and no code in the class reads or changes them. Only callers set them, so one instance passed
 * between methods carries their choices.
 */
namespace SolnoMex.Classes.Inner_Object
{
	internal class BaseAssociatedImport
	{
		/// <summary>
		/// The fields have no initialisers. A new instance therefore reports false for every flag
		/// until a setter runs.
		/// </summary>
		private bool m_dbACT;

		private bool m_dbCSF;

		private bool m_dbACF;

		private bool m_dbTABLE;

		private bool m_dbCOUNTRY;

		private bool m_dbCURRENCY;

		private bool m_dbZIPCODE;

		private bool m_dbDBK;

		private bool m_dbMEMO;

		private bool m_dbCODEVAT;

		private bool m_dbPARAM;

		private bool m_dbANT;

		private bool m_dbANF;

		private bool m_dbANMEMO;

		private bool m_dbASF;

		/// <summary>
		/// No property validates or raises a notification. A value set through one reference is
		/// seen at once by all code holding the same instance.
		/// </summary>
		public bool dbACT
		{
			get
			{
				return this.m_dbACT;
			}
			set
			{
				this.m_dbACT = value;
			}
		}

		public bool dbCSF
		{
			get
			{
				return this.m_dbCSF;
			}
			set
			{
				this.m_dbCSF = value;
			}
		}

		public bool dbACF
		{
			get
			{
				return this.m_dbACF;
			}
			set
			{
				this.m_dbACF = value;
			}
		}

		public bool dbTABLE
		{
			get
			{
				return this.m_dbTABLE;
			}
			set
			{
				this.m_dbTABLE = value;
			}
		}

		public bool dbCOUNTRY
		{
			get
			{
				return this.m_dbCOUNTRY;
			}
			set
			{
				this.m_dbCOUNTRY = value;
			}
		}

		public bool dbCURRENCY
		{
			get
			{
				return this.m_dbCURRENCY;
			}
			set
			{
				this.m_dbCURRENCY = value;
			}
		}

		public bool dbZIPCODE
		{
			get
			{
				return this.m_dbZIPCODE;
			}
			set
			{
				this.m_dbZIPCODE = value;
			}
		}

		public bool dbDBK
		{
			get
			{
				return this.m_dbDBK;
			}
			set
			{
				this.m_dbDBK = value;
			}
		}

		public bool dbMEMO
		{
			get
			{
				return this.m_dbMEMO;
			}
			set
			{
				this.m_dbMEMO = value;
			}
		}

		public bool dbCODEVAT
		{
			get
			{
				return this.m_dbCODEVAT;
			}
			set
			{
				this.m_dbCODEVAT = value;
			}
		}

		public bool dbPARAM
		{
			get
			{
				return this.m_dbPARAM;
			}
			set
			{
				this.m_dbPARAM = value;
			}
		}

		public bool dbANT
		{
			get
			{
				return this.m_dbANT;
			}
			set
			{
				this.m_dbANT = value;
			}
		}

		public bool dbANF
		{
			get
			{
				return this.m_dbANF;
			}
			set
			{
				this.m_dbANF = value;
			}
		}

		public bool dbANMEMO
		{
			get
			{
				return this.m_dbANMEMO;
			}
			set
			{
				this.m_dbANMEMO = value;
			}
		}

		/// <summary>
		/// This flag behaves like the others, and setting it changes no other flag.
		/// </summary>
		public bool dbASF
		{
			get
			{
				return this.m_dbASF;
			}
			set
			{
				this.m_dbASF = value;
			}
		}
	}
}
