/*
 * Sends push notifications through the Getui REST API and keeps the access token those calls need.
 * GetAppGeTuioken signs AppKey, a millisecond timestamp and MasterSecret with SHA-256 and posts
 * them to the configured base URL plus AppID and "/auth". It stores the returned token in
 * tbl_getuitoken, and every other call reads the token back from that table, asking for a new one
 * only when the read comes back empty. GeTuioPush builds single-cid push JSON by string
 * concatenation, either for one private recipient or for each member of a group, checks each
 * device's online status, and posts it; on a 401 text or result code 10001 it fetches a new token
 * and calls itself again. GeTuiPost and GeTuiGet return the exception message in place of the
 * response, so callers inspect strings rather than catch errors, while table lookups build SQL
 * with EscapeSql and pass it through MyCode.gb2312_iso8859 before CommonMethod runs it.
 */
using BRAVONOR.entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace BRAVONOR.Common
{
    /// <summary>
    /// 个推-服务端推送
    /// </summary>
    public class AppGeTuiHelper
    {
        /// <summary>
        /// Set by GetAppGeTuioken and cleared before each push retry; the other methods take their
        /// token from GetGeTuToken, not from this field.
        /// </summary>
        private static string appSendToken = "";
        /// <summary>
        /// AppID is inserted into every request path, both the configured-base ones and the fixed
        /// push URL; AppKey and MasterSecret make up the auth signature.
        /// </summary>
        private static string AppID = "YOUR_GETUI_APP_ID";
        private static string AppKey = "YOUR_GETUI_APP_KEY";
        private static string AppSecret = "YOUR_GETUI_APP_SECRET";
        private static string MasterSecret = "YOUR_GETUI_MASTER_SECRET";
        /// <summary>
        /// Retry counter for GeTuioPush token refreshes, one per thread (a retry runs on the thread
        /// of the push that it repeats). GeTuioPush sets it back to 0 when its push ends.
        /// </summary>
        [ThreadStatic]
        private static int retryCount;

        /// <summary>
        /// 获取个推token
        /// </summary>
        /// <returns></returns>
        public static string GetAppGeTuioken()
        {
            // If the getuiapiurl setting is absent, baseUrl stays empty and the auth URL is just
            // AppID + "/auth".
            string token = ""; string baseUrl = "";
            try
            {
                // The same timestamp string goes into both the signature and the request body, so
                // the server can recompute the sign from the values it receives.
                string strtimestamp = GenerateTimeStamp();

                //内部类
                var auth = new
                {
                    sign = sha256(AppKey + strtimestamp + MasterSecret),//签名sign
                    timestamp = strtimestamp,
                    appkey = AppKey
                };
                // Newtonsoft writes anonymous-type properties in declaration order, giving
                // {"sign":...,"timestamp":...,"appkey":...}.
                var parameters = JsonConvert.SerializeObject(auth);

                var webClient = new System.Net.WebClient();
                if (ConfigurationManager.AppSettings["getuiapiurl"] != null)
                {
                    baseUrl = ConfigurationManager.AppSettings["getuiapiurl"];
                }
                var url = baseUrl + AppID + "/auth";
                webClient.Encoding = Encoding.UTF8;
                webClient.Headers.Add("Content-Type", "application/json");
                // UploadString without a method argument sends a POST; a non-success status throws
                // a WebException, which the rethrow below passes to the caller.
                var result = webClient.UploadString(url, parameters);
                JObject json_res = JObject.Parse(result);
                // Reads data.token from the response through GeTuiTokenModel; a reply without a
                // data object throws here and reaches the caller.
                appSendToken = JsonConvert.DeserializeObject<GeTuiTokenModel>(result.ToString()).data.token;
                token = appSendToken;
                // Persists the token so that later GetGeTuToken calls reuse it instead of
                // authenticating again; SaveGeTuToken swallows its own database errors.
                SaveGeTuToken(token);
            }
            catch (Exception ex)
            {
                // The bare throw keeps the stack trace, so token failures reach callers;
                // GeTuioPush calls this outside its try at first, where such a failure escapes the
                // push.
                throw;
            }

            return token;
        }

        /// <summary>
        /// CID绑定别名
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="alias"></param>
        /// <returns></returns>
        public static string BindUserAlias(string cid, string alias)
        {
            string strResult = "";
            string baseUrl = "";
            string token = "";
            try
            {
                // Unlike GeTuioPush, there is no refresh-and-retry here: an expired stored token
                // comes back as the error text GeTuiPost returns.
                token = GetGeTuToken();
                if (string.IsNullOrEmpty(token))
                {
                    token = GetAppGeTuioken();
                }

                AliasModel aliasModel = new AliasModel();
                Data_listItem data_ListItem = new Data_listItem();
                data_ListItem.cid = cid;
                data_ListItem.alias = alias;
                // One cid/alias pair is sent as a single-entry data_list.
                aliasModel.data_list.Add(data_ListItem);

                string parameters = JsonConvert.SerializeObject(aliasModel);
                if (ConfigurationManager.AppSettings["getuiapiurl"] != null)
                {
                    baseUrl = ConfigurationManager.AppSettings["getuiapiurl"];
                }

                // The result is either the server's JSON or, on an HTTP error, the WebException
                // message text from GeTuiPost.
                strResult = GeTuiPost(baseUrl + AppID + "/user/alias", token, parameters);
            }
            catch (Exception ex)
            {
                throw;
            }

            return strResult;
        }

        /// <summary>
        /// 注销CID绑定别名
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="alias"></param>
        /// <returns></returns>
        public static string DeleteUserAlias(string cid, string alias)
        {
            string strResult = "";
            string baseUrl = "";
            string token = "";
            try
            {
                token = GetGeTuToken();
                if (string.IsNullOrEmpty(token))
                {
                    // Same token order as binding: the stored token first, a fresh one only when
                    // the table read is empty.
                    token = GetAppGeTuioken();
                }

                AliasModel aliasModel = new AliasModel();
                Data_listItem data_ListItem = new Data_listItem();
                data_ListItem.cid = cid;
                data_ListItem.alias = alias;
                aliasModel.data_list.Add(data_ListItem);

                string parameters = JsonConvert.SerializeObject(aliasModel);
                if (ConfigurationManager.AppSettings["getuiapiurl"] != null)
                {
                    baseUrl = ConfigurationManager.AppSettings["getuiapiurl"];
                }

                // Same path and body as binding, but sent with the DELETE verb; GeTuiDelete
                // returns an empty string on failure rather than the error text.
                strResult = GeTuiDelete(baseUrl + AppID + "/user/alias", token, parameters);
            }
            catch (Exception ex)
            {
                // Only exceptions from the token fetch or serialization can arrive here, since
                // GeTuiDelete catches its own.
                throw;
            }

            return strResult;
        }

        /// <summary>
        /// 推送
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="body">内容</param>
        public static string GeTuioPush(string touserid, string title, string body, string gourl, string type, string logname, string afmsgtype)
        {

            string result = ""; string cid = ""; string push_message = ""; string GeTuioKen = ""; string payloadobj = "";
            string url = ""; string baseUrl = ""; string online = "";
            // Both branches overwrite body, so oldbody is the only copy of the caller's text left
            // for the retry calls.
            string oldbody = body;
            GeTuioKen = GetGeTuToken();
            if (string.IsNullOrEmpty(GeTuioKen))
            {
                // This call is outside the try below, so an auth failure at this point propagates
                // out of GeTuioPush, while later failures are swallowed.
                GeTuioKen = GetAppGeTuioken();
            }

            // One request_id per call; in the group branch every member's push carries the same
            // id.
            string request_id = Guid.NewGuid().ToString();//请求唯一标识号

            try
            {
                // Both branches assign body again before sending, so this stripped text is not
                // what gets posted.
                body = body.Replace(title + ":", "");

                if (ConfigurationManager.AppSettings["getuiapiurl"] != null)
                {
                    baseUrl = ConfigurationManager.AppSettings["getuiapiurl"];
                }
                // The push URL is absolute, so the configured base URL read above does not affect
                // where pushes go.
                url = "https://restapi.getui.com/v2/" + AppID + "/push/single/cid";
                // "1" lets pushes go to devices that report online; any other value or a missing
                // setting skips online devices and pushes only to the others.
                if (ConfigurationManager.AppSettings["getuionlineispush"] != null)
                {
                    online = ConfigurationManager.AppSettings["getuionlineispush"];
                }

                // For any type other than privatemsg or chanmsg nothing is posted and result stays
                // empty.
                if (type == "privatemsg")
                {
                    title = logname;
                    // touserid is matched against logname; an empty cid (no user, no CID,
                    // inactive, or a database error) means nothing is sent.
                    cid = GetGeTuiuserCIDbytouserid(touserid);
                    if (!string.IsNullOrEmpty(cid))
                    {
                        gourl = "../index/tabbar?type=getchat";

                        body = "给你私发了信息";
                        // Picks the notice wording by attachment kind (image, audio, video, file);
                        // any other afmsgtype gets the plain message wording.
                        switch (afmsgtype)
                        {
                            case "img":
                                body = "给你私发了图片";

                                break;
                            case "audio":
                                body = "给你私发了音频";
                                break;
                            case "video":
                                body = "给你私发了视频";
                                break;
                            case "file":
                                body = "给你私发了文件";
                                break;
                            default:
                                body = "给你私发了信息";
                                break;

                        }

                        //内容payload、消息体notification、第三方所需字段channel
                        title = "工号" + logname;
                        // The \\\" sequences produce \" in the text, so this small object can sit
                        // as a JSON string value inside the payload fields below; for title T,
                        // body B and url U it reads
                        // {\"title\":\"T\",\"body\":\"B\",\"url\":\"U\"}.
                        payloadobj = "{\\\"title\\\":\\\"" + title + "\\\",\\\"body\\\":\\\"" + body + "\\\",\\\"url\\\":\\\"" + gourl + "\\\"}";

                        // ttl 7200000 is milliseconds, i.e. two hours; the audience is a single
                        // cid.
                        push_message = "{\"request_id\":\"" + request_id + "\",\"settings\":{\"ttl\":7200000},\"audience\":{\"cid\":[\"" + cid + "\"]}";
                        //下行到设备的通知消息体信息
                        push_message += ",\"push_message\":{\"notification\":{\"title\":\"" + title + "\",\"body\":\"" + body + "\",\"click_type\":\"payload\",\"payload\":\"" + payloadobj + "\"}}";
                        //第三方所需字段channe

                        push_message += ",\"push_channel\":{ ";
                        // The Android vendor option keys and values are passed through verbatim;
                        // the notification opens the app (startapp) rather than delivering the
                        // payload.
                        push_message += "\"android\":{\"ups\":{\"notification\":{\"title\":\"" + title + "\",\"body\":\"" + body + "\",\"click_type\":\"startapp\"},\"options\": {\"HW\":{\"/message/android/category\": \"IM\",\"/message/android/notification/badge/class\": \"io.dcloud.PandoraEntry\",\"/message/android/notification/badge/add_num\": 1 },\"HO\":{\"/android/notification/importance\": \"NORMAL\",\"/android/notification/badge/badgeClass\": \"io.dcloud.PandoraEntry\",\"/android/notification/badge/addNum\": 1 },\"XM\":{\"/extra.channel_id\": \"127296\" },\"XMG\":{\"/extra.channel_id\": \"127296\" },\"OP\":{\"/channel_id\": \"AF826296\" },\"OPG\":{\"/channel_id\": \"AF826296\" },\"VV\":{\"/category\": \"IM\",\"/notifyType\": 4 }     }}}";

                        push_message += ",\"harmony\":{\"notification\":{\"title\":\"" + title + "\",\"body\":\"" + body + "\",\"category\":\"IM\",\"click_type\":\"startapp\"}}";

                        // iOS gets the same payload string plus an alert, the default sound and
                        // auto_badge "+1", which increments the badge.
                        push_message += ",\"ios\":{\"type\":\"notify\",\"payload\":\"" + payloadobj + "\",\"aps\":{\"alert\":{\"title\":\"" + title + "\",\"body\":\"" + body + "\"},\"sound\":\"default\"},\"auto_badge\":\"+1\" }";
                        // The first brace closes push_channel and the next closes the request
                        // object; dropping either makes the JSON unparseable.
                        push_message += "}";//通知消息的渠道属性
                        push_message += "}";
                        // The status helper returns "online" only on a successful lookup; any
                        // other text (offline, empty, or an error message) falls to the else and
                        // the push is sent.
                        if (GetGeTuiuserstatus(cid) == "online")
                        {
                            if (online == "1")
                            {
                                result = GeTuiPost(url, GeTuioKen, push_message);
                            }
                        }
                        else
                        {
                            result = GeTuiPost(url, GeTuioKen, push_message);//发起推送
                        }
                    }
                }
                else if (type == "chanmsg")//群聊
                {
                    title = logname;
                    gourl = "../index/tabbar?type=getchat";
                    string usetype = "";


                    // Only the first row's sendtype is read; no rows or an empty value ends the
                    // method with an empty result and no pushes.
                    System.Data.DataTable getuisall = Getgetuisallsend();
                    if (getuisall != null && getuisall.Rows.Count > 0)
                    {
                        // sendtype "1" notifies every member; any other non-empty value notifies
                        // only members whose "@" + username appears in the original text.
                        usetype = getuisall.Rows[0]["sendtype"].ToString();
                    }
                    if (string.IsNullOrEmpty(usetype))
                    {
                        return result;
                    }

                    // In this branch touserid carries the group id ("0" means all users), and
                    // logname is the sender, who is left out of the list.
                    System.Data.DataTable dtcid = GetGeTuiuserCIDsbyGroupid(touserid, logname);
                    if (dtcid != null && dtcid.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtcid.Rows.Count; i++)
                        {
                            // push_message is rebuilt from scratch for each member; the shared
                            // header parts are recomputed every time.
                            push_message = "";
                            cid = dtcid.Rows[i]["GeTuiCID"].ToString();
                            string GroupName = dtcid.Rows[i]["GroupName"].ToString();
                            string groupname = "";
                            if (!string.IsNullOrEmpty(GroupName))
                            {
                                // Only the first letter of the group name's pinyin initials goes
                                // into the notice; an empty GroupName leaves groupname empty.
                                groupname = NPinyin.Pinyin.GetInitials(GroupName).Substring(0, 1);
                            }
                            string username = dtcid.Rows[i]["username"].ToString().Trim();
                            string username1 = "@" + username;
                            body = "在" + groupname + "群里发了信息";
                            // usetype "1" uses the plain wording; other values use the wording
                            // that says the recipient was mentioned.
                            if (usetype == "1")
                            {
                                body = "在" + groupname + "群里发了信息";
                                switch (afmsgtype)
                                {
                                    case "img":
                                        body = "在" + groupname + "群里发了图片";

                                        break;
                                    case "audio":
                                        body = "在" + groupname + "群里发了音频";
                                        break;
                                    case "video":
                                        body = "在" + groupname + "群里发了视频";
                                        break;
                                    case "file":
                                        body = "在" + groupname + "群里发了文件";
                                        break;
                                    default:
                                        body = "在" + groupname + "群里发了信息";
                                        break;
                                }
                            }
                            else
                            {
                                switch (afmsgtype)
                                {
                                    case "img":
                                        body = "在" + groupname + "群里@你发了图片";

                                        break;
                                    case "audio":
                                        body = "在" + groupname + "群里@你发了音频";
                                        break;
                                    case "video":
                                        body = "在" + groupname + "群里@你发了视频";
                                        break;
                                    case "file":
                                        body = "在" + groupname + "群里@你发了文件";
                                        break;
                                    default:
                                        body = "在" + groupname + "群里@你发了信息";
                                        break;
                                }
                            }

                            //内容payload、消息体notification、第三方所需字段channel
                            groupname = title = "工号" + logname;
                            // groupname was just reassigned to the same "工号" + logname string as
                            // title, so the group letter survives only inside body.
                            payloadobj = "{\\\"title\\\":\\\"" + groupname + "\\\",\\\"body\\\":\\\"" + body + "\\\",\\\"url\\\":\\\"" + gourl + "\\\"}";

                            push_message = "{\"request_id\":\"" + request_id + "\",\"settings\":{\"ttl\":7200000},\"audience\":{\"cid\":[\"" + cid + "\"]}";
                            //下行到设备的通知消息体信息
                            push_message += ",\"push_message\":{\"notification\":{\"title\":\"" + groupname + "\",\"body\":\"" + body + "\",\"click_type\":\"payload\",\"payload\":\"" + payloadobj + "\"}}";
                            //第三方所需字段channel

                            push_message += ",\"push_channel\":{ ";

                            push_message += "\"android\":{\"ups\":{\"notification\":{\"title\":\"" + title + "\",\"body\":\"" + body + "\",\"click_type\":\"startapp\"},\"options\": {\"HW\":{\"/message/android/category\": \"IM\",\"/message/android/notification/badge/class\": \"io.dcloud.PandoraEntry\",\"/message/android/notification/badge/add_num\": 1 },\"HO\":{\"/android/notification/importance\": \"NORMAL\",\"/android/notification/badge/badgeClass\": \"io.dcloud.PandoraEntry\",\"/android/notification/badge/addNum\": 1 },\"XM\":{\"/extra.channel_id\": \"127296\" },\"XMG\":{\"/extra.channel_id\": \"127296\" },\"OP\":{\"/channel_id\": \"AF826296\" },\"OPG\":{\"/channel_id\": \"AF826296\" },\"VV\":{\"/category\": \"IM\",\"/notifyType\": 4 }     }}}";

                            push_message += ",\"harmony\":{\"notification\":{\"title\":\"" + groupname + "\",\"body\":\"" + body + "\",\"category\":\"IM\",\"click_type\":\"startapp\"}}";

                            push_message += ",\"ios\":{\"type\":\"notify\",\"payload\":\"" + payloadobj + "\",\"aps\":{\"alert\":{\"title\":\"" + groupname + "\",\"body\":\"" + body + "\"},\"sound\":\"default\"},\"auto_badge\":\"+1\" }";
                            push_message += "}";//通知消息的渠道属性
                            push_message += "}";
                            // result keeps only the last response posted in this loop, so the
                            // 401/10001 check below looks at that member's outcome alone.
                            if (usetype == "1")
                            {
                                if (GetGeTuiuserstatus(cid) == "online")
                                {
                                    if (online == "1")
                                    {
                                        result = GeTuiPost(url, GeTuioKen, push_message);
                                    }
                                }
                                else
                                {
                                    result = GeTuiPost(url, GeTuioKen, push_message);
                                }
                            }
                            else
                            {
                                // A plain substring test on the raw text: with username "Li", a
                                // text containing "@Lin" also matches.
                                if (oldbody.Contains(username1))
                                {
                                    if (GetGeTuiuserstatus(cid) == "online")
                                    {
                                        if (online == "1")
                                        {
                                            result = GeTuiPost(url, GeTuioKen, push_message);
                                        }
                                    }
                                    else
                                    {
                                        result = GeTuiPost(url, GeTuioKen, push_message);//发起推送
                                    }

                                }
                            }
                        }
                    }
                }
                // A 401 surfaces here only as the exception text that GeTuiPost returns, so this
                // match depends on the wording of the WebException message. The method refreshes
                // the token and calls itself again with the original text (oldbody), in which the
                // mentions are looked for; title was rewritten, and each branch sets it again.
                if (result.Contains("(401) 未经授权"))
                {
                    // At most three refreshes trigger a retry within one push, shared by the 401
                    // branch and the 10001 branch; retryCount is set back to 0 when the push ends.
                    retryCount = retryCount + 1;
                    // GetAppGeTuioken below saves the new token to the table before the recursive
                    // call, which reads it back through GetGeTuToken.
                    appSendToken = "";
                    // Trace: the first failure sets the counter to 1 and retries; the third
                    // retry's failure makes it 4 and stops. The innermost call resets the counter
                    // to 0 as it returns.
                    if (retryCount < 4)
                    {
                        GetAppGeTuioken();
                        // The recursive call's return value is discarded; this call still returns
                        // its own failed result.
                        GeTuioPush(touserid, title, oldbody, gourl, type, logname, afmsgtype);
                    }

                }
                else if (!string.IsNullOrEmpty(result) && !result.Contains("远程服务器返回错误"))
                {
                    // Reached for a successful JSON reply; non-JSON text that lacks the "remote
                    // server returned an error" prefix throws in deserialization and is swallowed
                    // by the catch below.
                    if (JsonConvert.DeserializeObject<GeTuisinglepushModel>(result.ToString()).code == 10001)//Token不存在或已过期 ,10002appid不存在或已使用，无权限访问该API
                    {
                        retryCount = retryCount + 1;
                        appSendToken = "";
                        if (retryCount < 4)
                        {
                            GetAppGeTuioken();
                            GeTuioPush(touserid, title, oldbody, gourl, type, logname, afmsgtype);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Reached after any swallowed exception, so the next push on this thread starts its
            // retry count at zero.
            retryCount = 0;

            // An empty result means nothing was posted, either because of the type, a missing cid,
            // the online setting, or sendtype.
            return result;
        }
        /// <summary>
        /// Asks Getui for a device's online status; callers compare the result only with "online".
        /// </summary>
        public static string GetGeTuiuserstatus(string cid)
        {
            string token = ""; string baseUrl = ""; string userstatus = "";
            token = GetGeTuToken();
            if (string.IsNullOrEmpty(token))
            {
                token = GetAppGeTuioken();
            }

            // This id is not sent with the status request.
            string request_id = Guid.NewGuid().ToString();//请求唯一标识号
            try
            {
                NameValueCollection namevalue = new NameValueCollection();
                namevalue["cid"] = cid;
                if (ConfigurationManager.AppSettings["getuiapiurl"] != null)
                {
                    baseUrl = ConfigurationManager.AppSettings["getuiapiurl"];
                }
                // GeTuiGet appends the cid straight after the trailing slash, giving base + AppID
                // + "/user/status/" + cid.
                userstatus = GeTuiGet(baseUrl + AppID + "/user/status/", token, namevalue);

                if (!string.IsNullOrEmpty(userstatus))
                {
                    // Reads data[cid].status from a reply shaped like
                    // {"data":{"<cid>":{"status":"online"}}}. If GeTuiGet returned exception text,
                    // Parse throws and userstatus keeps that text, which is still not "online".
                    userstatus = JObject.Parse(JObject.Parse(JObject.Parse(userstatus.ToString())["data"].ToString())[cid].ToString())["status"].ToString();
                }
            }
            catch (Exception ex)
            {
            }

            return userstatus;
        }

        /// <summary>
        /// with 个推Token
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <param name="namevalue"></param>
        /// <returns></returns>
        public static string GetData(string url, string token, NameValueCollection namevalue)
        {
            string result = "";
            try
            {
                if (namevalue.Count > 0)
                {
                    string param = "";
                    for (int i = 0; i < namevalue.Count; i++)
                    {
                        param += string.Format("&{0}={1}", namevalue.GetKey(i), namevalue.Get(i));
                    }
                    param = "?" + param.TrimStart('&');
                    url += param;
                }
                using (var client = new System.Net.WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Content-Type", "application/json;charset=utf-8");
                    // Getui reads the access token from a header named "token", not from an
                    // Authorization header.
                    client.Headers.Add("token", token);

                    byte[] resource = client.DownloadData(url);
                    result = Encoding.UTF8.GetString(resource);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// with 个推Token
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <param name="namevalue"></param>
        /// <returns></returns>
        public static string GeTuiGet(string url, string token, NameValueCollection namevalue)
        {
            // Unlike GetData, keys are ignored and values are joined with commas onto the path:
            // c1, c2 gives url + "c1,c2".
            string result = "";
            try
            {
                if (namevalue.Count > 0)
                {
                    string param = "";
                    for (int i = 0; i < namevalue.Count; i++)
                    {
                        param += string.Format("{0},", namevalue.Get(i));
                    }

                    param = param.TrimEnd(',');
                    url += param;
                }
                using (var client = new System.Net.WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Content-Type", "application/json;charset=utf-8");
                    client.Headers.Add("token", token);

                    byte[] resource = client.DownloadData(url);
                    result = Encoding.UTF8.GetString(resource);
                }
            }
            catch (Exception ex)
            {
                // Returns the exception message as if it were the response, so callers must tell
                // JSON from error text themselves.
                result = ex.Message.ToString();
            }
            return result;
        }

        //POST
        public static string GeTuiPost(string url, string token, string data)
        {
            string result = "";

            try
            {
                using (var client = new System.Net.WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Content-Type", "application/json;charset=utf-8");
                    client.Headers.Add("token", token);
                    result = client.UploadString(url, data);
                }
            }
            catch (Exception ex)
            {
                result = ex.Message.ToString();
            }
            return result;
        }

        //Delete
        public static string GeTuiDelete(string url, string token, string data)
        {
            string result = "";

            try
            {
                using (var client = new System.Net.WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add("Content-Type", "application/json;charset=utf-8");
                    client.Headers.Add("token", token);
                    // UploadString with an explicit "DELETE" method sends the JSON body with that
                    // verb.
                    result = client.UploadString(url, "DELETE", data);
                }
            }
            catch (Exception ex)
            {
            }
            // Empty both when the call fails and when the server replies with an empty body.
            return result;
        }
        #region 推送数据库操作
        /// <summary>
        /// 读取保存的个推token
        /// </summary>
        /// <returns></returns>
        private static string GetGeTuToken()
        {
            // Returns the first row's token, or "" when the table is empty or the query fails,
            // which makes callers request a new token.
            string token = "";
            try
            {
                DataTable dt = CommonMethod.GetDataTable(MyCode.gb2312_iso8859("select token from tbl_getuitoken "));
                if (dt != null && dt.Rows.Count > 0)
                {
                    token = dt.Rows[0]["token"].ToString();
                }
            }
            catch (Exception ex)
            {
                token = "";
            }
            return token;
        }

        /// <summary>
        /// 保存tocken
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private static string SaveGeTuToken(string token)
        {

            try
            {
                // The update has no WHERE clause, so every existing row takes the new token; an
                // empty table gets a single insert.
                DataTable dt = CommonMethod.GetDataTable(MyCode.gb2312_iso8859("select token from tbl_getuitoken "));
                if (dt != null && dt.Rows.Count > 0)
                {
                    CommonMethod.EexcuteSql(MyCode.gb2312_iso8859(string.Format(" update tbl_getuitoken set token='{0}' ", EscapeSql(token))));
                }
                else
                {
                    CommonMethod.EexcuteSql(MyCode.gb2312_iso8859(string.Format("insert into tbl_getuitoken(token) values( '{0}') ", EscapeSql(token))));
                }

            }
            catch (Exception ex)
            {
                token = "";
            }
            // Returns the token on success and "" if the database call threw; no caller shown uses
            // this value.
            return token;
        }

        /// <summary>
        /// 获取单个cid
        /// </summary>
        /// <param name="touserid"></param>
        /// <returns></returns>
        private static string GetGeTuiuserCIDbytouserid(string touserid)
        {
            string cid = "";
            try
            {
                // Requires a non-empty GeTuiCID and an ActiveState of 0 or NULL; if several rows
                // match, the first one returned is used.
                DataTable dt = CommonMethod.GetDataTable(MyCode.gb2312_iso8859("select UUID,GeTuiCID from tbl_user  where  IFNULL(GeTuiCID,'') !='' and logname='" + EscapeSql(touserid) + "' and IFNULL(ActiveState,0)=0 "));
                if (dt != null && dt.Rows.Count > 0)
                {
                    cid = dt.Rows[0]["GeTuiCID"].ToString();
                }
            }
            catch (Exception ex)
            {
                cid = "";
            }
            return cid;
        }

        /// <summary>
        /// 获取群聊成员cid
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="logname"></param>
        /// <returns></returns>
        private static DataTable GetGeTuiuserCIDsbyGroupid(string groupid, string logname)
        {
            DataTable dt = new DataTable();
            try
            {
                // "0" selects every active user with a CID except the sender and lognames starting
                // with AF in any case, labelled with a fixed group name.
                if (groupid == "0")//获取所有工号
                {
                    dt = CommonMethod.GetDataTable(MyCode.gb2312_iso8859("select u.logname loginid,u.name username,u.UUID ,u.GeTuiCID ,'全体工号'as GroupName,IFNULL(u.ActiveState,0) as ActiveState from tbl_user u where u.activestate = 0 and IFNULL( u.GeTuiCID,'') !='' and u.logname !='" + EscapeSql(logname) + "' and IFNULL(ActiveState,0)=0 and UPPER(u.logname) NOT LIKE 'AF%' order by loginid  "));
                }
                else
                {
                    long groupNumber;
                    // A non-numeric group id returns the empty table, so the group push sends
                    // nothing; the parsed number is what goes into the SQL.
                    if (!long.TryParse(groupid, out groupNumber))
                    {
                        return dt;
                    }
                    // Returns the columns loginid, username, UUID, GeTuiCID and GroupName, which
                    // the push loop reads by name.
                    dt = CommonMethod.GetDataTable(MyCode.gb2312_iso8859("select u.logname loginid,u.name username,u.UUID,u.GeTuiCID,(select GroupName from tbl_entergroup where id=g.GroupID ) as GroupName,IFNULL(u.ActiveState,0) as ActiveState from tbl_user u ,tbl_groupuser g where u.logname = g.userID and u.EnterID = g.EnterID and u.activestate = 0 and g.GroupID=" + groupNumber + " and IFNULL( u.GeTuiCID,'') !='' and u.logname !='" + EscapeSql(logname) + "' and IFNULL(ActiveState,0)=0  and UPPER(u.logname) NOT LIKE 'AF%' order by loginid  "));
                }
            }
            catch (Exception ex)
            {
            }
            // On a query error the empty table created above is returned.
            return dt;
        }

        /// <summary>
        /// 获取单聊和群聊是否推送
        /// </summary>
        /// <returns></returns>
        private static DataTable Getgetuisallsend()
        {
            DataTable dt = new DataTable();
            try
            {
                // GeTuioPush reads only the sendtype column of the first row.
                dt = CommonMethod.GetDataTable(MyCode.gb2312_iso8859("select * from tbl_getuisallsend "));
            }
            catch (Exception ex)
            {
            }
            return dt;
        }

        /// <summary>
        /// 转义SQL字符串中的引号和反斜杠
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Null and empty pass through unchanged, so a null value is inserted as an empty
            // quoted string by the callers' string formatting.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslashes are doubled, then quotes: O'Re\x becomes O''Re\\x.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        #endregion 推送数据库操作

        /// <summary>
        /// 得到时间的Unix格式
        /// </summary>
        /// <returns></returns>
        private static string GenerateTimeStamp()
        {
            // Default implementation of UNIX time of the current UTC time   
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Milliseconds since the Unix epoch in UTC, as a decimal string; Convert.ToInt64
            // rounds the fractional milliseconds.
            return Convert.ToInt64(ts.TotalMilliseconds).ToString();
        }


        /// <summary>
        /// 推送签名
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string sha256(string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            SHA256 hash = SHA256.Create();
            // SHA-256 always yields 32 bytes, so the result is 64 characters.
            byte[] hashBytes = hash.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            for (var i = 0; i < hashBytes.Length; i++)
            {
                // "X2" gives two uppercase hex digits per byte, padding small values: 0x0A becomes
                // "0A".
                builder.Append(hashBytes[i].ToString("X2"));
            }

            return builder.ToString();
        }

    }
}
