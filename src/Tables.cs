/*
 * Groups twelve user tables, one TablesUser per data type, behind a COM-visible object. The caller
 * first sets SocParam, CurrentDB, ExcelApp and Options, then calls LoadFieldDefs. LoadFieldDefs
 * builds each table, copies those four references into it, tags it with its EnumDataType value and
 * has it load its own field definitions. Every table property is null until LoadFieldDefs runs.
 */
using System;
using System.Runtime.InteropServices;
using SolnoMex.Tools;

namespace SolnoMex
{
    /// <summary>
    /// COM clients identify the class by this fixed Guid, so changing it breaks existing
    /// registrations.
    /// </summary>
    [Guid("878a3ef2-508d-4c84-8c0c-1fe33fd669f2")]
    [ComVisible(true)]
    public class Tables : SolnoMex.ITables
    {
        /// <summary>
        /// LoadFieldDefs fills each of these twelve fields, and the public setters let a caller
        /// swap in a different TablesUser later.
        /// </summary>
        private SolnoMex.TablesUser m_ZipCode;
        private SolnoMex.TablesUser m_Countries;
        private SolnoMex.TablesUser m_Civilities;
        private SolnoMex.TablesUser m_Languages;
        private SolnoMex.TablesUser m_PayCodes;
        private SolnoMex.TablesUser m_MoneyRates;
        private SolnoMex.TablesUser m_Diaries;
        private SolnoMex.TablesUser m_CatAccountGen;
        private SolnoMex.TablesUser m_CatCustomer;
        private SolnoMex.TablesUser m_CatSupplier;
        private SolnoMex.TablesUser m_CatAnalytique;
        private SolnoMex.TablesUser m_CatAssets;
        /// <summary>
        /// These four context references are only read during LoadFieldDefs, so they must be
        /// assigned before that call.
        /// </summary>
        private DbClass m_CurrentDB;
        private SocParam m_SocParam;
        private Microsoft.Office.Interop.Excel.Application m_ExcelApp;
        private Options m_Options;

        public TablesUser ZipCode
        {
            get { return m_ZipCode; }
            set { m_ZipCode = value; }
        }

        public TablesUser Countries
        {
            get { return m_Countries; }
            set { m_Countries = value; }
        }

        public TablesUser Civilities
        {
            get { return m_Civilities; }
            set { m_Civilities = value; }
        }

        public TablesUser Languages
        {
            get { return m_Languages; }
            set { m_Languages = value; }
        }

        public TablesUser PayCodes
        {
            get { return m_PayCodes; }
            set { m_PayCodes = value; }
        }

        public TablesUser MoneyRates
        {
            get { return m_MoneyRates; }
            set { m_MoneyRates = value; }
        }

        public TablesUser Diaries
        {
            get { return m_Diaries; }
            set { m_Diaries = value; }
        }

        public TablesUser CatAccountGen
        {
            get { return m_CatAccountGen; }
            set { m_CatAccountGen = value; }
        }

        public TablesUser CatCustomer
        {
            get { return m_CatCustomer; }
            set { m_CatCustomer = value; }
        }

        public TablesUser CatSupplier
        {
            get { return m_CatSupplier; }
            set { m_CatSupplier = value; }
        }

        public TablesUser CatAnalytique
        {
            get { return m_CatAnalytique; }
            set { m_CatAnalytique = value; }
        }

        public TablesUser CatAssets
        {
            get { return m_CatAssets; }
            set { m_CatAssets = value; }
        }

        /// <summary>
        /// Internal, so only code in this assembly can set the database and company parameters, not
        /// COM clients.
        /// </summary>
        internal DbClass CurrentDB
        {
            get { return m_CurrentDB; }
            set { m_CurrentDB = value; }
        }

        internal SocParam SocParam
        {
            get { return m_SocParam; }
            set { m_SocParam = value; }
        }

        /// <summary>
        /// Each table receives this Excel handle and passes it on to every TableUser it creates
        /// through Item.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Application ExcelApp
        {
            get { return m_ExcelApp; }
            set { m_ExcelApp = value; }
        }

