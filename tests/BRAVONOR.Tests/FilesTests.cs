/*
 * Integration tests for the file endpoints: upload.aspx and download.aspx, uploadimage.aspx,
 * uploadw.aspx and handle/uploadfile.ashx for base64 pictures, handle/voice.ashx for voice
 * messages, and handle/getlocationpic.ashx for map pictures. Uploads are built by Multipart with
 * the class-wide Boundary and sent through PostMultipart, which names the same boundary in the
 * content type. Results are checked by reading the saved files under Web.Root and the chat rows in
 * tbl_enterchatlist. The voice and location tests create agents of enterprises 61 and 62 and
 * expect exactly one chat row for the sending agent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace BRAVONOR.Tests
{
    /// <summary>
    /// Files: upload/download, image and base64 picture uploads, voice message, location picture.
    /// The voice and location tests need the stand-ins of stubs/ (voiceconverter, mapimage, cellocation).
    /// </summary>
    public class FilesTests
    {
        // A 1x1 PNG picture.
        const string Png1x1 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        /// <summary>
        /// One boundary serves the whole class. The Guid makes it unlikely to occur inside test
        /// content, and Multipart and PostMultipart must use the same value.
        /// </summary>
        static readonly string Boundary = "----files6" + Guid.NewGuid().ToString("N");

        /// <summary>A multipart body: text fields, then files given as (field, file name, bytes).</summary>
        static byte[] Multipart(IEnumerable<KeyValuePair<string, string>> fields, params Tuple<string, string, byte[]>[] files)
        {
            var ms = new MemoryStream();
            // w writes a string as UTF-8, so non-ASCII field values and file names, such as the
            // Chinese one, go out as UTF-8 bytes.
            Action<string> w = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
            // A null fields argument is treated as no fields.
            foreach (var f in fields ?? new KeyValuePair<string, string>[0])
                w("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
            foreach (var f in files)
            {
                w("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item2 +
                  "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                // File bytes are written raw rather than through w, so binary content is not
                // re-encoded.
                ms.Write(f.Item3, 0, f.Item3.Length);
                w("\r\n");
            }
            // The closing delimiter ends with "--", which ends the multipart body.
            w("--" + Boundary + "--\r\n");
            return ms.ToArray();
        }

        static WebResponse PostMultipart(string page, byte[] body)
            => Web.Post(page, "", "multipart/form-data; boundary=" + Boundary, body);

        static Dictionary<string, string> Fields(params string[] kv)
        {
            var d = new Dictionary<string, string>();
            // kv must hold name, value pairs, so an even number of strings. A repeated name keeps
            // its last value.
            for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
            return d;
        }

        /// <summary>
        /// Leading slashes are trimmed because Path.Combine would otherwise return the rooted
        /// second path alone.
        /// </summary>
        static string WebFile(string webPath) => Path.Combine(Web.Root, webPath.TrimStart('/'));

        /// <summary>An agent of company enterid, with a unique logname.</summary>
        static string NewAgent(int enterid)
        {
            string logname = Names.Unique("f6_");
            Db.Execute("insert into tbl_user(logname,name,enterid) values(@p0,@p0,@p1)", logname, enterid);
            return logname;
        }

        /// <summary>
        /// The column order matters: callers read row[0] EnterID, row[1] Userid1, row[2] Content
        /// and row[4] VoiceTime by index.
        /// </summary>
        static List<DataRow> ChatRows(string logname)
            => Db.Rows("select EnterID, Userid1, Content, Fontcss, VoiceTime from tbl_enterchatlist where Userid=@p0", logname).Rows.Cast<DataRow>().ToList();

        [Fact]
        public void UploadThenDownloadGivesTheSameBytes()
        {
            var page = Web.Get("upload.aspx");
            Assert.True(page.Status == 200, page.ToString());
            // The __VIEWSTATE from a first GET is sent back together with the btnUpload field, as
            // a browser would post the form.
            string viewState = Regex.Match(page.Body, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;

            // The second name holds a space, a plus and Chinese characters, so the saved file name
            // and the download key must both keep them intact.
            foreach (var name in new[] { "a.txt", "报告 +1.doc" })
            {
                byte[] content = Encoding.UTF8.GetBytes("content of " + name + " " + Guid.NewGuid());
                var up = PostMultipart("upload.aspx", Multipart(Fields("__VIEWSTATE", viewState, "btnUpload", "上传"),
                    Tuple.Create("uploadFile", name, content)));
                // The answer calls parent.UploadComplete('<10 digits>*<part>#<name>'). The digits
                // prefix the saved name as "<digits>_<name>" in upfiles, and the digits plus the
                // part after '*' form the download key.
                var m = Regex.Match(up.Body, @"parent\.UploadComplete\('(\d{10})\*([^#']+)#([^']*)'\)");
                Assert.True(m.Success, up.ToString());
                Assert.Equal(name, Regex.Unescape(m.Groups[3].Value));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(Web.Root, "upfiles", m.Groups[1].Value + "_" + name)));

                // download.aspx takes "digits*part", URL-escaped, and must send back the same
                // bytes as an attachment.
                var down = Web.Get("download.aspx", "file=" + Uri.EscapeDataString(m.Groups[1].Value + "*" + m.Groups[2].Value));
                Assert.True(down.Status == 200, down.ToString());
                Assert.Equal(content, down.Bytes);
                Assert.Contains("attachment", down.Headers["Content-Disposition"]);
            }

            // upfiles is served: a page that ASP.NET would run is refused and not stored.
            string aspx = "x" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".aspx";
            var refused = PostMultipart("upload.aspx", Multipart(Fields("__VIEWSTATE", viewState, "btnUpload", "上传"),
                Tuple.Create("uploadFile", aspx, Encoding.UTF8.GetBytes("<%@ Page Language=\"C#\" %>"))));
            Assert.True(refused.Status == 500 && !refused.Body.Contains("UploadComplete"), refused.ToString());   // fails as the page fails
            Assert.Empty(Directory.GetFiles(Web.Root, "*_" + aspx, SearchOption.AllDirectories));   // upfiles or upFiles (MONO_IOMAP)
        }

        [Fact]
        public void UploadImageSavesPicturesButNotText()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            byte[] png = Convert.FromBase64String(Png1x1);
            // Multipart(null, ...) sends the file with no other form fields.
            var r = PostMultipart("uploadimage.aspx", Multipart(null, Tuple.Create("file", "p" + tag + ".png", png)));
            var json = Newtonsoft.Json.Linq.JObject.Parse(r.Body);
            Assert.Equal(0, (int)json["code"]);
            // data.src is a disk path that may use backslashes. It is normalised and then read
            // directly.
            string saved = ((string)json["data"]["src"]).Replace('\\', '/');
            Assert.EndsWith("_p" + tag + ".png", saved);
            Assert.Equal(png, File.ReadAllBytes(saved));

            // Two pictures in one request: both are saved, and the answer (one JSON object) names the last.
            r = PostMultipart("uploadimage.aspx", Multipart(null, Tuple.Create("file", "a" + tag + ".png", png), Tuple.Create("file", "b" + tag + ".png", png)));
            json = Newtonsoft.Json.Linq.JObject.Parse(r.Body);
            Assert.EndsWith("_b" + tag + ".png", (string)json["data"]["src"]);
            // Exactly one saved file ends with _a<tag>.png, so the first picture of the pair is
            // saved as well.
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(saved), "*_a" + tag + ".png"));

            r = PostMultipart("uploadimage.aspx", Multipart(null, Tuple.Create("file", "t" + tag + ".txt", Encoding.UTF8.GetBytes("text"))));
            // A .txt file gets an empty answer and is not written to the picture folder.
            Assert.Equal("", r.Body);
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(saved), "*_t" + tag + ".txt"));
        }

        [Fact]
        public void Base64PicturesAreSavedAsJpegUnderADateFolder()
        {
            // Pictures go under /upfiles/<yyyyMMdd>/, using the test machine's current local date.
            string folder = "/upfiles/" + DateTime.Now.ToString("yyyyMMdd") + "/";
            // The PNG is sent as base64 in pic_data. The saved file must still be a JPEG, which is
            // checked by its FF D8 start bytes.
            var r = Web.PostForm("uploadw.aspx", "", "pic_data=" + Uri.EscapeDataString(Png1x1));
            Assert.True(r.Body.StartsWith(folder) && r.Body.EndsWith(".jpg"), r.ToString());
            byte[] jpeg = File.ReadAllBytes(WebFile(r.Body));
            Assert.True(jpeg[0] == 0xFF && jpeg[1] == 0xD8, "not a JPEG");

            // An empty pic_data answers error1.
            Assert.Equal("error1", Web.PostForm("uploadw.aspx", "", "pic_data=").Body);

            // handle/uploadfile.ashx takes the JPEG made by uploadw.aspx under picdata and stores
            // those bytes unchanged.
            r = Web.PostForm("handle/uploadfile.ashx", "", "picdata=" + Uri.EscapeDataString(Convert.ToBase64String(jpeg)));
            Assert.True(r.Body.StartsWith(folder) && r.Body.EndsWith(".jpg"), r.ToString());
            Assert.Equal(jpeg, File.ReadAllBytes(WebFile(r.Body)));
        }

        /// <summary>An AMR-NB file ("#!AMR\n" then 20 ms frames): 50 frames of mode 4.75 kbit/s.</summary>
        static byte[] Amr()
        {
            var frames = new List<byte>(Encoding.ASCII.GetBytes("#!AMR\n"));
            // 50 frames of 13 bytes each (a header byte, then 12 zero bytes) follow the 6-byte
            // magic: 656 bytes in all. 50 × 20 ms is one second of audio.
            for (int i = 0; i < 50; i++) { frames.Add(0x04); frames.AddRange(new byte[12]); }
            return frames.ToArray();
        }

        [Fact]
        public void VoiceMessageIsConvertedAndPostedToTheChat()
        {
            string from = NewAgent(61), to = NewAgent(61);
            // Sender logname, receiver logname1 and the duration 2.5 go as fields, then the AMR
            // file under the field name Files.
            var r = PostMultipart("handle/voice.ashx", Multipart(Fields("logname", from, "logname1", to, "time", "2.5"),
                Tuple.Create("Files", "voice.amr", Amr())));
            Assert.True(r.Body == "ok", r.ToString());

            var row = ChatRows(from).Single();
            Assert.Equal(61, Convert.ToInt32(row[0]));
            Assert.Equal(to, row[1]);
            // VoiceTime keeps the duration that was sent.
            Assert.Equal(2.5, Convert.ToDouble(row[4]));
            // Content wraps a link in [VOC]...[/VOC]: a host on port 8081, then /upfiles/<8
            // digits>/<10 digits>.mp3. Group 2 is that path without its extension, and both the
            // .amr and the .mp3 are stored under it.
            var m = Regex.Match((string)row[2], @"^\[VOC\](http://[^/]+:8081(/upfiles/\d{8}/\d{10})\.mp3)\[/VOC\]$");
            Assert.True(m.Success, (string)row[2]);
            // The uploaded AMR is kept byte for byte beside the converted mp3.
            Assert.Equal(Amr(), File.ReadAllBytes(WebFile(m.Groups[2].Value + ".amr")));
            byte[] mp3 = File.ReadAllBytes(WebFile(m.Groups[2].Value + ".mp3"));
            Assert.True(mp3.Length > 0, "no mp3");
            using (var wc = new System.Net.WebClient())
                Assert.Equal(mp3, wc.DownloadData(m.Groups[1].Value));   // the link that the chat shows (nginx, test.sh)
        }

        static void AssertMapPicture(WebResponse r, string logname, int width, int height)
        {
            // The answer is a web path ending in .bmp under a date folder. Its header is read
            // using PNG offsets below.
            Assert.True(Regex.IsMatch(r.Body, @"^/upfiles/\d{8}/\d{10}\.bmp$"), r.ToString());
            byte[] png = File.ReadAllBytes(WebFile(r.Body));
            // be reads four bytes big-endian. In a PNG, the IHDR chunk puts the width at byte 16
            // and the height at byte 20.
            Func<int, int> be = o => (png[o] << 24) | (png[o + 1] << 16) | (png[o + 2] << 8) | png[o + 3];
            Assert.Equal(new[] { width, height }, new[] { be(16), be(20) });
            var row = ChatRows(logname).Single();
            Assert.Equal(62, Convert.ToInt32(row[0]));
            // The chat row holds [IMG], a host and the same web path, then [/IMG]. Regex.Escape
            // keeps the dots and slashes of the path literal.
            Assert.Matches(@"^\[IMG\]http://[^/]+" + Regex.Escape(r.Body) + @"\[/IMG\]$", (string)row[2]);
        }

        [Fact]
        public void LocationPictureOfEachKind()
        {
            string pc = NewAgent(62), cell = NewAgent(62), wifi = NewAgent(62), other = NewAgent(62);
            // Type 0 takes the jw pair and gives a 750x300 picture. Type 1 (Mcc, Mnc, Lac, Ci) and
            // type 2 (mac) each give 300x200.
            AssertMapPicture(Web.Get("handle/getlocationpic.ashx", "type=0&jw=116.3974,39.9079&logname=" + pc + "&logname1=" + other), pc, 750, 300);
            AssertMapPicture(Web.Get("handle/getlocationpic.ashx", "type=1&Mcc=460&Mnc=0&Lac=4301&Ci=20986&logname=" + cell + "&logname1=" + other), cell, 300, 200);
            AssertMapPicture(Web.Get("handle/getlocationpic.ashx", "type=2&mac=00:87:36:05:5d:eb&logname=" + wifi + "&logname1=" + other), wifi, 300, 200);

            // A cell or MAC that yields no picture answers "no", and the final check shows no chat
            // row was added for that sender.
            Assert.Equal("no", Web.Get("handle/getlocationpic.ashx", "type=1&Mcc=460&Mnc=0&Lac=1&Ci=1&logname=" + other + "&logname1=" + pc).Body);
            Assert.Equal("no", Web.Get("handle/getlocationpic.ashx", "type=2&mac=00:00:00:00:00:01&logname=" + other + "&logname1=" + pc).Body);
            Assert.Empty(ChatRows(other));
        }
    }
}
