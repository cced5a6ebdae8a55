using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SolnoMex.Tools;
using static SolnoMex.ObdalinObject64;
using SolnoMex.Classes;
using SolnoMex.Enumerations;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace SolnoMex.Classes.Inner_Object
{
    #region ERROR CODE

    /// <summary>
    /// A single ‘ErrorCode’ object defines the feature of a Obdalin import error code and defines the action to be taken if this error code appears..
    /// </summary> 
    [Guid("87363ea1-ca44-4b1d-aaff-a792225a756f")]
    [ComVisible(true)]
    public class ErrorCode : IErrorCode
    {
        /// <summary>
        /// Language code as set by ErrorCodes.Item. Msgt returns Dutch text for "N", English for
        /// "E" and French for any other value, including this default.
        /// </summary>
        private string m_WbLanguage = "FR";
        /// <summary>
        /// Code of the conflict this object describes. Description, AllowableActions and
        /// SetResolution all switch on it, so it must be set before any of them is used.
        /// </summary>
        private string pCurrentErrorCode = "";
        private TypeSolution m_nTypeSolution;
        private DbClass m_CurrentDB;

        /// <summary>
        /// Language of the dossier Obdalin N,F or E
        /// </summary>
        public string WbLanguage
        {
            get
            {
                return m_WbLanguage;
            }
            set
            {
                m_WbLanguage = value;
            }
        }

        /// <summary>
        /// Get the current error code and internal method
        /// </summary>
        public string CurrentErrorCode
        {
            // Write-only. Callers read the code back through the conflict table, not through this
            // property.
            set
            {
                pCurrentErrorCode = value;
            }
        }

        /// <summary>
        /// Set by ErrorCodes.Item each time the object is handed out. SetResolution needs it to
        /// write the chosen action into the conflict table.
        /// </summary>
        internal DbClass CurrentDB
        {
            get
            {
                return m_CurrentDB;
            }
            set
            {
                m_CurrentDB = value;
            }
        }

        /// <summary>
        /// Solution that is applied for the code error
        /// </summary>
        public TypeSolution SetResolution
        {
            set
            {
                // The resolution lists in the switch below must stay in step with the resolution
                // names returned by AllowableActions. Both map the same codes to the same numbers:
                // 1 wbAccept, 2 wbReplace, 3 wbBlankRecord, 4 wbIgnore, 5 wbDontCopy, 6
                // wbEraseAll, 7 wbInformation.
                string[] knownErrorCodes = { "", "ACC_FLD", "ACC_MISS", "DBK_MISS", "SEQ_RUPT", "DOC_NUM", "DOC_BAL", "ACC_MOD", "DOC_EXI", "TAB_MOD", "DBK_TYP", "MEM_DIFF", "DOC_SIM", "SAM_FIL", "FILE_REV",
            "LANG_ERR", "NOT_FILL","MAT_ERR","VAT_NUM","LEN_ACCO","CUR_ERR","CAR_SPA","OUT_DAT","DBK_TYP2","CAR_ERR","DBK_ERR","YEAR_ERR","TYP_ERR","CID_ERR","NAM_ERR","BKC_ERR","VAT_ERR","PER_CLO",
            "ANF_MOD","ZON_GLA", "ANA_BAL","DOC_ANA","ACN_MIS","FLD_MISS","DEC_ERR","BAD_DATE","OUT_BKY","GLAN_INC","VAT_LOCK"};
                string sResolution;
                // This switch compares the code untrimmed, while Description trims it first, so a
                // code with surrounding spaces finds no resolution here.
                switch(pCurrentErrorCode)
                {
                    case "ACC_MISS":
                    case "DBK_TYP":
                    case "NOT_FILL":
                    case "ACN_MIS":
                        sResolution = "3";
                        break;
                    case "MEM_DIFF":
                    case "ACC_MOD":
                    case "ANF_MOD":
                        sResolution = "2,4";
                        break;
                    case "DOC_NUM":
                    case "DOC_ANA":
                        sResolution = "2,4,6";
                        break;
                    case "SEQ_RUPT":
                    case "OUT_DAT":
                    case "PER_CLO":
                    case "ZON_GLA":
                    case "ANA_BAL":
                    case "OUT_BKY":
                        sResolution = "1";
                        break;
                    case "TAB_MOD":
                    case "CUR_ERR":
                        sResolution = "2";
                        break;
                    case "DOC_SIM":
                        sResolution = "2,5";
                        break;
                    case "SAM_FIL":
                    case "FILE_REV":
                    case "LANG_ERR":
                        sResolution = "7";
                        break;
                    case "VAT_LOCK":
                        sResolution = "1";
                        break;
                    case "GLAN_INC":
                        sResolution = "4";
                        break;
                    // Codes not listed here, and an empty code, get an empty list, so no
                    // resolution is stored for them.
                    default:
                        sResolution = "";
                        break;
                }
                // A resolution is kept only when its text appears in the comma list for the
                // current code. Any other value returns silently, without logging, and leaves both
                // the stored resolution and the table unchanged.
                if (sResolution.IndexOf(((int)value).ToString()) == -1) { return; } //Apply the resolution passed by the user
                // The resolution is stored before the database check, so GetResolution reports it
                // even when nothing could be written to the table.
                m_nTypeSolution = value;
                if(m_CurrentDB == null)
                {
                    Log.Error = "No database Object";
                    return;
                }

                // Nothing is written when the CONFLICTS alias is not open. In that case the
                // resolution is still kept in memory.
                if (m_CurrentDB.IsAlias("CONFLICTS"))
                {
                    // Opens the WCOUNT query on CONFLTAB and makes it the active selection. Any
                    // selection that was active before is replaced.
                    m_CurrentDB.AddQuery("CONFLICTS", "WCOUNT", "CONFLTAB", "", 0, "1", "1", "NO COMMENT");
                    m_CurrentDB.ActivateQuery("WCOUNT");
                    m_CurrentDB.MoveTop();
                    while (!m_CurrentDB.SelectionEof())
                    {
                        // Only rows for this code whose ACTION is still blank are updated. A row
                        // that already holds an action keeps it, so setting the resolution twice
                        // does not overwrite the first choice.
                        if ((m_CurrentDB.GetFieldValue("CODE").ToString().Trim() == pCurrentErrorCode.Trim()) && string.IsNullOrWhiteSpace(m_CurrentDB.GetFieldValue("ACTION").ToString()))
                        {
                            m_CurrentDB.PutFieldValue("ACTION", value);
                        }
                        m_CurrentDB.MoveNext();
                    }

                }
            }

        }


        /// <summary>
        /// Return the current resolution applied
        /// </summary>
        /// <returns>1 ,2 ,3 ,4 ,5 ,6 ,7 , 0
        /// 1 wbAccept' : Continue the import in order to accept Obdalin' data.
        ///  2 wbReplace': Continue the import in order to replace Obdalin' data by data to import.
        ///  3 wbBlankRecord': Import incomplete file, Obdalin replaces missing values by theirs default value if it exists.
        ///  4 wbIgnore:' Stop the import and generate a file log.
        ///  5 wbDontCopy': Don't copy identical data.
        ///  6 wbEraseAll': Erase all the existing data.
        ///  7 wbToApply': Apply only code error for compatible or specific import.
        /// </returns>
        public int GetResolution()
        {
            // Returns the numeric value of the last accepted resolution. Before any resolution is
            // accepted, this is the default value of TypeSolution.
            return Convert.ToInt32(this.m_nTypeSolution);
        }

        /// <summary>
        /// Return a string that describes the current which is stored in the Obdalin object. The string information is filled in according to the Obdalin language.
        /// </summary>
        public string Description
        {
            get
            {
                string sError = "";
                // The code is trimmed here, so "ACC_MISS " and "ACC_MISS" give the same text.
                switch (pCurrentErrorCode.Trim())
                {
                    case "ACC_FLD":
                        sError = Msgt(300);
                        break;
                    case "ACC_MISS":
                        sError = Msgt(290);
                        break;
                    case "DBK_MISS":
                        sError = Msgt(280);
                        break;
                    case "SEQ_RUPT":
                        sError = Msgt(270);
                        break;
                    case "DOC_NUM":
                        sError = Msgt(260);
                        break;
                    case "DOC_BAL":
                        sError = Msgt(250);
                        break;
                    case "ACC_MOD":
                        sError = Msgt(240);
                        break;
                    case "DOC_EXI":
                        sError = Msgt(230);
                        break;
                    case "TAB_MOD":
                        sError = Msgt(220);
                        break;
                    case "DBK_TYP":
                        sError = Msgt(210);
                        break;
                    case "MEM_DIFF":
                        sError = Msgt(200);
                        break;
                    case "DOC_SIM":
                        // DOC_SIM has no message number of its own. Msgt falls to its default for
                        // -1 and returns an empty string.
                        sError = Msgt(-1); //Reserved for the Interface
                        break;
                    case "SAM_FIL":
                        sError = Msgt(190);
                        break;
                    case "NOT_FILL":
                        sError = Msgt(180);
                        break;
                    case "MAT_ERR":
                        sError = Msgt(170);
                        break;
                    case "VAT_NUM":
                        sError = Msgt(160);
                        break;
                    case "LEN_ACCO":
                        sError = Msgt(150);
                        break;
                    case "CUR_ERR":
                        sError = Msgt(140);
                        break;
                    case "CAR_SPA":
                        sError = Msgt(130);
                        break;
                    case "OUT_DAT":
                        sError = Msgt(120);
                        break;
                    case "OUT_BKY":
                        sError = Msgt(540);
                        break;
                    case "DBK_TYP2":
                        sError = Msgt(110);
                        break;
                    case "CAR_ERR":
                        sError = Msgt(100);
                        break;
                    case "DBK_ERR":
                        sError = Msgt(90);
                        break;
                    case "YEAR_ERR":
                        sError = Msgt(80);
                        break;
                    case "TYP_ERR":
                        sError = Msgt(70);
                        break;
                    case "CID_ERR":
                        sError = Msgt(60);
                        break;
                    case "NAM_ERR":
                        sError = Msgt(50);
                        break;
                    case "BKC_ERR":
                        sError = Msgt(40);
                        break;
                    case "VAT_ERR":
                        sError = Msgt(30);
                        break;
                    case "VAT_BAL":
                        sError = Msgt(20);
                        break;
                    case "PER_CLO":
                        sError = Msgt(10);
                        break;
                    case "LANG_ERR":
                        sError = Msgt(310);
                        break;
                    case "FILE_REV":
                        sError = Msgt(320);
                        break;
                    case "ANT_ZON":
                        sError = Msgt(330);
                        break;
                    case "ZON_MIS":
                        sError = Msgt(340);
                        break;
                    case "OPE_MIS":
                        sError = Msgt(350);
                        break;
                    case "ACN_MIS":
                        sError = Msgt(360);
                        break;
                    case "DBK_ANT":
                        sError = Msgt(370);
                        break;
                    case "DBK_EMP":
                        sError = Msgt(380);
                        break;
                    case "DBT_ANT":
                        sError = Msgt(390);
                        break;
                    case "ANT_ST1":
                        sError = Msgt(400);
                        break;
                    case "ANT_ST2":
                        sError = Msgt(410);
                        break;
                    case "ZON_GLA":
                        sError = Msgt(420);
                        break;
                    case "ANA_BAL":
                        sError = Msgt(430);
                        break;
                    case "DOC_ANA":
                        sError = Msgt(440);
                        break;
                    case "ANF_MOD":
                        sError = Msgt(450);
                        break;
                    case "CAR_INT":
                        sError = Msgt(460);
                        break;
                    case "LOCKPER":
                        sError = Msgt(470);
                        break;
                    case "DOC_LCK":
                        sError = Msgt(480);
                        break;
                    case "FLD_MISS":
                        sError = Msgt(490);
                        break;
                    case "DEC_ERR":
                        sError = Msgt(500);
                        break;
                    case "VAT_LIN":
                        sError = Msgt(510);
                        break;
                    case "BAD_DATE":
                        sError = Msgt(520);
                        break;
                    case "GLAN_INC":
                        sError = Msgt(530);
                        break;
                    case "VAT_LOCK":
                        sError = Msgt(550);
                        break;
                    // Unknown codes, and the empty default code, return an empty description
                    // rather than failing.
                    default:
                        sError = "";
                        break;
                }
                return sError;
            }
        }
        /// <summary>
        /// Return the list of allowable resolutions which can be applied to the error code
        /// </summary>

        public string AllowableActions
        {
            get
            {
                string sManAction = "";
                // Index 0 is never used below. The index of each name matches the resolution
                // number accepted by SetResolution, for example index 2 is wbReplace, which is
                // resolution 2.
                string[] resolutionNames = {"wbToResolve", "wbAccept", "wbReplace", "wbBlankRecord", "wbIgnore", "wbDontCopy", "wbEraseAll", "wbInformation" };
                // The case lists here must match the ones in SetResolution. A code listed in one
                // place only would show an action that can never be stored, or store an action
                // that is never shown.
                switch (pCurrentErrorCode)
                {
                    case "ACC_MISS":
                    case "DBK_TYP":
                    case "NOT_FILL":
                    case "ACN_MIS":
                        sManAction = resolutionNames[3];
                        break;
                    case "MEM_DIFF":
                    case "ACC_MOD":
                    case "ANF_MOD":
                        sManAction = resolutionNames[2] + "," + resolutionNames[4];
                        break;
                    case "DOC_NUM":
                    case "DOC_ANA":
                        sManAction = resolutionNames[2] + "," + resolutionNames[4] + "," + resolutionNames[6];
                        break;
                    case "SEQ_RUPT":
                    case "OUT_DAT":
                    case "PER_CLO":
                    case "ZON_GLA":
                    case "ANA_BAL":
                    case "OUT_BKY":
                        sManAction = resolutionNames[1];
                        break;
                    case "TAB_MOD":
                    case "CUR_ERR":
                        sManAction = resolutionNames[2];
                        break;
                    case "DOC_SIM":
                        sManAction = resolutionNames[2] + "," + resolutionNames[5];
                        break;
                    case "SAM_FIL":
                    case "FILE_REV":
                    case "LANG_ERR":
                        sManAction = resolutionNames[7];
                        break;
                    case "GLAN_INC":		// Error code 530
                        sManAction = resolutionNames[4];
                        break;
                    case "VAT_LOCK":		// Error code 550
                        sManAction = resolutionNames[1];
                        break;
                    // Codes without an entry return an empty list, meaning no resolution is
                    // offered.
                    default:
                        sManAction = "";
                        break;
                }
                return sManAction;
            }
        }

        /// <summary>
        /// Returns one message in three languages, chosen by WbLanguage.
        /// </summary>
        private string Msgt(int NumMsg)
        {
            string englishText = "";
            string dutchText = "";
            string frenchText = "";
            switch (NumMsg)
            {
                case 10: //Des périodes vont être clôturées  /Periodes gaan afgesloten worden /'The periods will be closed
                    frenchText = "Des périodes vont être clôturées";
                    dutchText = "Periodes gaan afgesloten worden";
                    englishText = "The periods will be closed"; break;
                case 20: //Déséquilibre des montants TVA / De btw-bedragen zijn niet in evenwicht / Unbalance of the vat amounts
                    frenchText = "Déséquilibre des montants TVA";
                    dutchText = "De btw-bedragen zijn niet in evenwicht";
                    englishText = "Unbalance of the vat amounts"; break;
                case 30: //Numéro TVA invalide / Ongeldige BTW nummer / Invalid VAT number
                    frenchText = "Numéro TVA invalide";
                    dutchText = "Ongeldige BTW nummer";
                    englishText = "Invalid VAT number"; break;
                case 40: //Compte banquaire invalide / Ongeldige bankrekeningnummer / Invalid bank account
                    frenchText = "Compte banquaire invalide";
                    dutchText = "Ongeldige bankrekeningnummer";
                    englishText = "Invalid bank account"; break;
                case 50: //L'intitulé de la fiche n'est pas rempli / De titel van de fiche werd niet ingevuld / The title of the style sheet is not filled
                    frenchText = "L'intitulé de la fiche n'est pas rempli";
                    dutchText = "De titel van de fiche werd niet ingevuld";
                    englishText = "The title of the style sheet is not filled"; break;
                case 60: //Les centralisateurs sont incorrects / De centraliserende rekeningen zijn fout / The posting-up accounts are incorrect
                    frenchText = "Les centralisateurs sont incorrects";
                    dutchText = "De centraliserende rekeningen zijn fout";
                    englishText = "The posting-up accounts are incorrect"; break;
                case 70: //Il existe des types de documents non valide / Sommige documenttypes zijn fout / There is some invalid document types
                    frenchText = "Il existe des types de documents non valide";
                    dutchText = "Sommige documenttypes zijn fout";
                    englishText = "There is some invalid document types"; break;
                case 80: //Présence d'une année comptable non valide dans les écritures / Het boekjaar vermeld in sommige boekingen is fout / There is an invalid fiscal year in the transactions
                    frenchText = "Présence d'une année comptable non valide dans les écritures";
                    dutchText = "Het boekjaar vermeld in sommige boekingen is fout";
                    englishText = "There is an invalid fiscal year in the transactions"; break;
                case 90: //Utilisation abusive du journal REOPEN, réservé à Obdalin / Verkeerd gebruik van het REOPEN dagboek (voorbehouden aan Obdalin) / Abusive use of daybook REOPEN, reserved to Obdalin
                    frenchText = "Utilisation abusive du journal REOPEN, réservé à Obdalin";
                    dutchText = "Verkeerd gebruik van het REOPEN dagboek (voorbehouden aan Obdalin)";
                    englishText = "Abusive use of daybook REOPEN, reserved to Obdalin"; break;
                case 100: //Caractère interdit présent dans une référence / Ongeldig teken in een referentie / Forbidden character in reference field
                    frenchText = "Caractère interdit présent dans une référence";
                    dutchText = "Ongeldig teken in een referentie";
                    englishText = "Forbidden character in reference field"; break;
                case 110: //Erreur dans la cohérence des journaux / De dagboeken zijn niet coherent / Error in daybook consistency
                    frenchText = "Erreur dans la cohérence des journaux";
                    dutchText = "De dagboeken zijn niet coherent";
                    englishText = "Error in daybook consistency"; break;
                case 120: //Document hors période / Document buiten periode / Document out of period
                    frenchText = "Document hors période";
                    dutchText = "Document buiten periode";
                    englishText = "Document out of period"; break;
                case 130: //Présence d'un espace comme premier caractère / Het eerste caracter is een spatie / The field start with a space
                    frenchText = "Présence d'un espace comme premier caractère";
                    dutchText = "Het eerste caracter is een spatie";
                    englishText = "The field start with a space"; break;
                case 140: //Les monnaies ont été modifiées / De vreemde valuta's werden gewijzigd / The currencies has been updated
                    frenchText = "Les monnaies ont été modifiées";
                    dutchText = "De vreemde valuta's werden gewijzigd";
                    englishText = "The currencies has been updated"; break;
                case 150: //Longueur des comptes différents / Verschillende lengtes van rekeningen / The length of accounts are different
                    frenchText = "Longueur des comptes différents";
                    dutchText = "Verschillende lengtes van rekeningen";
                    englishText = "The length of accounts are different"; break;
                case 160: //Code TVA inexistant dans Obdalin / Onbestaande BTW code / VAT code not exists in Obdalin
                    frenchText = "Code TVA inexistant dans Obdalin";
                    dutchText = "Onbestaande BTW code";
                    englishText = "VAT code not exists in Obdalin"; break;
                case 170: //Les informations de lettrages ne correspondent pas à la structure de Obdalin. / De gegevens omtrent matching stemmen niet overeen met de structuur van Obdalin. 
                    frenchText = "Les informations de lettrages ne correspondent pas à la structure de Obdalin.";
                    dutchText = "De gegevens omtrent matching stemmen niet overeen met de structuur van Obdalin.";
                    englishText = "The matching information doesn't match to the Obdalin's structure."; break;
                case 180: //Il y a des champs indispensables qui ne sont pas remplis / Sommige velden zijn leeg / There are mandatory field which are not filled
                    frenchText = "Il y a des champs indispensables qui ne sont pas remplis";
                    dutchText = "Sommige velden zijn leeg";
                    englishText = "There are mandatory field which are not filled"; break;
                case 190: //Journaux rigoureusement identiques aux informations de lettrages près. / Op de matching na zijn deze dagboeken strikt identiek. / Daybooks strictly identical to the matching.
                    frenchText = "Journaux rigoureusement identiques aux informations de lettrages près.";
                    dutchText = "Op de matching na zijn deze dagboeken strikt identiek.";
                    englishText = "Daybooks strictly identical to the matching."; break;
                case 200: //Erreur dans un mémo associé / Fout in de verbonden memo / Error in an associated memo
                    frenchText = "Erreur dans un mémo associé";
                    dutchText = "Fout in de verbonden memo";
                    englishText = "Error in an associated memo"; break;
                case 210: //Le journal n'est pas semblable. /Het dagboek is niet gelijkaardig. /The daybook is not the same.
                    frenchText = "Le journal n'est pas semblable.";
                    dutchText = "Het dagboek is niet gelijkaardig.";
                    englishText = "The daybook is not the same."; break;
                case 220: //La référence d'une table a été modifiée. /De referentie van een tabel werd gewijzigd. /The reference of a table has been updated.
                    frenchText = "La référence d'une table a été modifiée.";
                    dutchText = "De referentie van een tabel werd gewijzigd.";
                    englishText = "The reference of a table has been updated."; break;
                case 230: //Un document avec ce numéro existe déjà dans la comptabilité / Een document met deze nummer bestaat in de boekhouding /A document with this number already exists in the accounting
                    frenchText = "Un document avec ce numéro existe déjà dans la comptabilité";
                    dutchText = "Een document met deze nummer bestaat in de boekhouding";
                    englishText = "A document with this number already exists in the accounting"; break;
                case 240: //Le contenu d'une fiche a été modifié  /De inhoud van een fiche werd gewijzigd  /The contents of a style sheet has been modified 
                    frenchText = "Le contenu d'une fiche a été modifié ";
                    dutchText = "De inhoud van een fiche werd gewijzigd ";
                    englishText = "The contents of a style sheet has been modified "; break;
                case 250: //Opération déséquilibrée / Onevenwichtige verrichting / Unbalanced operation
                    frenchText = "Opération déséquilibrée";
                    dutchText = "Onevenwichtige verrichting";
                    englishText = "Unbalanced operation"; break;
                case 260: //Il existe déjà des écritures pour une des périodes importées / Er bestaan reeds boekingen voor een van de geïmporteerde periodes / There are already transactions for one of the imported periods
                    frenchText = "Il existe déjà des écritures pour une des périodes importées";
                    dutchText = "Er bestaan reeds boekingen voor een van de geïmporteerde periodes";
                    englishText = "There are already transactions for one of the imported periods"; break;
                case 270: //Rupture de séquentialité / Onderbreking in de sequentie / Sequentiality break
                    frenchText = "Rupture de séquentialité";
                    dutchText = "Onderbreking in de sequentie";
                    englishText = "Sequentiality break"; break;
                case 280: //Le journal n'existe pas / Het dagboek bestaat niet / The daybook doesn't exist
                    frenchText = "Le journal n'existe pas";
                    dutchText = "Het dagboek bestaat niet";
                    englishText = "The daybook doesn't exist"; break;
                case 290: //La référence n'existe nulle part. / De referentie bestaat niet. / The reference doesn't exist.
                    frenchText = "La référence n'existe nulle part.";
                    dutchText = "De referentie bestaat niet.";
                    englishText = "The reference doesn't exist."; break;
                case 300: //Le nombre de champs est différent / Er zijn niet evenveel velden / The number of fields is different
                    frenchText = "Le nombre de champs est différent";
                    dutchText = "Er zijn niet evenveel velden";
                    englishText = "The number of fields is different"; break;
                case 310: //Langue du dossier incorrecte / Foutieve taal van het dossier / Dossier language is incorrect
                    frenchText = "Langue du dossier incorrecte";
                    dutchText = "Foutieve taal van het dossier";
                    englishText = "Dossier language is incorrect"; break;
                case 320: //Version des fichiers incorrectes / Foutieve versie van de bestanden / File versioning is incorrect
                    frenchText = "Version des fichiers incorrectes";
                    dutchText = "Foutieve versie van de bestanden";
                    englishText = "File versioning is incorrect"; break;
                case 330: //Nombre de zone incorrecte ou nulle ! / Foutieve aantal velden of aantal nul ! / Number of field incorrect or null ! 
                    frenchText = "Nombre de zone incorrecte ou nulle !";
                    dutchText = "Foutieve aantal velden of aantal nul !";
                    englishText = "Number of field incorrect or null !"; break;
                case 340: //Zone analytique non reprise (ni dans l'import, ni dans la destination) / Analytisch veld niet teruggenomen (noch in de import noch in de bestemming) / Cost field not kept (neither in the import or in the destination)
                    frenchText = "Zone analytique non reprise (ni dans l'import, ni dans la destination)";
                    dutchText = "Analytisch veld niet teruggenomen (noch in de import noch in de bestemming)";
                    englishText = "Cost field not kept (neither in the import or in the destination)"; break;
                case 350: //La contrepartie n'existe pas dans la comptabilité / De tegenboeking bestaat niet in de boekhouding / The counterparty doesn't exist in the accounting
                    frenchText = "La contrepartie n'existe pas dans la comptabilité";
                    dutchText = "De tegenboeking bestaat niet in de boekhouding";
                    englishText = "The counterparty doesn't exist in the accounting"; break;
                case 360: //Le compte général n'existe pas / De algemene rekening bestaat niet / The general account doesn't exist
                    frenchText = "Le compte général n'existe pas";
                    dutchText = "De algemene rekening bestaat niet";
                    englishText = "The general account doesn't exist"; break;
                case 370: //Le journal n'existe pas / Het dagboek bestaat niet / The daybook doesn't exist
                    frenchText = "Le journal n'existe pas";
                    dutchText = "Het dagboek bestaat niet";
                    englishText = "The daybook doesn't exist"; break;
                // 380 is kept as an empty entry, so DBK_EMP gets an empty description in every
                // language.
                case 380: //Le journal est vide -> UNUSED
                    frenchText = "";
                    dutchText = "";
                    englishText = ""; break;
                case 390: //Le type de document est incorrect / Foutieve documentstype / The document type is incorrect
                    frenchText = "Le type de document est incorrect";
                    dutchText = "Foutieve documentstype";
                    englishText = "The document type is incorrect"; break;
                case 400: //Les structures de zones analytiques n'existent pas / De structuren van de analytische velden bestaan niet / The structures of the cost fields do not exist
                    frenchText = "Les structures de zones analytiques n'existent pas";
                    dutchText = "De structuren van de analytische velden bestaan niet";
                    englishText = "The structures of the cost fields do not exist"; break;
                case 410: //La longueur des zones analytique ne correspondent pas / De lengte van de analytische velden stemmen niet overeen / The length of the cost fields doesn't match
                    frenchText = "La longueur des zones analytique ne correspondent pas";
                    dutchText = "De lengte van de analytische velden stemmen niet overeen";
                    englishText = "The length of the cost fields doesn't match"; break;
                case 420: //Une zone incorrecte est remplie / Een foutief veld werd ingevuld / An incorrect field is filled
                    frenchText = "Une zone incorrecte est remplie";
                    dutchText = "Een foutief veld werd ingevuld";
                    englishText = "An incorrect field is filled"; break;
                case 430: //Discordance entre les montants analytique et la transaction / Tegenstrijdigheid tussen de analytische bedragen en de verrichting / Discrepancy between the cost account and the transaction
                    frenchText = "Discordance entre les montants analytique et la transaction";
                    dutchText = "Tegenstrijdigheid tussen de analytische bedragen en de verrichting";
                    englishText = "Discrepancy between the cost account and the transaction"; break;
                case 440: //Ecritures analytique existent déjà / De analytische boekingen bestaan reeds / Cost data transactions already exist
                    frenchText = "Ecritures analytique existent déjà";
                    dutchText = "De analytische boekingen bestaan reeds";
                    englishText = "Cost data transactions already exist"; break;
                case 450: //Le compte est différent / De rekening is niet dezelfde / The account is different
                    frenchText = "Le compte est différent";
                    dutchText = "De rekening is niet dezelfde";
                    englishText = "The account is different"; break;
                case 460: //Utilisation d'un caractère interdit / Gebruik van een verboden caracter / Used of a forbidden character
                    frenchText = "Utilisation d'un caractère interdit";
                    dutchText = "Gebruik van een verboden caracter";
                    englishText = "Used of a forbidden character"; break;
                case 470: //Période bloquée / Geblokkeerde periode / Period locked
                    frenchText = "Période bloquée";
                    dutchText = "Geblokkeerde periode";
                    englishText = "Period locked"; break;
                case 480: //Période validée / Gevalideerde periode / Period validated
                    frenchText = "Période validée";
                    dutchText = "Gevalideerde periode";
                    englishText = "Period validated"; break;
                case 490: //Champs obligatoire manquant / Het verplicht veld is ontbreekt / Mandatory field missing
                    frenchText = "Champs obligatoire manquant";
                    dutchText = "Het verplicht veld is ontbreekt";
                    englishText = "Mandatory field missing"; break;
                // Entries with an empty Dutch or English text return an empty string for that
                // language. There is no fallback to another language.
                case 500: //Le nombre de décimale autorisée dans Obdalin est de maximum 2 / The number of decimal allowed in Obdalin is maximum 2
                    frenchText = "Le nombre de décimale autorisée dans Obdalin est de maximum 2";
                    dutchText = "";
                    englishText = "The number of decimal allowed in Obdalin is maximum 2"; break;
                case 510: //Le code TVA utilisé nécessite une seconde ligne / The VAT code used requires a second line
                    frenchText = "Le code TVA utilisé nécessite une seconde ligne";
                    dutchText = "";
                    englishText = "The VAT code used requires a second line"; break;
                case 520: //Format de date incorrect / Onjuiste datumlayout / Incorrect date format
                    frenchText = "Format de date incorrect";
                    dutchText = "Onjuiste datumlayout";
                    englishText = "Incorrect date format"; break;
                case 530: //Utilisation d'un plan analytique non défini pour le compte général / Er wordt gebruik gemaakt van een analytisch plan die niet bepaald werd voor deze algemene rekening / Using an undefined cost plan for the general account
                    frenchText = "Utilisation d'un plan analytique non défini pour le compte général";
                    dutchText = "Er wordt gebruik gemaakt van een analytisch plan die niet bepaald werd voor deze algemene rekening";
                    englishText = "Using an undefined cost plan for the general account"; break;
                case 540: //Exercice comptable incorrect / Verkeerd boekjaar / Bookyear is incorrect 
                    frenchText = "Exercice comptable incorrect";
                    dutchText = "Verkeerd boekjaar";
                    englishText = "Bookyear is incorrect "; break;
                case 550: //Période TVA déjà clôturée
                    frenchText = "Période TVA déjà clôturée";
                    dutchText = "";
                    englishText = ""; break;
                default:
                    frenchText = "";
                    dutchText = "";
                    englishText = ""; break;
            }
            // Only exact uppercase "N" and "E" are recognised. "n", "e" or any other value returns
            // the French text.
            if (WbLanguage == "N") { return dutchText; }
            if (WbLanguage == "E") { return englishText; }
            return frenchText;
        }
    }
    #endregion
    #region ERROR CODES

    /// <summary>
    /// The ‘ErrorCodes’ object defines the list of error code.
    /// </summary>
    [Guid("01cddb29-aecc-44e8-b240-139753abfc6d")]
    [ComVisible(true)]
    public class ErrorCodes : IErrorCodes
    {
        /// <summary>
        /// Item falls back to a new ErrorCode when a code is not found here. Count reports only the
        /// entries stored in this dictionary.
        /// </summary>
        private Dictionary<string, Inner_Object.ErrorCode> m_ColErrorCode = new Dictionary<string, Inner_Object.ErrorCode>();
        /// <summary>
        /// Copied into every ErrorCode returned by Item. It must be set before Item is called,
        /// otherwise descriptions come back in French.
        /// </summary>
        private string m_WbLanguage = "";
        private DbClass m_CurrentDB;

        /// <summary>
        /// Returns or defines the language of Obdalin dossier
        /// </summary>
        public string WbLanguage
        {
            get
            {
                return m_WbLanguage;
            }
            set
            {
                m_WbLanguage = value;
            }
        }

        internal DbClass CurrentDB
        {
            get
            {
                return m_CurrentDB;
            }
            set
            {
                m_CurrentDB = value;
            }
        }

        /// <summary>
        /// Returns an error from the list of checked errors.
        /// </summary>
        /// <param name="The_Error"> The error code checked</param>
        public ErrorCode Item(string The_Error)
        {
            if (m_ColErrorCode != null)
            {
                //Return the error by the The_Error
                ErrorCode aError;
                // TryGetValue leaves aError null when the key is missing. A null key throws
                // ArgumentNullException.
                m_ColErrorCode.TryGetValue(The_Error, out aError);
                if (aError == null)
                {
                    aError = new ErrorCode();
                }
                aError.WbLanguage = this.m_WbLanguage;
                aError.CurrentDB = CurrentDB;
                aError.CurrentErrorCode = The_Error;
                return aError;
            }
            return null;
        }

        /// <summary>
        /// Returns the number of errors detected.
        /// </summary>
        public int Count()
        {
            if (m_ColErrorCode != null)
            {
                return m_ColErrorCode.Count;
            }
            return 0;
        }

    }
    #endregion
    #region FATAL ERROR
    /// <summary>
    /// An individual “FatalError” object defines the feature of a Obdalin import fatal error preventing the import from ending.
    /// </summary> 
    [Guid("f4391853-f13f-4711-95ca-4561b117f287")]
    [ComVisible(true)]
    public class FatalError : IFatalError
    {
        private DbClass m_currentDB;
        /// <summary>
        /// Only stored. The Param getter always reads COMMENT from the current CONFLICTS record and
        /// ignores this value.
        /// </summary>
        private string pParam = "";
        /// <summary>
        /// The 1-based position of the fatal error in the CONFLENUM selection. ActiveFatal converts
        /// it with Convert.ToInt32, so the default empty string throws FormatException if Code is
        /// read before this is set.
        /// </summary>
        private string m_ConflictPosition = "";

        internal DbClass CurrentDB
        {
            get { return m_currentDB; }
            set { m_currentDB = value; }
        }

        /// <summary>
        /// Return the fatal error description.
        /// </summary>
        public string Param {
            // Reads the record the cursor is on. To get the matching comment, read Code first,
            // because only the Code getter moves the cursor to this error.
            get {
                if (m_currentDB == null)
                {
                    Log.Error = "No database object";
                    return "";
                }
                // The field is addressed as alias->field, so the value comes from CONFLICTS even
                // when another query is active.
                return m_currentDB.GetFieldValue("CONFLICTS->COMMENT").ToString();
            }
            set
            {
                pParam = value;
            }
        }

        /// <summary>
        /// Return the fatal error code as a string. The error code must be between 1 And the fatal error value stored in the ‘FatalErrors.Count’ data.
        /// </summary>
        public string Code {
            get {
                // Positioning comes before the read so that CODE belongs to the requested entry
                // and not to whatever record was current.
                ActiveFatal();
                if (m_currentDB == null)
                {
                    Log.Error = "No database object";
                    return "";
                }
                return m_currentDB.GetFieldValue("CONFLICTS->CODE").ToString();
            }
            set
            {
                m_ConflictPosition = value;
            }
        }

        private void ActiveFatal()
        {
            if (m_currentDB == null)
            {
                Log.Error = "No database object";
                return;
            }
            // Rebuilds WCOUNT on CONFLENUM with the "1E" range. This selects the fatal entries and
            // makes that query active. It replaces the WCOUNT query that ErrorCode.SetResolution
            // uses.
            m_currentDB.AddQuery("CONFLICTS", "WCOUNT", "CONFLENUM", "", 0, "1E", "1E", "NO COMMENT");
            m_currentDB.ActivateQuery("WCOUNT");
            m_currentDB.MoveTop();
            IntPtr hIndex = m_currentDB.GetCurrentSelectedIndexHandle;

            // m_ConflictPosition is 1-based while the skip counts from the top record. Code "3" therefore skips
            // 2 records and lands on the third fatal error.
            int fatalPosition = Convert.ToInt32(m_ConflictPosition);
            // Positions beyond the selection are left to AdsSkipToPos. No range check against
            // FatalErrors.Count is made here.
            m_currentDB.AdsSkipToPos(hIndex, (fatalPosition - 1));

        }
    }
    #endregion

    #region FATAL ERRORS
    /// <summary>
    /// A “FatalErrors” object defines the list of all fatal errors preventing the import from ending.
    /// </summary> 
    [Guid("0cbb374e-98c7-496a-967c-d71a00e3b71b")]
    [ComVisible(true)]
    public class FatalErrors : IFatalErrors
    {
        private DbClass m_CurrentDB;

        /// <summary>
        /// Return the Fatal error selected according Rang
        /// </summary>
        public FatalError Item(int Range)
        {
            // The setters only store values, so no database access happens here. The record is
            // positioned lazily, when Code is read.
            return new FatalError { CurrentDB = CurrentDB, Param = Range.ToString(), Code = Range.ToString() };
        }
        
        internal DbClass CurrentDB
        {
            get { return m_CurrentDB; }
            set { m_CurrentDB = value; }
        }

        /// <summary>
        /// Returns the number of fatal errors detected.
        /// </summary>
        public int Count
        {
            // Each read rebuilds and activates FACOUNT on CONFLENUM with the same "1E" range that
            // FatalError uses. The count therefore matches the positions that Item accepts, from 1
            // to Count.
            get
            {
                if (m_CurrentDB == null)
                {
                    Log.Error = "No database object";
                    return 0;
                }
                m_CurrentDB.AddQuery("CONFLICTS", "FACOUNT", "CONFLENUM", "", 0, "1E", "1E", "NO COMMENT");
                m_CurrentDB.ActivateQuery("FACOUNT");
                return m_CurrentDB.SelectionRecCount;
            }
        }

        /// <summary>
        /// Returns a fatal error from the list of fatal errors.
        /// The returned element is of Long type.
        /// </summary>
        public FatalError LItem(long Range)
        {
            return new FatalError { CurrentDB = CurrentDB, Param = $"{Range}", Code = Range.ToString() };
            
        }
        
        /// <summary>
        /// Returns the number of fatal errors detected.
        /// </summary>
        public long LCount()
        {
            if (m_CurrentDB == null)
            {
                Log.Error = "No database object";
                return 0;
            }
            // Same query as the Count property, returned as long for callers that need a Long
            // value.
            m_CurrentDB.AddQuery("CONFLICTS", "FACOUNT", "CONFLENUM", "", 0, "1E", "1E", "NO COMMENT");
            m_CurrentDB.ActivateQuery("FACOUNT");
            return m_CurrentDB.SelectionRecCount;
        }

    }
    #endregion
    #region DataDB
    /// <summary>
    /// A “Data” object defines the type of data which will be managed during the export. Data must be exported to the destination configured at SOC level.
    /// </summary>
    [Guid("8b75ff55-345d-4cd4-9fe6-954d2608363a")]
    [ComVisible(true)]
    public class Data : IData
    {
        /// <summary>
        /// pType, pSelectionName, m_TLaunchExport and the cancel flag are protected so that derived
        /// export classes can drive the thread and read the cancel flag.
        /// </summary>
        protected string pSelectionName;
        protected int pType;
        protected Thread m_TLaunchExport;
        protected string _InProgress;
        protected Fields m_FieldS;

        private DbClass m_Db;
        private SocParam m_SocParam;
        private int m_nSortOrder;
        private bool m_bCalcSum;
        /// <summary>
        /// Written by the calling thread and polled by the export thread. InitializeCancel must run
        /// before a new export, or a previous cancel stops it at once.
        /// </summary>
        protected bool m_pCancelProcess;
        private Excel.Application m_ExcelApp;

        /// <summary>
        /// A worker thread for an export that writes its exception to the log: one left unhandled
        /// on that thread would end the host process, and the caller's catch cannot see it.
        /// </summary>
        protected static Thread LoggedThread(ThreadStart export)
        {
            return new Thread(delegate ()
            {
                try
                {
                    export();
                }
                catch (Exception ex)
                {
                    Log.Error = ex.Message;
                }
            });
        }


        /// <summary>
        /// Define the type of data to export
        /// </summary>
        public int Type { get => pType; set => pType = value; }
        protected int m_Type { get => pType; set => pType = value; }

        /// <summary>
        /// Returns a ‘Fields’ containing property information on all the fields to provide the SQL statement.
        /// Allow user to change the caption name of the Field.   The Index 1 is optional and Index 2 is mandatory
        /// To be used, some fields must be removed
        /// The SQL Statement shows all the available fields with the field name used on the SQL Statement
        /// Index 1 and 2 are optional information.
        ///"SELECT FORM.DATABASE AS NUMDOS
        ///, FORM.FORMLINE AS FORM
        ///, ISMEMO.PROGRAM AS POG
        ///, ISMEMO.MEMONUM AS MEMO		
        ///, ISMEMO.MEMOTIP1 AS COD1	
        ///, ISMEMO.MEMOTIP2 AS COD2	
        ///, ISMEMO.MEMOTIP3 AS COD3	
        ///, ISMEMO.MEMOTIP4 AS COD4	
        ///, SJREF.JRNAL AS JNL		
        ///, SJREF.GRP AS GRP			
        ///, SJREF.ACCOUNT AS GLACCOUNT
        ///, SJREF.REF AS COUNTR		
        ///, SJREF.DOC AS DOC			
        ///, SJREF.DOCTYPE AS DOCTYP	
        ///, SJREF.DOCBRKPER AS DEF2	
        ///, SJREF.DONTBRK AS	DEF3	
        ///, SJREF.REF AS REF			
        ///, SJREF.GLAUTO AS AUTO		
        ///, SJREF.CUR AS CUR1			
        ///, SJREF.AMTCUR AS VALC1		
        ///, SJREF.CUR AS CUR2			
        ///, SJREF.AMTCUR1 AS VAL1		
        ///, SJREF.AMTCUR AS VALC1		
        ///, ISMEMO.REFLETTER AS NOLOT	
        ///, SJREF.NUMPER AS PER		
        ///, SJREF.DATE AS DATE		
        ///, SJREF.DATEEXPIR AS DELDAT	
        ///, SJREF.ANAGRP as ANP		
        ///, SJREF.INTER as INTER		
        ///, SJREF.MATCHUSECODED as LDC
        ///, SJREF.MATCHINVNUM as FACTN
        /// FROM  ISMEMO, SJREF
        /// WHERE FORM.FORMLINE = SJREF.FORMLINE
        /// AND FORM.DATABASE = SJREF.DATABASE
        /// AND ISMEMO.FORMLINE = SJREF.FORMLINE
        /// AND ISMEMO.DATABASE = SJREF.DATABASE "
        /// </summary> 
        public Fields FieldS { get => m_FieldS; set => m_FieldS = value; }

        /// <summary>
        /// Set by the owner before any export. This class never creates the connection itself.
        /// </summary>
        internal DbClass Db { get => m_Db; set => m_Db = value; }
        internal SocParam SocParam { get => m_SocParam; set => m_SocParam = value; }

        /// <summary>
        /// Define the order that will be used when the data are exported.
        /// In fact, when we set a value, the index to be used is returned. So, the ‘SortOrder’ property will indicate the index that will be used. Another difference with the ‘RecSortOrder’ method is that this is a property and not a method. So, it’s impossible to set it before the export occurs, because it sets the index that will be used when the export is launched
        /// The SortOrder argument is an integer and can have the following values :
        /// 1 = Export in the NO_INDEX format 
        /// 2 = Export in the INDEX format 
        /// </summary>
        public int SortOrder { get => m_nSortOrder; set => m_nSortOrder = value;}

        /// <summary>
        /// Set to True or False to indicate to Obdalin to check if amounts must be sums into a table
        /// </summary>
        public bool nCalcSum { get => m_bCalcSum; set => m_bCalcSum = value;}

        /// <summary>
        /// Reset the cancel flag before a new operation
        /// </summary>
        public void InitializeCancel()
        {
            m_pCancelProcess = false;
        }

        /// <summary>
        /// Excel application used for the export
        /// </summary>
        public Excel.Application ExcelApp { get => m_ExcelApp; set => m_ExcelApp = value; }

        /// <summary>
        /// Returns True while the export thread is running
        /// </summary>
        public bool IsThreadRunning()
        {
            // A thread that is blocked or sleeping is still running its export.
            return m_TLaunchExport != null && m_TLaunchExport.IsAlive;
        }

        /// <summary>
        /// Ask the running export to stop and wait until the thread is no longer running
        /// </summary>
        public void CancelOperation()
        {
            // The flag is raised first so that the export loop can see it and leave while this
            // method waits.
            m_pCancelProcess = true;
            if (m_TLaunchExport != null)
            {
                // Blocks the caller until the thread has finished. DoEvents keeps the form
                // processing messages in the meantime.
                while (m_TLaunchExport.IsAlive)
                {
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Clear the active sheet while keeping its name
        /// </summary>
        public void ResetSheet()
        {
            // Without an Excel instance the call logs and returns, leaving the workbook untouched.
            if (m_ExcelApp == null)
            {
                Log.Error = "No Excel object";
                return;
            }
            // Suppresses Excel prompts while the sheet is cleared. It is switched back on before
            // the method returns, but not if an exception is thrown before that point.
            m_ExcelApp.DisplayAlerts = false;
            string sSheetName;
            Excel.Window oWindow = m_ExcelApp.ActiveWindow;
            Excel.Worksheet oSheet = (Excel.Worksheet)oWindow.ActiveSheet;
            Excel.Workbook oBook = m_ExcelApp.ActiveWorkbook;
            Excel.Sheets oSheets = oBook.Sheets;
            // The name is captured before clearing and written back afterwards, so the sheet keeps
            // its name after the reset.
            sSheetName = oSheet.Name;
            ((Excel._Worksheet)oSheet).Select(System.Type.Missing);
            // The active sheet is cleared whatever the number of sheets in the workbook.
            if (oSheets.Count > 0)
            {
                EraseContentAndFormatSheet();
            }
            oSheet.Name = sSheetName;
            m_ExcelApp.DisplayAlerts = true;
            // Each COM wrapper obtained above is released explicitly. Otherwise the references
            // keep Excel running after the export ends.
            Marshal.ReleaseComObject(oSheets);
            Marshal.ReleaseComObject(oBook);
            Marshal.ReleaseComObject(oSheet);
            oSheet = null;
            Marshal.ReleaseComObject(oWindow);
            oWindow = null;
        }

        /// <summary>
        /// Works on the sheet that is active when called. ResetSheet selects that sheet just
        /// before, so the sheet whose name is kept is the one that gets cleared.
        /// </summary>
        private void EraseContentAndFormatSheet()
        {
            // Prompts, screen redraws and recalculation are all off while every cell is rewritten,
            // which keeps the clear from redrawing or recalculating the whole sheet at each step.
            // All three are restored at the end, but not if an exception is thrown before that
            // point.
            m_ExcelApp.DisplayAlerts = false;
            m_ExcelApp.ScreenUpdating = false;
            ExcelApp.Calculation = Excel.XlCalculation.xlCalculationManual;
            Excel.Window oWindow = ExcelApp.ActiveWindow;
            Excel.Worksheet oSheet = (Excel.Worksheet)oWindow.ActiveSheet;
            Excel.Range oCells = oSheet.Cells;
            // Selecting the whole cell range makes Application.Selection cover every cell, so the
            // clear and interior changes below apply to the full sheet.
            oCells.Select();
            Excel.Range oSelection = (Excel.Range)m_ExcelApp.Selection;
            // ClearContents and ClearComments leave number formats in place. The formatting is
            // then reset by the interior and border settings that follow.
            oSelection.ClearContents();
            oSelection.ClearComments();
            oSheet.Columns.UseStandardHeight = true;
            Excel.Interior oInterior = oSelection.Interior;
            oInterior.ColorIndex = 2;
            oInterior.Pattern = Excel.Constants.xlBoth;
            oInterior.PatternColorIndex = Excel.Constants.xlAutomatic;
            // Borders are set on every cell of the sheet, giving a visible continuous thin grid
            // after the clear.
            oCells.Borders.ColorIndex = 15;
            oCells.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
            oCells.Borders.Weight = Excel.XlBorderWeight.xlThin;
            // Scrolls back to the top-left corner so that the export starts in view at the first
            // cell.
            oWindow.ScrollRow = 1;
            oWindow.ScrollColumn = 1;
            oSelection.Select();
            m_ExcelApp.DisplayAlerts = true;
            m_ExcelApp.ScreenUpdating = true;
            ExcelApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            // All wrappers obtained in this method are released, including Selection and Interior.
            // Each property access on a COM object creates a wrapper that keeps Excel alive until
            // it is released.
            Marshal.ReleaseComObject(oInterior);
            oInterior = null;
            Marshal.ReleaseComObject(oSelection);
            Marshal.ReleaseComObject(oCells);
            oCells = null;
            Marshal.ReleaseComObject(oWindow);
            oWindow = null;
            Marshal.ReleaseComObject(oSheet);
            oSheet = null;
        }

    }
    #endregion

}
