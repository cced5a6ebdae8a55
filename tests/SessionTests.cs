using System.IO;
using SolnoMex;
using Xunit;

namespace SolnoMex.Tests
{
    public class SessionTests
    {
        [Fact]
        public void OpensTheDossierAndItsBookYear()
        {
            ObdalinObject64 api = Install.Open();
            Assert.Equal(2, api.Param.BookYears.Count);
            Assert.Equal("2023", api.Param.BookYears.Item(1).ShortName);
            Assert.True(api.IsFullAccess());
            Assert.Equal("", api.LastErrorMessage());
            api.CloseDossier();
        }
    }
}
