/*
 * Holds the shared settings of one account list and hands them to the Compte objects it creates,
 * exposed to COM callers. Item builds a single Compte that carries a copy of the current database,
 * company parameters, options, Excel application, field definitions and filters. LoadAllAccount
 * runs a list query chosen by AccountType and keeps the account numbers in memory for GetAccount
 * and GetAccountsNumber, until UnloadAllAccount drops them. SortOrder and OnlyBooked are stored
 * separately for each list type, so AccountType must be set before them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

using SolnoMex.Tools;

namespace SolnoMex
{
    [Guid("c8117044-362f-40b5-af0e-a968bb1f50af"), ComVisible(true)]
    public class Comptes : IComptes
    {
        private int m_AccounType;
        public int AccountType
        {
            get { return m_AccounType; }
            set
            {
                // Setting the type is mirrored into the field definitions, so Fields follows the
                // list type. If FieldS is later replaced, only later assignments reach the new
                // object.
                m_AccounType = value;
                m_Fields.pType = value;
            }
        }
        private int m_Genre;
        public int Genre
        {
            get { return m_Genre; }
            set
            {
                // Like AccountType, the genre is pushed into the current Fields object at
                // assignment time.
                m_Genre = value;
                m_Fields.pGenre = value;
            }
        }
        /// <summary>
        /// Created in the constructor, so it is non-null unless a caller assigns null through
        /// FieldS.
        /// </summary>
        private Fields m_Fields;

        public Fields FieldS
        {
            get { return m_Fields; }
            set { m_Fields = value; }
        }

        private bool m_bWithInvisible;
        public bool WithInvisible
        {
            get { return m_bWithInvisible; }
            set
            {
                m_bWithInvisible = value;
            }
        }

        private List<Compte> m_AccountsList;

        private DbClass m_CurrentDB;
        internal DbClass CurrentDB
        {
            get { return m_CurrentDB; }
            set { m_CurrentDB = value; }
        }
        private SocParam m_SocParam;
        internal SocParam SocParam
        {
            get { return m_SocParam; }
            set { m_SocParam = value; }
        }
        private Options m_Options;
        public Options Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        private bool m_bIsAccessToAllAccounts;
        public bool IsAccessToAllAccounts
        {
            get { return m_bIsAccessToAllAccounts; }
            set { m_bIsAccessToAllAccounts = value; }
        }/// <summary>
         /// Return the requested account
         /// </summary>
         /// <param name="Range">The account number.</param>
         /// <returns>a Compte</returns>
        public Compte Item(string Range)
        {
            // Every setting is copied at call time, so changes to this collection afterwards do
            // not reach a Compte already returned. SortOrder and OnlyBooked are read for the
            // current AccountType.
            Compte myItem = new Compte();
            myItem.IsAccessToAllAccounts = IsAccessToAllAccounts;
            myItem.Db = m_CurrentDB;
            myItem.SocParam = m_SocParam;
            myItem.AccountType = m_AccounType;
            myItem.FieldS = FieldS;
            myItem.ExcelApp = m_ExcelApp;
            myItem.Options = this.Options;
            myItem.OnlyBooked = OnlyBooked;
            myItem.WithInvisible = WithInvisible;
            myItem.nCalcSum = m_nCalcSum;
            myItem.nSortOrder = SortOrder;
            myItem.Range = "";
            myItem.Number = "";
            // A comma marks a range. For example, "400,499" fills Range and leaves Number empty,
            // while "4000" fills Number and leaves Range empty.
            if (Range.IndexOf(",") != -1)
            {
                myItem.Range = Range;
            }
            else
            {
                myItem.Number = Range;
            }
            return myItem;
        }
        private int m_nAccountTransSortedBy;
        private int m_nCustomerTransSortedBy;
        private int m_nSupplierTransSortedBy;

        private int m_ntSortOrder;
        /// <summary>
        ///  Sort order of the transaction
        /// </summary>
        public int SortOrder
        {
            get
            {
                // Each list type keeps its own sort order. Any other type value reads as -1.
                switch (m_AccounType)
                {
                    case ((int)SolnoMex.ListType.ACCOUNTS):
                        return m_nAccountTransSortedBy;
                    case ((int)SolnoMex.ListType.SUPPLIERS):
                        return m_nSupplierTransSortedBy;
                    case ((int)SolnoMex.ListType.CUSTOMERS):
                        return m_nCustomerTransSortedBy;
                    default:
                        return -1;
                }
            }
            set
            {
                // A zero value leaves the per-type sort order unchanged, but it is still stored in
                // m_ntSortOrder below.
                if (value != 0)
                {
                    switch (m_AccounType)
                    {
                        case ((int)SolnoMex.ListType.ACCOUNTS):
                            m_nAccountTransSortedBy = value;
                            break;
                        case ((int)SolnoMex.ListType.SUPPLIERS):
                            m_nSupplierTransSortedBy = value;
                            break;
                        case ((int)SolnoMex.ListType.CUSTOMERS):
                            m_nCustomerTransSortedBy = value;
                            break;

                        default:
                            break;
                    }

                }

                m_ntSortOrder = value;
            }
        }
        /// <summary>
        ///  Create the Accounts Collection
        /// </summary>
        public Comptes()
        {
            // CurrentDB and SocParam are copied into Fields here and copied again in
            // LoadFieldDefs, so values assigned after construction reach Fields before the
            // definitions load.
            m_Fields = new Fields();
            m_Fields.CurrentDB = this.CurrentDB;
            m_Fields.CurrentSocParam = this.SocParam;
        }

        /// <summary>
        /// Create the sums for every variables
        /// </summary>
        private bool m_nCalcSum;
        public bool CalcSum
        {
            get { return m_nCalcSum; }
            set { m_nCalcSum = value; }
        }

        /// <summary>
        /// only booked accounts.
        /// </summary>
        private bool m_AccountsOnlyBooked;
        private bool m_CustomersOnlyBooked;
        private bool m_SuppliersOnlyBooked;
        private bool m_pOnlyBooked;
        public bool OnlyBooked
        {
            get
            {
                // The flag is kept per list type. Any unrecognised type reads as false, and a
                // write to it only reaches m_pOnlyBooked.
                switch (m_AccounType)
                {
                    case ((int)SolnoMex.ListType.ACCOUNTS):
                        return m_AccountsOnlyBooked;
                    case ((int)SolnoMex.ListType.SUPPLIERS):
                        return m_SuppliersOnlyBooked;
                    case ((int)SolnoMex.ListType.CUSTOMERS):
                        return m_CustomersOnlyBooked;
                    default:
                        return false;
                }
            }
            set
            {
                switch (m_AccounType)
                {
                    case ((int)SolnoMex.ListType.ACCOUNTS):
                        m_AccountsOnlyBooked = value;
                        break;
                    case ((int)SolnoMex.ListType.SUPPLIERS):
                        m_SuppliersOnlyBooked = value;
                        break;
                    case ((int)SolnoMex.ListType.CUSTOMERS):
                        m_CustomersOnlyBooked = value;
                        break;
                    default:
                        break;
                }
                m_pOnlyBooked = value;
            }
        }

        /// <summary>
        /// Ask Wb to load fields definitions
        /// </summary>
        public void LoadFieldDefs()
        {
            // The database and company parameters are refreshed first, because Fields reads the
            // definitions through them.
            m_Fields.CurrentDB = this.CurrentDB;
            m_Fields.CurrentSocParam = this.SocParam;
            m_Fields.LoadFieldDefs();
        }

        private Microsoft.Office.Interop.Excel.Application m_ExcelApp;
        public Microsoft.Office.Interop.Excel.Application ExcelApp
        {
            get { return m_ExcelApp; }
            set { m_ExcelApp = value; }
        }
        #region Load and Unload Account
        public void LoadAllAccount()
        {
            // Without a database the call returns before the list is rebuilt, so any previously
            // loaded list stays as it was.
            if (CurrentDB == null)
            {
                // We have to use connect
                return;
            }

            // The list is replaced on every load, so earlier entries are discarded.
            m_AccountsList = new List<Compte>();

            int nListType = this.AccountType;
            switch (nListType)
            {
                case ((int)SolnoMex.ListType.CUSTOMERS):
                    // Customers and suppliers come from the same table and differ only in the
                    // filter arguments passed to the "LIST" query.
                    CurrentDB.AddQuery("CSF", "LIST", "NUMBER", "", 0, "1", "1", "");
                    CurrentDB.ActivateQuery("LIST");
                    break;
                case ((int)SolnoMex.ListType.SUPPLIERS):
                    CurrentDB.AddQuery("CSF", "LIST", "NUMBER", "", 0, "2", "2", "");
                    CurrentDB.ActivateQuery("LIST");
                    break;
                case ((int)SolnoMex.ListType.ACCOUNTS):
                    // For accounts the sort field name is built from SigIndiceOfYear(0). Without
                    // SocParam no query is added or activated, and the loop reads whatever
                    // selection the database currently has.
                    if (this.SocParam != null)
                    {
                        CurrentDB.AddQuery("ACF", "LIST", "GLNUMBER" + this.SocParam.SigIndiceOfYear(0).ToString(), "", 0, "3", "3", "");
                        CurrentDB.ActivateQuery("LIST");
                    }
                    break;
                default:
                    break;
            }

            CurrentDB.MoveTop();
            while (!CurrentDB.SelectionEof())
            {
                Compte pCompte = new Compte();
                try
                {
                    // A TYPE value that cannot be converted is ignored, so that Compte keeps its
                    // default AccountType.
                    object pAccountType = CurrentDB.GetFieldValue("TYPE");
                    if (pAccountType != null)
                    {
                        pCompte.AccountType = System.Convert.ToInt32(pAccountType);
                    }
                }
                catch (Exception)
                {

                }
                object pNumber = CurrentDB.GetFieldValue("NUMBER");
                if (pNumber != null)
                {
                    // TrimEnd with an empty array removes trailing white space. Rows whose NUMBER
                    // is null are skipped and not added to the list.
                    pCompte.Number = pNumber.ToString().TrimEnd(new char[] { });
                    m_AccountsList.Add(pCompte);
                }
                CurrentDB.MoveNext();
            }
        }
        /// <summary>
        /// The index is 1-based. For example, nIndex 1 returns element 0, and nIndex equal to the
        /// count returns the last element. Zero, out-of-range values or an unloaded list give a new
        /// empty Compte rather than an error.
        /// </summary>
        public Compte GetAccount(int nIndex)
        {
            if (m_AccountsList != null)
            {
                nIndex--;
                if (nIndex >= 0 && nIndex < m_AccountsList.Count)
                {
                    return m_AccountsList[nIndex];
                }
            }
            return new Compte();
        }
        /// <summary>
        /// Returns 0 when nothing is loaded.
        /// </summary>
        public double GetAccountsNumber()
        {
            if (m_AccountsList != null)
            {
                return m_AccountsList.Count;
            }
            return 0;
        }
        public void UnloadAllAccount()
        {
            if (m_AccountsList != null)
            {
                // Setting the list to null makes GetAccount and GetAccountsNumber behave as if
                // nothing was ever loaded.
                m_AccountsList.Clear();
                m_AccountsList = null;
            }
        }
        #endregion
    }
}
