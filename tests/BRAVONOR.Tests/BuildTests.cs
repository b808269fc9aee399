/*
 * Integration tests that run against the database and the web site. They check that MyEnum.DBDB
 * binds Odbc '?' markers by position and named markers by name, and that BLL.ChatList.Add stores a
 * row. They also check that GB2312 text survives MyCode's ISO-8859 conversions through the
 * database, and that vote.aspx rates the later of two matching evaluation rows. Each test finds
 * its own rows by a sender or visitor string built with Unique.
 */
using System.Data;
using System.Data.Odbc;
using MySql.Data.MySqlClient;
using Xunit;
using static BRAVONOR.Tests.Names;

namespace BRAVONOR.Tests
{
    /// <summary>The database helpers, the text conversions and vote.aspx.</summary>
    public class BuildTests
    {
        [Fact]
        public void DBHelperBindsPositionalOdbcAndNamedMySqlParameters()
        {
            string sender = Unique("s");
            // '?' inside a quoted literal is text, not a marker.
            int n = MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into ChatList(Sender,Reciver,Content,State) values(?,?,'why?',?)",
                new OdbcParameter("a", sender), new OdbcParameter("a", "r1"), new OdbcParameter("a", 3));
            // One row was written. The three Odbc values filled the three unquoted '?' markers in
            // order, so the fixed 'why?' literal went into Content.
            Assert.Equal(1, n);
            // The row is read back with a MySqlParameter named '@Sender', so one test covers both
            // parameter types.
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Reciver,Content,State from ChatList where Sender=@Sender",
                new MySqlParameter("@Sender", sender));
            Assert.Equal("r1", ds.Tables[0].Rows[0]["Reciver"]);
            Assert.Equal("why?", ds.Tables[0].Rows[0]["Content"]);
            // Odbc names without '@' bind to @name markers, and a name may be used twice.
            Assert.Equal(3, System.Convert.ToInt32(MyEnum.DBDB.ExecuteScalar(CommandType.Text,
                "select State from ChatList where Sender=@s and Sender=@s", new OdbcParameter("s", sender))));
            // With no matching row, ExecuteScalar answers null rather than DBNull.
            Assert.Null(MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select State from ChatList where Sender=@s", new MySqlParameter("@s", Unique("none"))));
            // GetCount takes a table name and a where-clause text, and the sender is quoted into
            // that text directly.
            Assert.Equal(1, MyEnum.DBDB.GetCount("ChatList", "Sender='" + sender + "'"));
        }

        [Fact]
        public void ChatListAddRunsTheStoredProcedure()
        {
            string sender = Unique("p");
            // Add is checked only by its effect: the row is read back with a plain '?' query.
            new BLL.ChatList().Add(new Model.ChatList { Sender = sender, Reciver = "kf1", Content = "你好", State = 0 });
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Reciver,Content from ChatList where Sender=?", new OdbcParameter("x", sender));
            Assert.Equal("kf1", ds.Tables[0].Rows[0]["Reciver"]);
            Assert.Equal("你好", ds.Tables[0].Rows[0]["Content"]);
        }

        [Fact]
        public void Gb2312TextRoundTripsThroughIso8859AndTheDatabase()
        {
            string text = "宋体|14|#0000FF 客服";
            string stored = MyCode.gb2312_iso8859(text);
            // The stored string holds one char per GB2312 byte, so the first Chinese character
            // takes two chars, each below 0x100.
            Assert.Equal(new[] { (char)0xCB, (char)0xCE }, stored.Substring(0, 2).ToCharArray());   // 宋 in GB2312
            string sender = Unique("g");
            MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into ChatList(Sender,Content,State) values(@s,@c,0)",
                new MySqlParameter("@s", sender), new MySqlParameter("@c", stored));
            object back = MyEnum.DBDB.ExecuteScalar(CommandType.Text, "select Content from ChatList where Sender=@s", new MySqlParameter("@s", sender));
            // The round trip holds only if the column gives back those byte-valued chars
            // unchanged.
            Assert.Equal(text, MyCode.iso8859_gb2312(back.ToString()));
        }

        [Fact]
        public void VoteRatesTheNewestConversationOfVisitorAndAgent()
        {
            string guest = Unique("v");
            // Two identical unrated rows for the same visitor and agent a1. vote.aspx must rate
            // only the later one.
            for (int i = 0; i < 2; i++)
                MyEnum.DBDB.ExecuteNonQuery(CommandType.Text, "insert into TBL_evaluat(EnterID,Vistorid,Userid,Evaluat) values(1,@v,'a1',0)", new MySqlParameter("@v", guest));
            var r = Web.Get("vote.aspx", "vote=5&note=" + System.Uri.EscapeDataString("很好") + "&guest_id=" + guest + "&kfname=a1");
            Assert.True(r.Status == 200, r.ToString());
            DataSet ds = MyEnum.DBDB.ExecuteQuery(CommandType.Text, "select Evaluat,Advice,Time from TBL_evaluat where Vistorid=@v order by id", new MySqlParameter("@v", guest));
            // Rows are ordered by id. The first row stays at 0, and the second takes vote 5, the
            // note and a non-null time.
            Assert.Equal(0, ds.Tables[0].Rows[0]["Evaluat"]);
            Assert.Equal(5, ds.Tables[0].Rows[1]["Evaluat"]);
            Assert.Equal("很好", ds.Tables[0].Rows[1]["Advice"]);
            Assert.NotEqual(System.DBNull.Value, ds.Tables[0].Rows[1]["Time"]);
        }
    }
}
