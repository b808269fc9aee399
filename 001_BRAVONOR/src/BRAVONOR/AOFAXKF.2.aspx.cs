/*
 * Page class with public fields holding preset values: an image flag of "0", a height of "390", a
 * width of "120", and empty strings elsewhere. Page_Load is empty, so each field keeps its initial
 * value.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MySql.Data.MySqlClient;
using DBUtility;

namespace BRAVONOR
{
public class AOFAXKF : System.Web.UI.Page
{

    /// <summary>
    /// state and com_id are int fields, so they start at 0 when the page object is created.
    /// </summary>
    public int state;

    public string imgaddr = "0";
   /// <summary>
    /// 图片路径
   /// </summary>
    public string onlineicon ="";
    public string officon ="";

    public string skf = "";

    public string height = "390";

    public string width = "120";

    public string hostaddr = "";
    public string GETTREES = "";

    public string tempid = "";

    public int com_id;

    private DataSet ds;
    private DataSet dstree;

    /// <summary>
    /// 页面加载事件处理
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">系统自带的架构参数</param>
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
}
