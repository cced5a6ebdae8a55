using System.Collections.Generic;

namespace SolnoMex.Classes.SQL
{
	/// <summary>
	/// Sauvegarde des variables SQL gérées hors fichier journal lui même et de manière temporaire pour pouvoir isoler ce qui ne doit pas retourner dans la soucle de boucle de lecture du fichier.
	/// </summary>
	public class VariablesSQL
	{
		
		/// <summary>
		/// Sauvegarde des valeurs des variables SQL sous forma de dictionnaire avec comme clé la valeur de la variable et en value sa valeur.
		/// </summary>
		private Dictionary<string, string> m_colVariables;

		/// <summary>
		/// // Ajout d'une variable
		/// </summary>
		/// <param name="strindex"></param>
		/// <param name="strValue"></param>
		public void ADD(string strindex, string strValue)
		{
			if (m_colVariables == null)
			{
				m_colVariables = new Dictionary<string, string>();
			}
			// Throws on a duplicate name; the dictionary is created on first use.
			m_colVariables.Add(strindex, strValue);
		}

		/// <summary>
		/// Getting variables in hos file
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string GetVariablesSQL(string value)
		{
			string strReturn = null;
			// Returns null when the name is absent, also when nothing was ever added and the
			// dictionary is still null.
			if (m_colVariables != null)
				m_colVariables.TryGetValue(value, out strReturn);
			return strReturn;
		}

	}
}
