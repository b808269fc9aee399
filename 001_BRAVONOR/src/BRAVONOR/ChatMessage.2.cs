/*
 * Holds one chat message as plain get/set properties over private fields, with no validation or
 * logic. In the document, PoseKfleave fills every property of a new instance and appends it to the
 * shared AdminPage.chatmsg list.
 */
namespace BRAVONOR
{
    public class ChatMessage
    {
        /// <summary>
        /// 实体类TBL_chatMsg
        /// </summary>
        private int _Id;
        private int _EnterID;
        private string _SessionID;
        private string _Userid;
        private int _MsgType;
        private string _Content;
        private string _Vistorid;
        private string _Fontcss;
        private int _RecordState;
        /// <summary>
        /// Times are kept as strings: PoseKfleave stores DateTime.Now.ToString() here and
        /// ToShortDateString() in LogDate, so both follow the server's current culture format.
        /// </summary>
        private string _Chattime;
        private string _LogDate;
        /// <summary>
        /// Id is not unique across the list: PoseKfleave sets it to one more than the count of
        /// messages with the same Vistorid, e.g. 4 when that visitor already has 3.
        /// </summary>
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public int EnterID
        {
            get { return _EnterID; }
            set { _EnterID = value; }
        }
        public string SessionID
        {
            get { return _SessionID; }
            set { _SessionID = value; }
        }
        public string Userid
        {
            get { return _Userid; }
            set { _Userid = value; }
        }
        public int MsgType
        {
            get { return _MsgType; }
            set { _MsgType = value; }
        }
        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }
        public string Vistorid
        {
            get { return _Vistorid; }
            set { _Vistorid = value; }
        }
        public string Fontcss
        {
            get { return _Fontcss; }
            set { _Fontcss = value; }
        }
        public int RecordState
        {
            get { return _RecordState; }
            set { _RecordState = value; }
        }
        public string Chattime
        {
            get { return _Chattime; }
            set { _Chattime = value; }
        }
        public string LogDate
        {
            get { return _LogDate; }
            set { _LogDate = value; }
        }
    }




}
