using DBUtility;

/// <summary>
/// Shared handles of the program: DBDB is the one helper through which pages reach the database.
/// </summary>
public static class MyEnum
{
    public static readonly DBHelper DBDB = new DBHelper();
}
