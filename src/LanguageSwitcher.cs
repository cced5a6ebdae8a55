/*
 * Returns a fixed text for a numeric message code, in one of several languages picked by a
 * one-letter code. Translate first fills one string per language from the matching case, then a
 * second switch chooses which of those strings to return, so every call runs both switches in that
 * order.
 */
using System;
using System.Windows.Forms;
namespace SolnoMex
{   
    /// <summary>
    /// Holds no state; Translate is its only member and is static, so callers use it without an
    /// instance.
    /// </summary>
    class LanguageSwitcher
    {
        /// <summary>
        /// The language letters are E, F, N and G; any other letter, lowercase included, falls to
        /// the default and gets the English text, while an omitted argument gives French. Example:
        /// Translate(1100, "N") returns "Debet" and Translate(1100, "x") returns "Debit".
        /// </summary>
        public static string Translate(int n, string strLanguage = "F")
        {
            // All four strings start empty, so a code with no case below, such as 5, yields an
            // empty string whatever the language.
            string fr = "";
            string us = "";
            string du = "";
            string ger = "";
            // Some codes hold whole messages and others hold fragments whose leading or trailing
            // spaces show they are concatenated, such as 1000, then an error number, then 1020.
            switch (n)
            {
                case 0:
                    fr = "Excel n'est pas actif";
                    du = "Excel is niet actief";
                    ger = "";
                    us = "Excel is not active";
                    break;
                case 1000:
                    fr = "L'erreur n°";
                    du = "De fout nr";
                    ger = "";
                    us = "The error N°";
                    break;
                case 1020:
                    fr = " est survenue pendant la génération du rapport";
                    du = " is ontstaan tijdens het aanmaken van het rapport";
                    ger = "";
                    us = " has occured during the generation of the report";
                    break;
                case 1030:
                    fr = "Erreur de type : ";
                    du = "Fouttype : ";
                    ger = "";
                    us = "Type error : ";
                    break;
                case 1040:
                    fr = "Dossier ";
                    du = "Dossier ";
                    ger = "";
                    us = "Dossier ";
                    break;
                case 1050:
                    fr = "Exercice ";
                    du = "Boekjaar ";
                    ger = "";
                    us = "Fiscal year ";
                    break;
                case 1060:
                    fr = "Bal Per Analytique";
                    du = "Analytische bal per";
                    ger = "";
                    us = "Per cost accounting bal";
                    break;
                // Holds the same texts as case 0, so either code gives the same message.
                case 1070:
                    fr = "Excel n'est pas actif";
                    du = "Excel is niet actief";
                    ger = "";
                    us = "Excel is not active";
                    break;
                // Code 1150 holds the same words with a trailing space added.
                case 1080:
                    fr = "à";
                    du = "tot";
                    ger = "";
                    us = "to";
                    break;
                case 1090:
                    fr = "Historique Analytique";
                    du = "Analytische boekingen";
                    ger = "";
                    us = "Cost account hist.";
                    break;
                case 1100:
                    fr = "Débit";
                    du = "Debet";
                    ger = "";
                    us = "Debit";
                    break;
                case 1110:
                    fr = "Crédit";
                    du = "Credit";
                    ger = "";
                    us = "Credit";
                    break;
                case 1120:
                    fr = "Référence";
                    du = "Referentie";
                    ger = "";
                    us = "Reference";
                    break;
                case 1130:
                    fr = "Nom";
                    du = "Naam";
                    ger = "";
                    us = "Name";
                    break;
                case 1140:
                    fr = "Solde";
                    du = "Saldo";
                    ger = "";
                    us = "Balance";
                    break;
                case 1150:
                    fr = "à ";
                    du = "tot ";
                    ger = "";
                    us = "to ";
                    break;
                // French and English share the text here; only Dutch differs.
                case 2020:
                    fr = "REPORT";
                    du = "OVERDRACHT";
                    ger = "";
                    us = "REPORT";
                    break;
            }
            // The language is chosen only after the code lookup, so it never changes which case
            // matched, and an unmatched code still returns its empty string here.
            switch (strLanguage)
            {
                case "E":
                    return us;
                case "F":
                    return fr;
                case "N":
                    return du;
                case "G":
                    return ger;
                default:
                    return us;
            }
        }
       
    }
}