        public Options Options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        /// <summary>
        /// Builds all twelve tables in a fixed sequence, each by the same steps. Calling this again
        /// replaces every table, and references a caller kept from before still point at the old
        /// objects.
        /// </summary>
        public void LoadFieldDefs()
        {
            // The reference is copied at this moment, so assigning a new SocParam, CurrentDB,
            // ExcelApp or Options to this object afterwards does not reach tables already built
            // unless LoadFieldDefs runs again.
            m_ZipCode = new TablesUser();
            // The enum value is cast to int because TablesUser stores its type as a plain int,
            // which it later passes to Fields.pType and TableUser.Type.
            m_ZipCode.TableType = (int)EnumDataType.DtaPostcode;
            m_ZipCode.SocParam = this.SocParam;
            m_ZipCode.CurrentDb = this.CurrentDB;
            m_ZipCode.ExcelApp = this.ExcelApp;
            m_ZipCode.Options = this.Options;
            // This must come after the four assignments above, since TablesUser.LoadFieldDefs
            // copies SocParam, CurrentDb and TableType into its Fields before loading.
            m_ZipCode.LoadFieldDefs();

            m_Countries = new TablesUser();
            m_Countries.TableType = (int)EnumDataType.DtaCountry;
            m_Countries.SocParam = this.SocParam;
            m_Countries.CurrentDb = this.CurrentDB;
            m_Countries.ExcelApp = this.ExcelApp;
            m_Countries.Options = this.Options;
            m_Countries.LoadFieldDefs();

            // From here on the properties are used instead of the backing fields; their getters
            // and setters are plain, so the effect is the same as for ZipCode and Countries.
            this.Civilities = new TablesUser();
            this.Civilities.TableType = (int)EnumDataType.DtaCivility;
            this.Civilities.SocParam = this.SocParam;
            this.Civilities.CurrentDb = this.CurrentDB;
            this.Civilities.ExcelApp = this.ExcelApp;
            this.Civilities.Options = this.Options;
            this.Civilities.LoadFieldDefs();

            this.Languages = new TablesUser();
            this.Languages.TableType = (int)EnumDataType.DtaLanguage;
            this.Languages.SocParam = this.SocParam;
            this.Languages.CurrentDb = this.CurrentDB;
            this.Languages.ExcelApp = this.ExcelApp;
            this.Languages.Options = this.Options;
            this.Languages.LoadFieldDefs();

            this.PayCodes = new TablesUser();
            this.PayCodes.TableType = (int)EnumDataType.DtaPayCode;
            this.PayCodes.SocParam = this.SocParam;
            this.PayCodes.CurrentDb = this.CurrentDB;
            this.PayCodes.ExcelApp = this.ExcelApp;
            this.PayCodes.Options = this.Options;
            this.PayCodes.LoadFieldDefs();

            this.MoneyRates = new TablesUser();
            // The enum tag, not the property name, decides which field definitions are loaded.
            this.MoneyRates.TableType = (int)EnumDataType.DtaCurrency;
            this.MoneyRates.SocParam = this.SocParam;
            this.MoneyRates.CurrentDb = this.CurrentDB;
            this.MoneyRates.ExcelApp = this.ExcelApp;
            this.MoneyRates.Options = this.Options;
            this.MoneyRates.LoadFieldDefs();

            this.Diaries = new TablesUser();
            this.Diaries.TableType = (int)EnumDataType.DtaDbkCode;
            this.Diaries.SocParam = this.SocParam;
            this.Diaries.CurrentDb = this.CurrentDB;
            this.Diaries.ExcelApp = this.ExcelApp;
            this.Diaries.Options = this.Options;
            this.Diaries.LoadFieldDefs();

            // The five category tables that follow differ only in the enum value that selects
            // their account category type.
            this.CatAccountGen = new TablesUser();
            this.CatAccountGen.TableType = (int)EnumDataType.DtaGeneralAccountCategory;
            this.CatAccountGen.SocParam = this.SocParam;
            this.CatAccountGen.CurrentDb = this.CurrentDB;
            this.CatAccountGen.ExcelApp = this.ExcelApp;
            this.CatAccountGen.Options = this.Options;
            this.CatAccountGen.LoadFieldDefs();

            this.CatCustomer = new TablesUser();
            this.CatCustomer.TableType = (int)EnumDataType.DtaCustAccountCategory;
            this.CatCustomer.SocParam = this.SocParam;
            this.CatCustomer.CurrentDb = this.CurrentDB;
            this.CatCustomer.ExcelApp = this.ExcelApp;
            this.CatCustomer.Options = this.Options;
            this.CatCustomer.LoadFieldDefs();

            this.CatSupplier = new TablesUser();
            this.CatSupplier.TableType = (int)EnumDataType.DtaSupplierAccountCategory;
            this.CatSupplier.SocParam = this.SocParam;
            this.CatSupplier.CurrentDb = this.CurrentDB;
            this.CatSupplier.ExcelApp = this.ExcelApp;
            this.CatSupplier.Options = this.Options;
            this.CatSupplier.LoadFieldDefs();

            this.CatAnalytique = new TablesUser();
            this.CatAnalytique.TableType = (int)EnumDataType.DtaAnalyticalAccountCategory;
            this.CatAnalytique.SocParam = this.SocParam;
            this.CatAnalytique.CurrentDb = this.CurrentDB;
            this.CatAnalytique.ExcelApp = this.ExcelApp;
            this.CatAnalytique.Options = this.Options;
            this.CatAnalytique.LoadFieldDefs();


            this.CatAssets = new TablesUser();
            this.CatAssets.TableType = (int)EnumDataType.DtaAssetsAccountCategory;
            this.CatAssets.SocParam = this.SocParam;
            this.CatAssets.CurrentDb = this.CurrentDB;
            this.CatAssets.ExcelApp = this.ExcelApp;
            this.CatAssets.Options = this.Options;
            // If any LoadFieldDefs call above throws, the tables after it stay null or keep their
            // earlier instances.
            this.CatAssets.LoadFieldDefs();
        }
    }
}
