namespace ObdalinOfficeApi
{
    /// <summary>
    /// COM interface of the import entry point.
    /// </summary>
    public interface IImport
    {
    }
}

namespace SolnoMex.Classes
{
    /// <summary>
    /// COM interface of the export data objects.
    /// </summary>
    public interface IData
    {
    }
}

namespace SolnoMex.Database
{
}
