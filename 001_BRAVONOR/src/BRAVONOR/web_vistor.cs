using System;
using System.Web;

namespace BRAVONOR
{
    /// <summary>
    /// One visitor session record. viewmsg serializes only some of these fields and orders the
    /// shared list by FirstVistorTime.
    /// </summary>
    public class web_vistor
    {
        public int Id { get; set; }//Id       
        public int EnterID { get; set; }//企业ID        
        public int SessionID { get; set; }//会话ID       
        public int Num { get; set; }//N 阅读总数       
        public int WebNum { get; set; }//N 受邀次数        
        public string lastusername { get; set; }//Varchar(25) 客户姓名        
        public string Vistorid { get; set; }//访客ID        
        public string Vistorid2 { get; set; }//非缓存访客ID        
        public string Name { get; set; }//Varchar(25) 昵称        
        public string Srcurl { get; set; }//Varchar(255) 访问网页URL        
        public string Keyword { get; set; }//Varchar(100) 搜索关键字        
        public string Userid { get; set; }//Varchar(25) 接待客服工号        
        public int State { get; set; }//N 客服状态        
        public int Type { get; set; }//N 聊天状态        
        /// <summary>
        /// Time and HeartTime are strings, so they do not sort as dates. FirstVistorTime is the
        /// DateTime used for ordering.
        /// </summary>
        public string Time { get; set; }//Varchar(25) 提交时间        
        public int InputTime { get; set; }//N 打字时间        
        public int StartTime { get; set; }//N 开始聊天时间        
        public string HeartTime { get; set; }//Varchar(25) 最后一次心跳时间        
        public string Webpage { get; set; }//Varchar(255) 子网页        
        public string IP { get; set; }//Varchar(20) IP地址        
        public string VistorCity { get; set; }//Varchar(150) 地区        
        public int StartType { get; set; }//N 主动联系方式        
        public int EndType { get; set; }//N 挂断方式        
        public int MsgMode { get; set; }//N 是否留言模式        
        public string TempMsg { get; set; }//Memo 聊天文字信息        
        public string TempMsg1 { get; set; }//Memo TempMsg1        
        public string content { get; set; }
        public string ie { get; set; }
        public string os { get; set; }
        //排序依据
        public DateTime FirstVistorTime { get; set; }
        /// <summary>
        /// This gives ascending order by FirstVistorTime, the reverse of the sort in viewmsg. Both
        /// arguments must be non-null. It uses only its arguments, never this instance.
        /// </summary>
        public int Compare(web_vistor x, web_vistor y)
        {
            return x.FirstVistorTime.CompareTo(y.FirstVistorTime);


        }

    }
}
