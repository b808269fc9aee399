/*
 * Finds the application folder in the local machine registry, builds a SQLite connection string
 * for the Sh1Config.dat file there, and reads per-enterprise settings from its cdkey table.
 * ReadReg picks the plain or Wow6432Node registry view from the processor address width that
 * Detect32or64 gets through WMI. Every database call rebuilds the connection string through
 * CDKeyConnection, so each call repeats the registry and WMI lookups. GetAD, GetCallSeat and
 * GetPower each open their own connection and turn failures into logged fallback values. GetPower
 * first adds a missing AppSeat column through IsExistColumns and ExecuteNonQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Data;
using System.Data.SQLite;
using System.Management;

/// <summary>
/// 用于读取注册表项
/// </summary>
public class ReadRegistryKey
{
    /// <summary>
    /// Private constructor, because every member is static and no instance is needed.
    /// </summary>
    private ReadRegistryKey() { }

    /// <summary>
    /// CDKEY数据库连接字串
    /// </summary>
    /// <returns></returns>
    public static string CDKeyConnection()
    {
        // AppPath is joined straight to the file name, so it must end with a path separator: an
        // AppPath of C:\Sh\ gives Data Source=C:\Sh\Sh1Config.dat.
        string s = "Data Source=" + ReadReg() + "Sh1Config.dat; Password=<db-password>";
        return s;
    }

    /// <summary>
    /// 设计读注册表中间系统安装路径
    /// </summary>
    /// <returns></returns>
    public static  string ReadReg()
    {
        Microsoft.Win32.RegistryKey rk = null;
        // Detect32or64 returns the address width as text: "32" reads HKLM\SOFTWARE directly, and
        // "64" reads the Wow6432Node view, where 64-bit Windows keeps the keys of 32-bit programs.
        if (Detect32or64() == "32")
        {
            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE", false);
        }
        else if (Detect32or64() == "64")
        {
            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", false);
        }
        // Both keys are opened read-only. A missing AppPath value comes back as null, and
        // CDKeyConnection then gets only the bare file name.
        Microsoft.Win32.RegistryKey rkcustom = rk.OpenSubKey("ShCti", false);
        return (string)rkcustom.GetValue("AppPath");
    }

    /// <summary>
    /// 判断系统是32位还是64位
    /// </summary>
    /// <returns></returns>
    private static string Detect32or64()
    {
        try
        {
            string addressWidth = string.Empty;

            // Queries Win32_Processor on the local WMI scope. With several processors the loop
            // keeps the last one's AddressWidth, for example "64", and with no rows the result
            // stays empty.
            ConnectionOptions conn = new ConnectionOptions();
            ManagementScope ms = new ManagementScope(@"\\localhost", conn);
            ObjectQuery oq = new ObjectQuery(@"select AddressWidth from Win32_Processor");
            ManagementObjectSearcher query = new ManagementObjectSearcher(ms, oq);
            ManagementObjectCollection queryCollection = query.Get();

            foreach (ManagementObject mo in queryCollection)
            {
                addressWidth = mo["AddressWidth"].ToString();
            }
            return addressWidth;
        }
        catch (Exception e)
        {
            // Any WMI failure is printed to the console and gives an empty string.
            Console.WriteLine(e.ToString());
            return string.Empty;
        }
    }

    /// <summary>
    /// 获取该企业是否启用广告
    /// </summary>
    /// <param name="enterid"></param>
    /// <param name="isad"></param>
    /// <returns></returns>
    public static int GetAD(int enterid,out int isad)        //获取是否启用广告
    {
        try
        {
            // Each call opens its own connection from a freshly built connection string.
            SQLiteConnection conn = new SQLiteConnection(CDKeyConnection());

            conn.Open();

            string stringSql = "select AdSwitch from cdkey where enterid=" + enterid.ToString();
            SQLiteCommand sqlcmdda = new SQLiteCommand(stringSql, conn);
            SQLiteDataReader dtrda = sqlcmdda.ExecuteReader();
            // With no matching row isad is 0. A NULL AdSwitch makes Convert.ToInt32 throw, which
            // lands in the catch and also yields 0.
            if (dtrda.Read())
            {
                isad = Convert.ToInt32(dtrda[0]);
            }
            else
            {
                isad = 0;
            }
            dtrda.Close();
            dtrda.Dispose();
            conn.Close();
            conn.Dispose();
            // The out parameter and the return value hold the same number on every path.
            return isad;
        }
        catch (Exception ex)
        {
            // Any failure, including a database that cannot be opened, is logged and reported as
            // 0, the same value as a missing row.
            MyAccess.WriteLog("GetAD：" , ex.Message,"Server", null);
            isad = 0;
            return isad;
        }
    }

    /// <summary>
    /// 获取该企业允许的最大在线座席数量
    /// </summary>
    /// <param name="enterid"></param>
    /// <param name="callseatnum"></param>
    /// <returns></returns>
    public static int GetCallSeat(string enterid, out int callseatnum)
    {
        try
        {
            SQLiteConnection conn = new SQLiteConnection(CDKeyConnection());

            conn.Open();

            string stringSql = "select callseatnum from cdkey where enterid=@enterid";
            SQLiteCommand sqlCmd = new SQLiteCommand(stringSql, conn);
            // Here enterid is bound as a parameter, not joined into the SQL text.
            sqlCmd.Parameters.AddWithValue("@enterid", enterid);
            SQLiteDataReader dtr = sqlCmd.ExecuteReader();
            if (dtr.Read())
            {
                // GetInt32 needs an integer value, so a NULL callseatnum throws and goes to the
                // catch.
                callseatnum = dtr.GetInt32(0);
            }
            else
            {
                callseatnum = 0;
            }
            dtr.Close();
            dtr.Dispose();
            conn.Close();
            conn.Dispose();
            return callseatnum;
        }
        catch (Exception ex)
        {
            MyAccess.WriteLog("未授权错误！" , ex.Message,"Server", null);
            // -1 marks a failure, kept apart from the 0 returned when the enterprise has no row.
            callseatnum = -1;
            return callseatnum;
        }
    }

    /// <summary>
    /// 获取该企业允许的控制选项：座席数量,坐席对接产品类型,坐席子账号数量
    /// </summary>
    /// <param name="enterid"></param>
    /// <param name="eccpower"></param>
    /// <returns></returns>
    public static string GetPower(int enterid, out string eccpower)
    {
        try
        {
            // If the cdkey table has no AppSeat column, it is added with DEFAULT(0) before the
            // select. This keeps the eight-column query below from failing, and existing rows then
            // read 0.
            bool isHas = IsExistColumns("cdkey", "AppSeat");
            if (isHas.Equals(true) == false)//数据库【cdkey】的表【cdkey】中无列【AppSeat】
            {
                ExecuteNonQuery("Alter table cdkey add AppSeat  INTEGER DEFAULT(0);");//加列
            }
            SQLiteConnection conn = new SQLiteConnection(CDKeyConnection());

            conn.Open();

            string stringSql = "select expiredate,seatnum,callseatnum,VictualSeat,EmptySeat,LineNum,ProductStyle,AppSeat from cdkey where enterid=" + enterid.ToString();
            SQLiteCommand sqlCmd = new SQLiteCommand(stringSql, conn);
            SQLiteDataReader dtr = sqlCmd.ExecuteReader();
            if (dtr.Read())
            {
                // Values are joined in select order with "|": seatnum 10, callseatnum 5 and
                // AppSeat 0 give a string of the form
                // expiredate|10|5|VictualSeat|EmptySeat|LineNum|ProductStyle|0. Convert.ToString
                // turns NULL into an empty field, so a found row always yields eight fields.
                eccpower = Convert.ToString(dtr[0]) + "|" + Convert.ToString(dtr[1]) + "|" + Convert.ToString(dtr[2]) + "|" + Convert.ToString(dtr[3]) + "|" + Convert.ToString(dtr[4]) + "|" + Convert.ToString(dtr[5]) + "|" + Convert.ToString(dtr[6]) + "|" + Convert.ToString(dtr[7]);
            }
            else
            {
                // A lone "|" splits into two empty fields. It marks a missing row here and any
                // error in the catch below.
                eccpower = "|";
            }
            dtr.Close();
            dtr.Dispose();
            conn.Close();
            conn.Dispose();
            return eccpower;
        }
        catch (Exception ex)
        {
            MyAccess.WriteLog("GetPower：", ex.Message, "Server", null);
            eccpower = "|";
            return eccpower;
        }
    }

    /// <summary>
    /// 判断数据表的一列是否存在
    /// </summary>
    /// <param name="tablename"></param>
    /// <param name="columnname"></param>
    /// <returns></returns>
    public static bool IsExistColumns(string tablename, string columnname)
    {
        // The 1=2 filter returns no rows but still fills in the table's column schema.
        string sql = string.Format("select * from {0} where 1=2 ", tablename);
        string value = "";
        DataTable dataTable = ExecuteQuery(sql);
        Dictionary<string, string> columnnames = new Dictionary<string, string>();
        if (dataTable != null)
        {
            for (int i = 0; i <= dataTable.Columns.Count - 1; i++)
            {
                // Captions are lowercased so the lookup below ignores case: a column named AppSeat
                // matches "appseat".
                columnnames.Add(dataTable.Columns[i].Caption.ToString().ToLower(), dataTable.Columns[i].Caption.ToString().ToLower());
            }
        }
        return columnnames.TryGetValue(columnname.ToLower(), out value);//在字典【columnnames】里按键【columnname】取值给值【value】
    }

    /// <summary>
    ///  执行查询，并返回查询所返回的结果集(返回值为object类型)
    /// </summary>
    /// <param name="sql">SQL语句（使用@作为参数的前缀）</param>
    /// <param name="parameters">查询参数</param>
    /// <returns>返回值为object类型</returns>
    public static DataTable ExecuteQuery(string sql, params SQLiteParameter[] parameters)
    {
        // 创建链接对象
        using (SQLiteConnection conn = new SQLiteConnection(CDKeyConnection()))
        {
            // 创建命令对象
            using (SQLiteCommand command = new SQLiteCommand(sql, conn))
            {
                // 建立该命名对象的参数
                if (parameters.Length > 0)
                    command.Parameters.AddRange(parameters);

                // 创建一个适配器
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);

                //创建填充适配器的数据
                DataTable dataTable = new DataTable();
                try
                {
                    // Fill opens and closes the connection itself, so no explicit Open is needed.
                    // Errors reach the caller unchanged, including a missing table in
                    // IsExistColumns.
                    adapter.Fill(dataTable);
                }
                catch (Exception)
                {
                    throw;
                }
                return dataTable;
            }
        }
    }

    /// <summary>
    /// 执行SQL语句，返回影响的记录数
    /// </summary>
    /// <param name="sql">SQL语句</param>
    /// <returns>影响的记录数</returns>
    public static int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
    {
        int isresult = 0;
        // 创建链接对象
        using (SQLiteConnection conn = new SQLiteConnection(CDKeyConnection()))
        {
            // 创建一个命令对象
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                try
                {
                    // 打开链接
                    conn.Open();
                    // 添加参数
                    command.CommandText = sql;
                    // 如果参数不为空
                    if (parameters != null && parameters.Length > 0)
                        command.Parameters.AddRange(parameters);
                    // Returns the row count the statement reports. The using blocks dispose the
                    // command and the connection on success and on exception.
                    return isresult = command.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
