/*
 * Reports whether a user still has numbers awaiting auto-dial work today. It reads that user's
 * call-pool rows for one enterprise, then counts today's matching dial-task detail rows for each
 * pool row. It stops at the first nonzero count and returns it. Any exception is logged and yields
 * 0.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DBUtility;
using System.Web.Script.Serialization;
using MySql.Data.MySqlClient;

namespace BRAVONOR
{ 
    public partial class getdata : System.Web.UI.Page
    {
        //判断是否有需要拨打、还未呼叫完的任务
        public int istaskoutcallcomplete(string userID,string enterid)
        {
            try
            {
                int reslut = 0;

                // The two date tests together keep rows distributed today or earlier; only
                // CallState 1 or 2 rows are checked, oldest distribution first.
                string sql = @"
                    select * from tbl_callphonepool 
                    where ((date(now()) = date(Distributetime)) or (date(now()) > date(Distributetime))) 
                      and CallState in(1,2) 
                      and enterid = @enterid 
                      and Userid = @userID 
                    order by Distributetime asc,id desc";

                MySqlParameter[] parameter = { new MySqlParameter("@enterid", enterid),
                                                new MySqlParameter("@userID", userID)};

                DataSet dscallphonepool = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql, parameter);

                for (int j = 0; j < dscallphonepool.Tables[0].Rows.Count; j++)
                {
                    string phone = dscallphonepool.Tables[0].Rows[j]["Officephone"].ToString();

                    string Rowid = dscallphonepool.Tables[0].Rows[j]["Rowid"].ToString();

                    // A pool row matches detail rows only by both phone and Rowid, and only those
                    // logged today with Status 0 or 1.
                    string sqldetail = @" 
                        select count(1) as c 
                        from tbl_autodialtaskdetail 
                        where Status in(0,1) 
                          and date(now()) = date(LogDate)  
                          and Phone = @phone 
                          and Rowid = @Rowid";

                    MySqlParameter[] parameterdetailat = { new MySqlParameter("@phone", phone),new MySqlParameter("@Rowid", Rowid)};

                    DataSet dsdetail = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sqldetail, parameterdetailat);
                
                    if (dsdetail != null && dsdetail.Tables.Count > 0 && dsdetail.Tables[0].Rows.Count > 0)
                    {
                        reslut = Convert.ToInt32(dsdetail.Tables[0].Rows[0]["c"].ToString());

                        // Returns the count itself, not 1: three pending details for the first
                        // matching row gives 3, and later pool rows are never queried.
                        if (reslut>0)
                            return reslut;
                    }
                }
                
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——istaskoutcallcomplete()异常——", "————异常原因：" + ex.ToString() + "————", "Server", null);
            }

            // Reached when no pool row has pending details, the pool query returned no rows, or an
            // exception was logged.
            return 0;
        }
        
    }
}
