/*
 * Exposes an Import class to COM under a fixed GUID. It implements IImport and has only an empty
 * public parameterless constructor, which COM needs to create it.
 */
using ObdalinOfficeApi;

namespace SolnoMex.Classes
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Gendarme.Rules.Portability", "MonoCompatibilityReviewRule")]
	[global::System.Runtime.InteropServices.Guid("49aac9b1-5ec5-4925-8ce3-81a60f7acdd9")]
	[global::System.Runtime.InteropServices.ComVisible(true)]
	public class Import : IImport
	{
		/// <summary>
		/// Create an Import object.
		/// </summary>
		public Import()
		{
		}
	}
}
