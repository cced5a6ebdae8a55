using System;
using System.Runtime.InteropServices;

namespace SolnoMex
{
    /// <summary>
    /// Gère les accès aux paramètres de la comptabilité analytique
    /// </summary>
    [ComVisible(true), Guid("883da89a-d0c2-4cdc-9ffc-7b03f4c6cad6")]
    public class SocParamAnalytical : ISocParamAnalytical
    {
        private SocParam m_Param;
        private long m_nLoginSucceeded;
        private long m_ModuleNumber;

        public long ModuleNumber { get => m_ModuleNumber; set => m_ModuleNumber = value; }
        public long LoginSucceeded { get => m_nLoginSucceeded; set => m_nLoginSucceeded = value; }
        internal SocParam Param { get => m_Param; set => m_Param = value; }

        /// <summary>
        /// Retourne si les paramètres d'analytiques sont installés pour l'utilisateurs connecté.
        /// Pour réussir, il faut que le droit ISANA soit actif ainsi que les droits généraux et/ou analytiques
        /// </summary>
        /// <returns>true si les paramètres d'analytiques sont installés pour l'utilisateurs connecté</returns>
        public bool IsInstalled()
        {
            // Without a SocParam nothing can be read, so the error is logged and the method
            // reports not installed.
            if (m_Param == null)
            {
                ObdalinObject64.Log.Error = "No Param object initialized";
                return false;
            }

            // A LoginSucceeded of 1 is refused and 2 also checks the module rights. Any other
            // value returns the ISANA test alone.
            if (LoginSucceeded == 1 || LoginSucceeded == 2)
                if (LoginSucceeded == 1)    //mdp correct mais user_id incorrect
                    return false;
                else
                    return m_Param.GetParamValue("ISANA") == "1" &&
                           (
                         m_Param.IsModuleRegistered(ModuleNumber, 4) /* droits analytiques clients*/||
                         m_Param.IsModuleRegistered(ModuleNumber, 65528) /* droits analytiques fournisseurs*/
                         );
            else
                return m_Param.GetParamValue("ISANA") == "1";
        }
        /// <summary>
        /// Retourne le nom de la section analytique correspondant au paramètre envoyé
        /// </summary>
        /// <param name="sectionnum">numéro de la section recherchée</param>
        /// <returns>Nom de la section correspondante</returns>
        public string SectionName(int sectionnum)
        {
            int nIndex;
            // With sectionnum 3 the key is "ZONANA3". The whole NAME is compared, so section 1
            // does not match "ZONANA13".
            string sectionZoneName = "ZONANA" + sectionnum.ToString();

            // Parameter zones are numbered from 1 up to SigGlParamZoneCount inclusive.
            for (nIndex = 1; nIndex <= m_Param.SigGlParamZoneCount; nIndex++)
            {
                string sName = m_Param.GetSigParamItemValue("GEN", "NAME", nIndex);
                if (sName == sectionZoneName)
                    return m_Param.GetSigParamItemValue("GEN", "TIT1", nIndex);
            }
            // An empty string means no zone matched the section number.
            return "";
        }
        /// <summary>
        /// Retourne le type de la section analytique correspondant au paramètre envoyé
        /// </summary>
        /// <param name="sectionnum">numéro de la section recherchée</param>
        /// <returns>Type de la section correspondante</returns>
        public string SectionType(int sectionnum)
        {
            int nIndex;
            // Same lookup as SectionName, but it returns USRTYP instead of TIT1.
            string sectionZoneName = "ZONANA" + sectionnum.ToString();

            for (nIndex = 1; nIndex <= m_Param.SigGlParamZoneCount; nIndex++)
            {
                string sName = m_Param.GetSigParamItemValue("GEN", "NAME", nIndex);
                if (sName == sectionZoneName)
                    return m_Param.GetSigParamItemValue("GEN", "USRTYP", nIndex);
            }
            return "";
        }
        /// <summary>
        /// Retourne la longueur maxi de la zone analytique saisissable correspondant au paramètre envoyé
        /// </summary>
        /// <param name="sectionnum">numéro de la section recherchée</param>
        /// <returns>Longueur de la section correspondante</returns>
        public string SectionLength(int sectionnum)
        {
            int nIndex;
            // Same lookup as SectionName. The length comes back as the stored string and is not
            // parsed.
            string sectionZoneName = "ZONANA" + sectionnum.ToString();

            for (nIndex = 1; nIndex <= m_Param.SigGlParamZoneCount; nIndex++)
            {
                string sName = m_Param.GetSigParamItemValue("GEN", "NAME", nIndex);
                if (sName == sectionZoneName)
                    return m_Param.GetSigParamItemValue("GEN", "LEN", nIndex);
            }
            return "";
        }
        /// <summary>
        /// Retourne le nombre maximum de sections différentes
        /// </summary>
        public int SectionsCount
        {
            get
            {
                int nIndex;
                int nCount = 0;

                // Counts every zone whose NAME starts with "ZONANA", whatever its section number,
                // so duplicate numbers are counted twice.
                for (nIndex = 1; nIndex <= m_Param.SigGlParamZoneCount; nIndex++)
                {
                    string sName = m_Param.GetSigParamItemValue("GEN", "NAME", nIndex);
                    // The empty check is already covered by the length test. Both guard Substring
                    // against short names.
                    if (sName != "" && !(sName.Length < 6) && sName.Substring(0, 6) == "ZONANA")
                        nCount++;
                }
                return nCount;
            }
        }

    }
}
