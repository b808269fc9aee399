using BRAVONOR.Common;
using DBUtility;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;

namespace BRAVONOR
{
    public partial class imcontrol : System.Web.UI.Page
    {
        /// <summary>
        /// 修改微信转接用户
        /// </summary>
        /// <param name="openid"></param>
        /// <param name="allocationuserid"></param>
        /// <param name="cid"></param>
        /// <param name="tfromdevicetype"></param>
        /// <param name="tlogname"></param>
        /// <returns></returns>
        public string transferupdateallocationuserid(string openid, string allocationuserid,string cid,string tfromdevicetype,string tlogname)
        {
            // Stays empty unless tfromdevicetype is "1" and the follower row exists. It is the
            // only value returned, so callers get "" both for other device types and after any
            // failure.
            string shareusers = "";//share_user
            try
            {
                // Runs first and on its own. If it throws, the catch skips the profile lookup and
                // the chat copy below, so a failed reassignment writes no transfer rows.
                string sql = "UPDATE tbl_wxuser SET allocationuserid = @allocationuserid WHERE openid = @openid";
                MySqlParameter[] parameters = {
                    new MySqlParameter("@allocationuserid", MySqlDbType.VarChar,100) {Value = allocationuserid},
                    new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value = openid}
                };
                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, sql, parameters);
                if (tfromdevicetype == "1")
                {
                    // The display name prefers remark and falls back to nickname when remark is
                    // NULL or empty; remark '' with nickname 'Ann' gives 'Ann'. The avatar URL has
                    // '/img' rewritten to a relative headimg path.
                    string csql = "select (case when (remark Is Null) or (remark='') then IFNULL(nickname,'')  else IFNULL(remark,'')  end ) nickname,REPLACE(headimgurl, '/img', '../../../../headimg') avatar from tbl_wxuser where openid=@openid";
                    MySql.Data.MySqlClient.MySqlParameter[] cparameters = {
                                                         new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value = openid}};
                    // The SQL text passes through MyCode.gb2312_iso8859 before it runs, like the
                    // other lookups in this class that go through CommonMethod.GetDataTable_Parms.
                    DataTable dt = CommonMethod.GetDataTable_Parms(MyCode.gb2312_iso8859(csql), cparameters);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        shareusers = Com.DataTableToJsonWithJsonNet(dt);
                    }
                }
                //把所有的转到新的客服号下对话信息 且必须只转30条之内
                StringBuilder strSql1 = new StringBuilder();
                // Deleting this pcid's rows first makes the copy repeatable: transferring the same
                // cid twice leaves one set of at most 30 rows, not duplicates. The delete and the
                // insert travel as one command text.
                strSql1.Append("delete from tbl_enterchatlist_transfer where pcid=@cid; ");
                strSql1.Append("insert into tbl_enterchatlist_transfer(");
                strSql1.Append(" EnterID, Type, MsgType, Userid, Userid1, Content, Fontcss, Chattime, LogDate, VoiceTime, SendTime, readuser, groupid, `status`, fromdevice, cid, chattimestamp, UserName, ImageUrl, pcid )");
                strSql1.Append(" SELECT EnterID, Type, MsgType, Userid, Userid1, Content, Fontcss, Chattime, LogDate, VoiceTime, SendTime, readuser, groupid, `status`, fromdevice, cid, chattimestamp, UserName, ImageUrl,@cid as pcid ");
                // Selects type 0 chat between the receiving login tlogname and the follower in
                // both directions: agent-to-follower rows with status 0 and follower-to-agent rows
                // with status 0 or 2. Rows come newest first by chattimestamp, at most 30, and
                // each copied row gets pcid set to cid.
                strSql1.Append(" FROM tbl_enterchatlist t1 WHERE    t1.type = 0 AND ( (t1.Userid = @templogname AND t1.Userid1=@openid AND t1.status =0) OR (t1.Userid = @openid AND t1.Userid1=@templogname AND t1.status in(0,2))) ORDER BY t1.chattimestamp desc limit 0,30 ");
                MySqlParameter[] parameters1 = {
                    new MySqlParameter("@cid", MySqlDbType.VarChar,100) {Value = cid},
                    new MySqlParameter("@templogname", MySqlDbType.VarChar,100) {Value = tlogname},
                    new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value = openid}
                };
                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, strSql1.ToString(), parameters1);
            }
            catch (Exception ex)
            {
                // The failure is only logged. The caller still gets whatever shareusers held when
                // the exception happened.
                MyAccess.WriteLog("转接修改分配坐席失败：", ex.ToString());
            }
            return shareusers;
        }
        /// <summary>
        /// Static, so one lock object serves every request this application domain handles.
        /// </summary>
        private static readonly object _qfCidSync = new object();
        /// <summary>
        /// Static and shared by concurrent requests. Dictionary&lt;TKey,TValue&gt; does not support
        /// concurrent writers, so access should go through _qfCidSync.
        /// </summary>
        private static readonly Dictionary<string, DateTime> _qfSentCids = new Dictionary<string, DateTime>();
        private string wx_media_id = string.Empty;
        public string[] viewdevice = new string[] { "1", "2" };
        /// <summary>
        /// 转接最终保存信息
        /// </summary>
        /// <returns></returns>
        public int transfersavedata(string cid)
        {
            // Returns -1 for any cid and reads or writes nothing.
            return -1;
        }
        /// <summary>
        /// 制作压缩图的方法
        /// </summary>
        /// <param name="originalImagePath">原始图片的物理路径</param>
        /// <param name="thumbnailPath">生成压缩图的物理路径</param>
        /// <param name="width">压缩图宽度</param>
        /// <param name="height">压缩图高度</param>
        /// <param name="mode">压缩图生成方式</param>
        public static void MakeThumbnail(string originalImagePath, string thumbnailPath, int width, int height, ThumbnailMode mode)
        {
            // Declared outside the try so the catch can dispose a partly opened image and the code
            // after it can keep using the loaded one.
            System.Drawing.Image originalImage = null;
            System.Drawing.Imaging.ImageFormat imageFormat = null;
            try

            {
                // 使用Image打开上传的图片
                originalImage = System.Drawing.Image.FromFile(originalImagePath);

                // The source format decides below whether the output is saved as quality-100 JPEG
                // or in the source's own format.
                imageFormat = originalImage.RawFormat;

            }
            catch (Exception ex)
            {

                if (originalImage != null) originalImage.Dispose();
                // Load failures are rethrown with the path and message. Save failures further down
                // are only written to the console.
                throw new Exception("压缩图片:" + originalImagePath + "失败！\r\n" + ex.Message);

            }
            //根据Mode计算压缩后图片的大小，起点，宽高等


            int towidth = width;

            int toheight = height;


            int x = 0;

            int y = 0;

            // ow and oh start as the whole source. Only Cut narrows them to a centred crop.
            int ow = originalImage.Width;

            int oh = originalImage.Height;


            // Any mode other than Width, Height or Cut draws the whole source stretched to exactly
            // width by height, which can distort it.
            switch (mode)
            {

                case ThumbnailMode.Width://指定宽，高按比例
                    // Integer arithmetic truncates. An 800x600 source with width 200 gives
                    // toheight 600*200/800 = 150; a 1000x333 source with width 100 gives 33.
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;

                case ThumbnailMode.Height://指定高，宽按比例
                    // For an 800x600 source and height 150, towidth = 800*150/600 = 200.
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;

                case ThumbnailMode.Cut://指定高宽裁减（不变形）

                    // Compares source and target aspect ratios as doubles to decide whether the
                    // sides or the top and bottom are trimmed.
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight)
                    {

                        oh = originalImage.Height;

                        // The source is wider than the target, so full height is kept and a
                        // centred band is cropped. For 800x600 into 100x100, ow = 600*100/100 =
                        // 600 and x = (800-600)/2 = 100, so source columns 100 to 699 are scaled
                        // into the thumbnail.
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;

                    }

                    else
                    {
                        ow = originalImage.Width;
                        // The source is taller than the target, so full width is kept. For 600x800
                        // into 100x100, oh = 600*100/100 = 600 and y = (800-600)/2 = 100.
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;

                    }

                    break;

            }
            //新建一个bmp图片

            System.Drawing.Image bitmap = new System.Drawing.Bitmap(towidth, toheight);
            //新建一个画板

            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            //设置高质量插值法

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            //设置高质量,低速度呈现平滑程度

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //清空画布并以透明背景色填充

            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // The transparent fill only shows when the saved format keeps alpha; JPEG output has
            // none.
            g.Clear(System.Drawing.Color.Transparent);
            //在指定位置并且按指定大小绘制原图片的指定部分

            g.DrawImage(originalImage, new System.Drawing.Rectangle(0, 0, towidth, toheight), new System.Drawing.Rectangle(x, y, ow, oh), System.Drawing.GraphicsUnit.Pixel);
            try
            {
                //以jpg格式保存缩略图

                System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters();
                // A single Quality parameter of 100, the top of the encoder's 0-100 range, is
                // passed when saving as JPEG.
                long[] qy = new long[1];
                qy[0] = 100;
                System.Drawing.Imaging.EncoderParameter eqy = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
                ep.Param[0] = eqy;
                //获得包含有关内置图像编码解码器的信息的ImageCodecInfo 对象。

                System.Drawing.Imaging.ImageCodecInfo[] arrayICI = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();

                //获得包含有关内置图像编码解码器的信息的ImageCodecInfo 对象。

                System.Drawing.Imaging.ImageCodecInfo jpegICIinfo = null;


                for (int x1 = 0; x1 < arrayICI.Length; x1++)
                {

                    // The JPEG encoder is found by its FormatDescription. If none matches,
                    // jpegICIinfo stays null and the else branch saves in the source format.
                    if (arrayICI[x1].FormatDescription.Equals("JPEG"))
                    {

                        jpegICIinfo = arrayICI[x1];
                        break;

                    }

                }

                // The quality-100 encoder is used only when the source itself was JPEG. A PNG or
                // GIF source is saved in its own format even if thumbnailPath ends in .jpg.
                if (jpegICIinfo != null && object.Equals(imageFormat, System.Drawing.Imaging.ImageFormat.Jpeg))//以JPEG格式保存
                {
                    // Rotation happens after drawing, so a 90 or 270 degree turn swaps the saved
                    // width and height; a 200x150 thumbnail is written as 150x200. getimgRotate
                    // reopens originalImagePath, so that file must still be readable here.
                    bitmap.RotateFlip(getimgRotate(originalImagePath));

                    bitmap.Save(thumbnailPath, jpegICIinfo, ep);
                }

                else
                {//其他格式按原图片格式保存
                    bitmap.RotateFlip(getimgRotate(originalImagePath));
                    bitmap.Save(thumbnailPath, imageFormat);
                }

            }
            catch (System.Exception e)
            {

                // Save errors are not rethrown, so the caller can't tell whether thumbnailPath was
                // written.
                System.Console.WriteLine("复制图片:" + originalImagePath + "失败！\r\n" + e.Message + e.StackTrace);

            }

            finally

            {

                // The finally disposes the source, the bitmap and the Graphics whether or not the
                // save succeeded.
                if (originalImage != null) originalImage.Dispose();

                if (bitmap != null) bitmap.Dispose();

                if (g != null) g.Dispose();
            }
        }
        /// <summary>
        /// 获取微信公众号资料
        /// </summary>
        /// <param name="openid"></param>
        /// <returns></returns>
        public string GetWxuserByopenid(string openid)
        {
            // Stays "" when no row matches or the query fails. Otherwise it holds the
            // allocationuserid and userid row as JSON from Com.DataTableToJsonWithJsonNet.
            string list = "";
            try
            {
                string sql = "select allocationuserid,userid from tbl_wxuser where openid=@openid ";
                MySqlParameter[] parameters = {
                                               new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value =openid},
                                                     };
                DataTable dt = CommonMethod.GetDataTable_Parms(MyCode.gb2312_iso8859(sql), parameters);
                if (dt != null && dt.Rows.Count > 0)
                {
                    list = Com.DataTableToJsonWithJsonNet(dt);
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("获取微信公众号资料失败：", ex.ToString());
            }
            return list;
        }
        //发送微信阅读的优先权，使不与其他坐席重复回复消息
        public string Issendwx(string openid, string lognameinfo)
        {
            // The method returns "" when the calling agent may reply, taking over the follower in
            // some branches, and "nosend" when another agent who is busy (state "1") held the
            // follower less than an hour ago.
            string id = "";//返回阅读时间

            string readdate = "";//阅读时间

            string logname = "";//分配坐席登录名

            string state = "";//分配坐席状态

            string tuserid = "";//登录信息用户id

            string auserid = "";//登录信息用allocationuserid

            try
            {
                //a.先查询此时，传入的坐席名，openid
                string sql = "select id,state from tbl_user where logname=@lognameinfo";
                MySqlParameter[] parameters = {
                                               new MySqlParameter("@lognameinfo", MySqlDbType.VarChar,100) {Value =lognameinfo?.Trim()},
                                                     };
                DataTable dt1 = CommonMethod.GetDataTable_Parms(MyCode.gb2312_iso8859(sql), parameters);
                // If no user matches, tuserid stays "", and a later takeover writes "" as
                // allocationuserid.
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    tuserid = dt1.Rows[0]["id"].ToString();
                }
                string sql1 = "select allocationuserid,userid from tbl_wxuser where openid=@openid";
                MySqlParameter[] parameters1 = {
                                               new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value =openid},
                                                     };
                DataTable dt2 = CommonMethod.GetDataTable_Parms(MyCode.gb2312_iso8859(sql1), parameters1);
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    auserid = dt2.Rows[0]["allocationuserid"].ToString();
                }
                // Also true when both are empty, meaning an unknown login and a follower with no
                // row or no assignment. That case also returns "" without any update.
                if (tuserid == auserid)//说明谈话内容由自己分配的坐席来接 ，不需要阅读，微信重发
                {
                    return "";
                }
                //3.返回 阅读时间


                string str = "select logname,state from tbl_user where id = @id";
                // Looks up the currently assigned agent by id for its login name, which chat rows
                // use as Userid, and its busy state.
                MySqlParameter[] para ={
                                         new MySqlParameter("@id", MySqlDbType.Int32,100) {Value =auserid}
                                     };
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, str, para);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    //8.获取此时公众号分配坐席的名称和状态
                    logname = (ds.Tables[0].Rows[0]["logname"]).ToString();
                    state = (ds.Tables[0].Rows[0]["state"]).ToString();
                }
                // If no assigned agent is found, nothing changes and "" is returned.
                if (!string.IsNullOrEmpty(logname))
                {
                    //4.查询该坐席最后回复该门店的微信消息  
                    string str1 = "SELECT t1.Chattime FROM tbl_enterchatlist t1 WHERE t1.type = 0 AND (   (t1.Userid = @ToUserName1 AND t1.Userid1 = @openid AND t1.status = 0)   OR   (t1.Userid = @openid AND t1.Userid1 = @ToUserName1 AND t1.status IN(0,2)) ) ORDER BY t1.chattimestamp DESC LIMIT 1";
                    MySqlParameter[] para1 ={
                                              new MySqlParameter("@ToUserName1", MySqlDbType.VarChar,100) {Value =logname},
                                              new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value =openid}
                                     };
                    DataSet ds1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, str1, para1);
                    if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                    {
                        //5.获取当前最后回复该门店的微信消息
                        readdate = (ds1.Tables[0].Rows[0]["Chattime"]).ToString();
                    }
                    DateTime dt;
                    // No message history or an unparsable Chattime returns "" without reassigning.
                    if (!DateTime.TryParse(readdate, out dt))
                    {
                        return "";
                    }
                    //6.判断阅读间隔时间是否超过设定值
                    if ((DateTime.Now - dt).TotalHours >= 1)
                    {
                        //7.如果超过设定值，则返回空让CurrentDay仍发送此消息，否则不发送 

                        //清空微信占用的sql
                        string updatesql = "update tbl_wxuser set allocationuserid = @tempuserid where openid = @openid";
                        MySqlParameter[] updateparameters ={
                                         new MySqlParameter("@tempuserid", MySqlDbType.VarChar,100) {Value =tuserid},
                                         new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value =openid}
                                     };
                        MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, updatesql, updateparameters);
                        id = "";
                    }
                    else
                    {
                        // Only state "1" blocks. Any other state lets the caller take over at
                        // once.
                        if (state == "1")//坐席忙碌，则线程执行到消息体公众号checkKfMsg不做任何操作
                        {
                            id = "nosend";
                        }
                        else
                        {
                            //清空微信占用的sql
                            string updatesql = "update tbl_wxuser set allocationuserid = @tempuserid where openid = @openid";
                            MySqlParameter[] updateparameters ={
                                         new MySqlParameter("@tempuserid", MySqlDbType.VarChar,100) {Value =tuserid},
                                         new MySqlParameter("@openid", MySqlDbType.VarChar,100) {Value =openid}
                                     };
                            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, updatesql, updateparameters);
                            id = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and id is returned as it stood, usually "".
                MyAccess.WriteLog("——Issendwx()异常——", "————异常原因："+ ex.ToString() + "————");
            }
            return id;
        }

        /// <summary>
        /// 压缩图片回调
        /// </summary>
        /// <returns></returns>
        public bool ThumbnailCallback()
        {
            // GetThumbnailImage requires an abort delegate. Returning false means generation is
            // never cancelled.
            return false;
        }
        /// <summary>
        /// 按照百分比压缩图片
        /// </summary>
        /// <param name="Percent"></param>
        /// <param name="ImageFileName"></param>
        /// <param name="targetFilePath"></param>
        /// <returns></returns>
        public bool GetReducedImage(double Percent, string ImageFileName, string targetFilePath)
        {
            try
            {
                using (System.Drawing.Image MyImage = System.Drawing.Image.FromFile(ImageFileName))
                {
                    System.Drawing.Image.GetThumbnailImageAbort Callback = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);
                    // Percent is a scale factor, not 0-100: 0.5 on a 1024x768 image gives 512x384.
                    // The sizes are written to the page's ImageWidth and ImageHeight members and
                    // stay set after the call.
                    ImageWidth = Convert.ToInt32(MyImage.Width * Percent);
                    ImageHeight = Convert.ToInt32(MyImage.Height * Percent);
                    using (System.Drawing.Image MyCreatedImage = MyImage.GetThumbnailImage(ImageWidth, ImageHeight, Callback, System.IntPtr.Zero))
                    {
                        // Orientation comes from the source file. The output is always JPEG,
                        // whatever the source format or targetFilePath extension.
                        MyCreatedImage.RotateFlip(getimgRotate(ImageFileName));
                        MyCreatedImage.Save(targetFilePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——GetReducedImage()异常——", "————异常原因："+ex.ToString()+"————");
                // Any failure, including a missing source file, is logged and reported as false.
                return false;
            }
        }
        /// <summary>
        /// 制作微信缩略图
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static System.Drawing.RotateFlipType getimgRotate(string path)
        {
            // The default, no rotation, is also returned when the file can't be read or has no
            // orientation tag.
            var type = System.Drawing.RotateFlipType.RotateNoneFlipNone;
            try
            {
                var degree = 0;
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(path))
                {
                    foreach (PropertyItem prop in img.PropertyItems)
                    {
                        // 0x0112 is the EXIF Orientation tag. Values 6, 8 and 3 mean the image
                        // must be turned 90 degrees clockwise, 90 counterclockwise or 180 to
                        // appear upright. Mirrored values 2, 4, 5 and 7 leave degree at 0.
                        if (prop.Id == 0x0112)
                        {
                            if (prop.Value[0] == 6)
                            {
                                degree = 90;
                            }
                            if (prop.Value[0] == 8)
                            {
                                degree = -90;
                            }
                            if (prop.Value[0] == 3)
                            {
                                degree = 180;
                            }
                            prop.Value[0] = 1;
                        }
                    }
                }
                // -90 maps to Rotate270FlipNone, because 270 degrees clockwise equals 90
                // counterclockwise. 90 and 180 map to the matching clockwise types.
                if (degree == 90)
                {
                    type = System.Drawing.RotateFlipType.Rotate90FlipNone;

                }
                else if (degree == -90)
                {
                    type = System.Drawing.RotateFlipType.Rotate270FlipNone;

                }
                else if (degree == 180)
                {
                    type = System.Drawing.RotateFlipType.Rotate180FlipNone;
                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——getimgRotate()异常——", "————异常原因："+ex.ToString()+"————");
            }
            return type;
        }
        /// <summary>
        /// Detects orientation the same way as getimgRotate, then rewrites the file at path with
        /// its pixels turned upright.
        /// </summary>
        public static bool readPictureDegreeAndKiRotate(string path)
        {
            bool result = false;
            try
            {
                var degree = 0;
                using (System.Drawing.Image img = System.Drawing.Image.FromFile(path))
                {
                    foreach (PropertyItem prop in img.PropertyItems)
                    {
                        if (prop.Id == 0x0112)
                        {
                            if (prop.Value[0] == 6)
                            {
                                degree = 90;
                            }
                            if (prop.Value[0] == 8)
                            {
                                degree = -90;
                            }
                            if (prop.Value[0] == 3)
                            {
                                degree = 180;
                            }
                            prop.Value[0] = 1;
                        }
                    }
                }

                // The Bitmap is built from an in-memory copy of the bytes after the first image is
                // disposed. It therefore holds no handle on the file, and Save can overwrite the
                // same path.
                using (Bitmap bitmap = new Bitmap(new MemoryStream(System.IO.File.ReadAllBytes(path))))
                {

                    var direction = RotateFlipType.RotateNoneFlipNone;

                    // The file is rewritten only when a rotation is needed. Orientation 1 or a
                    // missing tag leaves it untouched.
                    if (degree == 90)
                    {
                        direction = RotateFlipType.Rotate90FlipNone;
                        bitmap.RotateFlip(direction);
                        bitmap.Save(path);
                    }
                    else if (degree == -90)
                    {
                        direction = RotateFlipType.Rotate270FlipNone;
                        bitmap.RotateFlip(direction);
                        bitmap.Save(path);

                    }
                    else if (degree == 180)
                    {
                        direction = RotateFlipType.Rotate180FlipNone;
                        bitmap.RotateFlip(direction);
                        bitmap.Save(path);
                    }
                    bitmap.Dispose();
                }
                // true means no exception occurred, not that a rotation was applied.
                result = true;
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——readPictureDegreeAndKiRotate()异常——", "————异常原因："+ex.ToString()+"————");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the raw orientation code, 1 to 8 in the EXIF standard, not degrees: a tag value
        /// of 6 gives 6, not 90. The first two bytes of the value are read as an unsigned 16-bit
        /// number.
        /// </summary>
        private static int GetImageRotationAngle(System.Drawing.Image image)
        {
            int rotationAngle = 0;
            PropertyItem prop = image.GetPropertyItem(0x0112); // EXIF标签0x0112表示方向信息
            if (prop != null)
            {
                rotationAngle = BitConverter.ToUInt16(prop.Value, 0);
            }
            return rotationAngle;
        }

        /// <summary>
        /// Returns true only for an orientation tag of type 3 (SHORT) and length 2 whose value is
        /// not 1, 3, 6 or 8. The mirrored codes 2, 4, 5 and 7 count as rotated; the plain turns 3,
        /// 6 and 8 do not.
        /// </summary>
        private static bool IsImageRotated(string imagePath)
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(imagePath))
            {
                PropertyItem prop = image.GetPropertyItem(0x0112); // EXIF标签0x0112表示方向信息
                if (prop != null)
                {
                    if (prop.Type == 3 && prop.Len == 2)
                    {
                        ushort orientation = BitConverter.ToUInt16(prop.Value, 0);
                        switch (orientation)
                        {
                            case 1: // 垂直没有旋转
                            case 3: // 旋转180度
                            case 6: // 顺时针旋转90度
                            case 8: // 逆时针旋转90度
                                return false;
                            default:
                                return true; // 其他角度都算作旋转
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Http下载文件
        /// </summary>
        /// <param name="Path">文件URL路径 ../../../../upload/555.jpg</param>
        /// <returns></returns>
        public string HttpDownload(string Path, string cid, string enterID, string SenderUserID, string SenderEnterID, string ToUserID)
        {
            string cloudUserCount = "";
            try
            {
                // Counts tbl_user rows whose cloudlogname equals the sender or the receiver. Only
                // a count of exactly 2 triggers the cloud download.
                string str = "select count(1) as cc from tbl_user where cloudlogname = @SenderUserID or cloudlogname = @ToUserID";
                MySqlParameter[] para ={
                                             new MySqlParameter("@SenderUserID", MySqlDbType.VarChar,100) {Value =SenderUserID},
                                             new MySqlParameter("@ToUserID", MySqlDbType.VarChar,100) {Value =ToUserID}
                                     };
                DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, str, para);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    cloudUserCount = (ds.Tables[0].Rows[0]["cc"]).ToString();
                }
                //如果坐席内网均在云端，直接HttpcloudDownload
                if (cloudUserCount == "2")
                {
                    // The cloud download's own "success" or "fail" is passed through unchanged.
                    return HttpcloudDownload(Path, cid, enterID, SenderUserID, SenderEnterID, ToUserID);//云下载
                }
                //如果两方坐席本地一起，则继续走该方法
                return "success";
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——HttpDownload()异常——", "————异常原因："+ex.ToString()+"————");

                // Any exception in the count query makes the call report "fail" without trying to
                // download.
                return "fail";
            }
        }

        /// <summary>
        /// Downloads the file a message refers to from the Im_cloud server into the matching local
        /// upload folder, fetching the full-size original for images and the poster frame for
        /// videos.
        /// </summary>
        public string HttpcloudDownload(string Path, string cid, string enterID, string SenderUserID, string SenderEnterID, string ToUserID)
        {
            string fileurl = "";
            string url = "";
            string localpath = "";
            string httppath = "";
            string fileName = "";
            string fileKind = "";
            string originalurl = "";
            string localservelocalpath = "";
            string video_poster = "";
            string video_poster_local = "";
            string videopath = "";
            try
            {
                string upfilepath = "";
                if (System.Configuration.ConfigurationManager.AppSettings["Im_cloud"] != null)
                {
                    upfilepath = System.Configuration.ConfigurationManager.AppSettings["Im_cloud"].ToString();
                }
                // Without the Im_cloud setting there is no server to fetch from, so the call fails
                // before Path is touched.
                if (string.IsNullOrEmpty(upfilepath))
                {
                    return "fail";
                }
                url = upfilepath;
                // The folder checks run in order, so a path containing "upload/image" is taken as
                // an image before the screenshot branch is reached.
                if (Path.Contains("upload/image"))
                {
                    // "img[../../../../upload/image/AFJH_THUMBNAIL_a.jpg]" loses its wrapper and
                    // relative prefix and becomes "/upload/image/AFJH_THUMBNAIL_a.jpg", which is
                    // then appended to the cloud base URL.
                    Path = Regex.Replace(Path, "(^img\\[)|(\\]$)", "");
                    Path = Path.Replace("../../../..", "");
                    httppath = "upload/image";
                    fileKind = "image";
                }
                else if (Path.Contains("upload/file"))
                {
                    // Works in two passes. For "file(../../../../upload/file/x.pdf)[report]", the
                    // first pass strips "file(" and leaves
                    // "../../../../upload/file/x.pdf)[report]", and the second removes
                    // ")[report]".
                    Path = Regex.Replace(Regex.Replace(Path, "(^file\\()|(\\)$)", ""), "\\)\\[([\\s\\S]*?)\\]", "");
                    Path = Path.Replace("../../../..", "");
                    httppath = "upload/file";
                    fileKind = "file";
                }
                else if (Path.Contains("upload/audio"))
                {
                    Path = Regex.Replace(Path, "(^audio\\[)|(\\]$)", "");
                    Path = Path.Replace("../../../..", "");
                    httppath = "upload/audio";
                    fileKind = "audio";
                }
                else if (Path.Contains("upload/video"))
                {
                    Path = Regex.Replace(Path, "(^video\\[)|(\\]$)", "");
                    Path = Path.Replace("../../../..", "");
                    httppath = "upload/video";
                    fileKind = "video";
                    string fileExtension = System.IO.Path.GetExtension(Path);
                    // The poster sits beside the video under the same name with a .jpg extension.
                    // "/upload/video/v.mp4" gives "/upload/video/v.jpg", fetched from the cloud
                    // base URL.
                    videopath = Path.Replace(fileExtension, ".jpg");
                    video_poster = url + videopath;

                    video_poster_local = Server.MapPath(videopath).ToString();
                    int videofolderindex = videopath.IndexOf("upload/video");
                    // The poster's mapped local path must resolve inside the upload/video folder
                    // taken from the same path. If it doesn't, or the segment is missing, nothing
                    // is downloaded.
                    if (videofolderindex < 0 || !IsPathInFolder(video_poster_local, Server.MapPath(videopath.Substring(0, videofolderindex + "upload/video".Length))))
                    {
                        return "fail";
                    }
                }
                else if (Path.Contains("upload/screenshot"))
                {
                    Path = Regex.Replace(Path, "(^img\\[)|(\\]$)", "");
                    Path = Path.Replace("../../../..", "");
                    httppath = "upload/screenshot";
                    fileKind = "image";
                }
                else
                {
                    // A path with no recognized upload folder, such as plain text, instead pulls
                    // the chat rows for cid from the remote service and still reports success.
                    getEnterchatlist(cid, enterID);
                    return "success";
                }
                fileurl = url + Path;
                // Strips the AFJH_THUMBNAIL_ marker to address the full-size original. Without the
                // marker it equals fileurl.
                originalurl = url + Path.Replace("AFJH_THUMBNAIL_", "");
                // Files land directly in the mapped folder for their kind. Only the part after the
                // last slash or backslash is kept, so any subfolders in Path are dropped.
                localpath = Server.MapPath(httppath).ToString();
                if (fileurl.IndexOf("\\") > -1)
                {
                    fileName = fileurl.Substring(fileurl.LastIndexOf("\\") + 1);
                }
                else
                {
                    fileName = fileurl.Substring(fileurl.LastIndexOf("/") + 1);
                }
                // A separator is ensured so the file name appended below forms a path inside the
                // folder.
                if (!localpath.EndsWith("/") && !localpath.EndsWith("\\"))
                {
                    localpath += "/";
                }

                if (!Directory.Exists(localpath))
                {
                    System.IO.Directory.CreateDirectory(localpath); //创建文件夹
                }

                string localfolder = localpath;
                localpath += fileName;
                // Rejects a name that resolves outside the target folder; a file name of ".."
                // resolves to the parent folder and fails here.
                if (!IsPathInFolder(localpath, localfolder))
                {
                    return "fail";
                }

                if (fileKind == "image")//原图及缩略图(或原图)
                {
                    // The original is saved next to the thumbnail under the name without the
                    // marker, and it must also stay inside the folder.
                    localservelocalpath = localpath.Replace("AFJH_THUMBNAIL_", "");
                    if (!IsPathInFolder(localservelocalpath, localfolder))
                    {
                        return "fail";
                    }
                }
                WebClient client = new WebClient();
                try
                {
                    // The main file is fetched first. If the second download then fails, the first
                    // file stays on disk while the method returns "fail".
                    client.DownloadFile(fileurl, localpath);//原文件(或缩略图)
                    if (fileKind == "image")//原文件(或缩略图)
                        client.DownloadFile(originalurl, localservelocalpath);//原文件
                    //视频截图只有上传缩略图，截图不原图
                    else if (fileKind == "video" && !String.IsNullOrEmpty(video_poster))
                        client.DownloadFile(video_poster, video_poster_local);//视频截图
                }
                catch (Exception ex)
                {
                    MyAccess.WriteLog("——client.DownloadFile()异常——", "————异常原因："+ex.ToString()+"————");

                    return "fail";
                }

                return "success";
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("——HttpcloudDownload()异常——", "————异常原因："+ex.ToString()+"————");

                return "fail";
            }
        }
        private static bool IsPathInFolder(string filePath, string folderPath)
        {
            string folder = System.IO.Path.GetFullPath(folderPath);
            if (!folder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                folder += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(filePath).StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Copies a chat's rows from a remote web API into tbl_enterchatlist when none exist
        /// locally for that cid.
        /// </summary>
        public string getEnterchatlist(string cid, string enterID)
        {
            string list = "";
            string insertSql = "";
            try
            {
                string url = "";
                if (System.Configuration.ConfigurationManager.AppSettings["Im_cloud"] != null)
                {
                    url = System.Configuration.ConfigurationManager.AppSettings["Im_cloud"].ToString();
                }
                string sql1 = "SELECT cid FROM tbl_enterchatlist where cid=@cid  ";
                MySqlParameter[] parameters1 = {
                    new MySqlParameter("@cid", MySqlDbType.VarChar) {Value = cid}
                };
                DataSet ds1 = MyEnum.DBDB.ExecuteQuery(CommandType.Text, sql1, parameters1);
                // Runs only when no local row has this cid, so repeated calls don't duplicate
                // rows. A null DataSet also skips the copy.
                if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count == 0)
                {
                    string webApiApp = BRAVONOR.Common.Com.getChatInApplicationprogram("webapi");
                    string testRequestJson = "{\"cid\":\"" + cid + "\"}";
                    string webApiUrl = url + "/" + webApiApp;
                    //获取坐席信息

                    string send_content = BRAVONOR.HttpUtils.HttpUtils.Post("http://192.168.1.195:8091/WebApi" + "/SvrProcess.ashx?MethodName=getEnterchatlistbycid", testRequestJson, 10000);
                    var chatTable = BRAVONOR.Common.Com.ToDataTable1(send_content);
                    foreach (DataRow Row in chatTable.Rows)
                    {
                        // Rows are inserted one at a time. EnterID is replaced by the enterID
                        // argument while the other columns come from the remote row as strings;
                        // readuser and pcid are not set here.
                        insertSql = "insert into tbl_enterchatlist(EnterID,Type,MsgType,Userid,Userid1,Content,Fontcss";
                        insertSql += ",Chattime,LogDate,VoiceTime,SendTime,groupid,status,fromdevice,cid,chattimestamp";
                        insertSql += ",UserName,ImageUrl) select ";
                        insertSql += "@EnterID,@Type,@MsgType,@Userid,@Userid1,@Content,@Fontcss";
                        insertSql += ",@Chattime,@LogDate,@VoiceTime,@SendTime,@groupid,@status,@fromdevice,@cid,@chattimestamp";
                        insertSql += ",@UserName,@ImageUrl";
                        MySqlParameter[] insertParameters = {
                            new MySqlParameter("@EnterID", enterID),
                            new MySqlParameter("@Type", Row["Type"].ToString()),
                            new MySqlParameter("@MsgType", Row["MsgType"].ToString()),
                            new MySqlParameter("@Userid", Row["Userid"].ToString()),
                            new MySqlParameter("@Userid1", Row["Userid1"].ToString()),
                            new MySqlParameter("@Content", Row["Content"].ToString()),
                            new MySqlParameter("@Fontcss", Row["Fontcss"].ToString()),
                            new MySqlParameter("@Chattime", Row["Chattime"].ToString()),
                            new MySqlParameter("@LogDate", Row["LogDate"].ToString()),
                            new MySqlParameter("@VoiceTime", Row["VoiceTime"].ToString()),
                            new MySqlParameter("@SendTime", Row["SendTime"].ToString()),
                            new MySqlParameter("@groupid", Row["groupid"].ToString()),
                            new MySqlParameter("@status", Row["status"].ToString()),
                            new MySqlParameter("@fromdevice", Row["fromdevice"].ToString()),
                            new MySqlParameter("@cid", Row["cid"].ToString()),
                            new MySqlParameter("@chattimestamp", Row["chattimestamp"].ToString()),
                            new MySqlParameter("@UserName", Row["UserName"].ToString()),
                            new MySqlParameter("@ImageUrl", Row["ImageUrl"].ToString())
                        };
                        // If an insert fails, the rows already written stay. Because cid then
                        // exists locally, a later call skips the copy.
                        MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, insertSql, insertParameters);
                    }

                }
            }
            catch (Exception ex)
            {
                MyAccess.WriteLog("保存聊天记录资料失败：", ex.ToString());
            }
            // Always returns "". The copied rows go only to the database.
            return list;
        }
    }


    /// <summary>
    /// The fields are static, so one media_id and one thumb_media_id are shared by every request
    /// and user in the application domain, and the last assignment wins.
    /// </summary>
    public class PublicValue //公众号 media_id 静态传值取
    {
        public static
          string
          media_id;
        public static string thumb_media_id;
    }

}
