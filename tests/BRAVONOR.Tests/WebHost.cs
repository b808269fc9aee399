using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using MySql.Data.MySqlClient;
using Xunit;

// Tests share one ASP.NET AppDomain, one database and one Redis: run them one at a time.
// The tests read the site's Web.config as their own config (MyEnum.DBDB works here too). Mono's
// System.Web (HttpUtility, HttpRuntime...) used in this domain swaps that config for a web one and
// the connection string is gone: tests encode with Uri/WebUtility.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRAVONOR.Tests
{
    /// <summary>What a request gave back (crosses the AppDomain boundary by value).</summary>
    [Serializable]
    public class WebResponse
    {
        public int Status;
        public string Body;                     // the bytes read as UTF-8
        public byte[] Bytes;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public override string ToString() => Status + "\n" + Body;
    }

    /// <summary>A worker request with a verb, a body and request headers; captures status, headers and bytes.</summary>
    public class TestWorkerRequest : SimpleWorkerRequest
    {
        readonly string verb;
        readonly string path;   // "/dir/page.ext"
        readonly byte[] body;
        readonly Dictionary<string, string> headers;
        readonly MemoryStream output = new MemoryStream();
        readonly ManualResetEvent done = new ManualResetEvent(false);
        public readonly WebResponse Response = new WebResponse { Status = 200 };

        public TestWorkerRequest(string verb, string page, string query, byte[] body, Dictionary<string, string> headers)
            : base(page, query ?? "", TextWriter.Null)
        {
            this.verb = verb;
            this.path = "/" + page;
            this.body = body ?? new byte[0];
            this.headers = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            if (this.body.Length > 0 || verb == "POST")
                this.headers["Content-Length"] = this.body.Length.ToString();
        }

        // Mono's SimpleWorkerRequest cuts the page at its first '/' into PATH_INFO: give the whole path.
        public override string GetUriPath() => path;
        public override string GetFilePath() => path;
        public override string GetPathInfo() => "";
        public override string GetFilePathTranslated() => Path.Combine(HttpRuntime.AppDomainAppPath, path.Substring(1).Replace('/', Path.DirectorySeparatorChar));
        public override string GetRawUrl() => path + (GetQueryString() == "" ? "" : "?" + GetQueryString());
        public override string GetHttpVerbName() => verb;
        public override string GetKnownRequestHeader(int index)
            => headers.TryGetValue(GetKnownRequestHeaderName(index), out var v) ? v : null;
        public override string GetUnknownRequestHeader(string name)
            => headers.TryGetValue(name, out var v) ? v : null;
        public override string[][] GetUnknownRequestHeaders()
        {
            var list = new List<string[]>();
            foreach (var h in headers)
                if (GetKnownRequestHeaderIndex(h.Key) < 0) list.Add(new[] { h.Key, h.Value });
            return list.ToArray();
        }
        public override byte[] GetPreloadedEntityBody() => body;
        public override int GetPreloadedEntityBodyLength() => body.Length;
        public override int GetTotalEntityBodyLength() => body.Length;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;

        public override void SendStatus(int statusCode, string statusDescription) => Response.Status = statusCode;
        public override void SendKnownResponseHeader(int index, string value) => AddHeader(GetKnownResponseHeaderName(index), value);
        public override void SendUnknownResponseHeader(string name, string value) => AddHeader(name, value);
        void AddHeader(string name, string value)
            => Response.Headers[name] = Response.Headers.TryGetValue(name, out var old) ? old + ", " + value : value;
        public override void SendResponseFromMemory(byte[] data, int length) => output.Write(data, 0, length);
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var f = File.OpenRead(filename)) SendFromStream(f, offset, length);
        }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        void SendFromStream(Stream s, long offset, long length)
        {
            if (length < 0) length = s.Length - offset;
            s.Seek(offset, SeekOrigin.Begin);
            var buf = new byte[length];
            int n = 0, r;
            while (n < length && (r = s.Read(buf, n, (int)length - n)) > 0) n += r;
            output.Write(buf, 0, n);
        }
        public override void EndOfRequest() { base.EndOfRequest(); done.Set(); }

        public WebResponse Finish(int timeoutMs)
        {
            if (!done.WaitOne(timeoutMs)) throw new TimeoutException("request did not end in " + timeoutMs + " ms");
            Response.Bytes = output.ToArray();
            Response.Body = Encoding.UTF8.GetString(Response.Bytes);
            return Response;
        }
    }

    /// <summary>Lives in the ASP.NET AppDomain that ApplicationHost creates over the web root.</summary>
    public class Host : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;   // live as long as the tests

        public WebResponse Process(string verb, string page, string query, string contentType, byte[] body,
                                   Dictionary<string, string> headers)
        {
            headers = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            if (contentType != null) headers["Content-Type"] = contentType;
            var wr = new TestWorkerRequest(verb, page.TrimStart('/'), query, body, headers);
            HttpRuntime.ProcessRequest(wr);
            return wr.Finish(60000);
        }
    }

    /// <summary>Entry point of the tests: sends requests to the web root through the real ASP.NET pipeline.</summary>
    public static class Web
    {
        static Host host;
        static readonly object gate = new object();

        /// <summary>The web root (001_BRAVONOR/src/BRAVONOR), found by walking up from the test assembly.</summary>
        public static readonly string Root = FindRoot();

        /// <summary>The test project's output folder (xunit runs a shadow copy: ask CodeBase, not Location).</summary>
        static string OutDir => Path.GetDirectoryName(new Uri(typeof(Web).Assembly.CodeBase).LocalPath);

        static string FindRoot()
        {
            var env = Environment.GetEnvironmentVariable("BRAVONOR_WEBROOT");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            for (var d = new DirectoryInfo(OutDir); d != null; d = d.Parent)
            {
                var web = Path.Combine(d.FullName, "001_BRAVONOR", "src", "BRAVONOR");
                if (File.Exists(Path.Combine(web, "Web.config"))) return web;
            }
            throw new DirectoryNotFoundException("web root not found above " + OutDir);
        }

        static Host H
        {
            get
            {
                lock (gate)
                {
                    if (host != null) return host;
                    // The new AppDomain loads Host from the web root's bin/: put this assembly there,
                    // with the xunit assemblies its attributes name (start.sh removes them again).
                    var dir = OutDir;
                    var bin = Path.Combine(Root, "bin");
                    Directory.CreateDirectory(bin);
                    foreach (var f in new[] { "BRAVONOR.Tests.dll", "BRAVONOR.Tests.pdb", "xunit.core.dll", "xunit.abstractions.dll" })
                        CopyIfChanged(Path.Combine(dir, f), Path.Combine(bin, f));
                    host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Root);
                    return host;
                }
            }
        }

        // A change in bin/ restarts a running site's application: copy only what differs.
        static void CopyIfChanged(string from, string to)
        {
            if (!File.Exists(from)) return;
            if (File.Exists(to) && new FileInfo(to).Length == new FileInfo(from).Length
                && System.Linq.Enumerable.SequenceEqual(File.ReadAllBytes(to), File.ReadAllBytes(from))) return;
            File.Copy(from, to, true);
        }

        public static WebResponse Send(string verb, string page, string query = "", string contentType = null,
                                       byte[] body = null, Dictionary<string, string> headers = null)
            => H.Process(verb, page, query, contentType, body, headers);

        public static WebResponse Get(string page, string query = "", Dictionary<string, string> headers = null)
            => Send("GET", page, query, null, null, headers);

        /// <summary>GET that must answer 200: gives the body.</summary>
        public static string GetBody(string page, string query = "")
        {
            var r = Get(page, query);
            Assert.True(r.Status == 200, page + "?" + query + "\n" + r);
            return r.Body;
        }

        /// <summary>POST raw bytes (multipart: build the body and pass its content type with the boundary).</summary>
        public static WebResponse Post(string page, string query, string contentType, byte[] body,
                                       Dictionary<string, string> headers = null)
            => Send("POST", page, query, contentType, body, headers);

        public static WebResponse PostForm(string page, string query, string form)
            => Post(page, query, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(form ?? ""));

        public static WebResponse PostJson(string page, string query, string json)
            => Post(page, query, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json ?? ""));
    }

    /// <summary>
    /// The site's database for test setup and checks: the "MariaDB" connection string of the tests' config
    /// (the site's Web.config) on a plain MySqlConnection, not the code under test (MyEnum.DBDB).
    /// The values of args are bound in order to @p0, @p1, ...
    /// </summary>
    public static class Db
    {
        static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["MariaDB"].ConnectionString;

        /// <summary>The first column of the first row (null without rows, DBNull.Value for a null).</summary>
        public static object Scalar(string sql, params object[] args) => WithCommand(sql, args, command => command.ExecuteScalar());

        public static DataTable Rows(string sql, params object[] args)
            => WithCommand(sql, args, command =>
            {
                var table = new DataTable();
                using (var adapter = new MySqlDataAdapter(command)) adapter.Fill(table);
                return table;
            });

        /// <summary>Statements without rows (insert, update, delete): the number of rows they changed.</summary>
        public static int Execute(string sql, params object[] args) => WithCommand(sql, args, command => command.ExecuteNonQuery());

        static T WithCommand<T>(string sql, object[] args, Func<MySqlCommand, T> use)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@p" + i, args[i]);
                connection.Open();
                return use(command);
            }
        }
    }

    /// <summary>Names that no other test or run uses.</summary>
    public static class Names
    {
        /// <summary>prefix and 10 random hex digits.</summary>
        public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
    }

    /// <summary>The visitor list of the agent console (handle/onlinekf.ashx, viewmsg.ashx?type=0): single-quoted records.</summary>
    public static class VisitorList
    {
        /// <summary>The one record of visitor visitorId in list.</summary>
        public static string Record(string list, string visitorId)
            => list.Split(new[] { "{'Id':" }, StringSplitOptions.None).Single(s => s.Contains("'Vistorid2':'" + visitorId + "'"));
    }
}
