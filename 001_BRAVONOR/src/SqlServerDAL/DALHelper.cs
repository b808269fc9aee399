namespace SqlServerDAL
{
    /// <summary>
    /// Base class of the data access classes; they reach the database through PowerTalkConsultHelper.
    /// </summary>
    public class DALHelper
    {
    }
}
