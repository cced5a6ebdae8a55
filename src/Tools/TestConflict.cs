/*
 * Defines an empty internal TestConflict class with only a parameterless constructor.
 */
namespace SolnoMex.Tools
{
	internal class TestConflict
	{
		public TestConflict()
		{
		}
	}
}
