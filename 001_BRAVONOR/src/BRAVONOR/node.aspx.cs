/*
 * Answers a request for a company's active users, chosen by the dwid value, with a text tree. The
 * tree has one root node named 全体工号, and its nodes array holds one entry per user with id, name
 * and an ename of worker_{id}_{name}. Keys are unquoted, so the text is a JavaScript object
 * literal rather than strict JSON. If dwid is missing, the query finds nothing or anything throws,
 * the response is the empty string or whatever was built so far, and exceptions are logged through
 * MyAccess.WriteLog.
 */
using DBUtility;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRAVONOR
{
    public partial class node : System.Web.UI.Page
    {
        /// <summary>
        /// 座席构建
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string dwNodes = "";
            int dwid = 0;
            string sql = "";
            int j = 0;
            DataSet dsdb;
            try
            {
                if (Request["dwid"] != null)
                {
                    // A non-numeric dwid throws here; the catch then writes the empty string and
                    // logs the message.
                    dwid = Convert.ToInt32(Request["dwid"]);
                    // Selects only active users (ActiveState=0) of company dwid, ordered by
                    // department so that users of one department appear together in the list.
                    sql = @"
                            select id,name,
                            (select deptname from TBL_Dept where id = u.department) deptname,
                            department,state,
                            (select count(department) from tbl_user where enterid=@myEnterID and department = u.department) num 
                            from tbl_user u 
                            where enterid=@myEnterID and ActiveState=0 
                            order by u.department asc";

                    //内置参数
                    MySqlParameter[] param = new MySqlParameter[]
                    {
                        new MySqlParameter("@myEnterID", MySqlDbType.Int32) { Value = dwid },
                    };

                    // The same query runs once as a scalar only to test for a first row; when that
                    // returns null, no tree is built and the empty string is written.
                    if (MyEnum.DBDB.ExecuteScalar(CommandType.Text, sql, param) != null)
                    {
                        dsdb = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, param);
                        dwNodes += "[{id:0, name:\"全体工号\",ename:\"nodes\", open:false, nodes:[";

                        foreach (DataRow dr2 in dsdb.Tables[0].Rows)
                        {
                            // j counts the rows already written, so only the last row omits the
                            // trailing comma. With 3 rows, row 1 checks 3==1, which is false, so
                            // it adds a comma and j becomes 1. Row 2 checks 3==2, also false, so
                            // it adds a comma and j becomes 2. Row 3 checks 3==3 and closes
                            // without a comma.
                            if (dsdb.Tables[0].Rows.Count == j + 1)
                            {
                                // JavaScriptStringEncode escapes quotes and backslashes, so a name
                                // cannot end the string literal early, either in name or inside
                                // ename.
                                dwNodes = dwNodes + "{ id:" + dr2["id"].ToString() + ", name:\"" + HttpUtility.JavaScriptStringEncode(dr2["name"].ToString()) + "\",ename:\"worker_" + dr2["id"].ToString() + "_" + HttpUtility.JavaScriptStringEncode(dr2["name"].ToString()) + "\"}";
                            }
                            else
                            {
                                dwNodes = dwNodes + "{ id:" + dr2["id"].ToString() + ", name:\"" + HttpUtility.JavaScriptStringEncode(dr2["name"].ToString()) + "\",ename:\"worker_" + dr2["id"].ToString() + "_" + HttpUtility.JavaScriptStringEncode(dr2["name"].ToString()) + "\"},";
                                j++;
                            }
                        }
                        dwNodes += "]}]";
                    }
                    Response.Write(dwNodes);
                }
                else
                {
                    Response.Write(dwNodes);
                }
            }
            catch (Exception ex)
            {
                // If the failure came during the loop, dwNodes may hold a partly built tree.
                Response.Write(dwNodes);
                MyAccess.WriteLog("获取数目录：", ex.Message, "Server", null);
            }
        }
    }
}
