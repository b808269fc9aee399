/*
 * An ASMX web method logs each chat message, then stores it as a ChatList record with State 0
 * through the business layer, and returns an empty string.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;

/// <summary>
/// SendMsgServer 的摘要说明
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class SendMsgServer : System.Web.Services.WebService
{
    public SendMsgServer()
    {
    }

    [WebMethod]
    public string SendOneMsg(string fromuser, string touser, string content)
    {
        // The raw message is logged before saving, so it is kept in the log even if storing fails.
        insertmsg(fromuser + "-" + touser + "-" + content);
        try
        {
            Model.ChatList model = new Model.ChatList();
            BLL.ChatList bll = new BLL.ChatList();
            model.Sender = fromuser;
            model.Reciver = touser;
            model.Content = content;
            model.State = 0;
            bll.Add(model);
        }
        catch (Exception e)
        {
            insertmsg(e.Message);
        }
        return "";
    }
    /// <summary>
    /// Has no [WebMethod] attribute, so it is not exposed as a web operation.
    /// </summary>
    public void insertmsg(string msg)
    {
        MyAccess.WriteLog("SendMsgServer",msg, "Server", null);
    }

}
