/*
 * COM-visible holder for an error description string that Clear resets to an empty string.
 */
using System.Runtime.InteropServices;

namespace SolnoMex
{
    [Guid("3517cbb9-45cd-466a-a5b8-e9914a0c1e42")]
    [ComVisible(true)]
    public class SQLError : ISQLError
    {
        public string Description { get; set; }
        public void Clear()
        {
            Description = "";
        }
    }
}
