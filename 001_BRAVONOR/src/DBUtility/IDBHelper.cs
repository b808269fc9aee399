namespace DBUtility
{
    /// <summary>
    /// The database helper contract that SqlHelper (SQL Server) implements. Nothing calls it through
    /// the interface, so it declares no members.
    /// </summary>
    public interface IDBHelper
    {
    }
}
