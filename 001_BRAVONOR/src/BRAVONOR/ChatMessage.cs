/*
 * Holds one chat message record as a plain property bag, where each public property reads and
 * writes its own private field with no checks or conversion.
 */
using System.Web;

namespace BRAVONOR
{
  public class ChatMessage
	{
		#region Model
		/// <summary>
		/// No constructor assigns defaults, so unset int fields read as 0 and unset string fields
		/// as null.
		/// </summary>
		private int _id;
		private int _enterid;
		private string _sessionid;
		private string _userid;
		private int _msgtype;
		private string _content;
		private string _vistorid;
		private string _fontcss;
		private int _recordstate;
		/// <summary>
		/// Both time values are kept as strings, and nothing here parses or validates their format.
		/// </summary>
		private string _chattime;
		private string _logdate;
		public int Id
		{
			set{ _id=value;}
			get{return _id;}
		}
		public int EnterID
		{
			set{ _enterid=value;}
			get{return _enterid;}
		}
		public string SessionID
		{
			set{ _sessionid=value;}
			get{return _sessionid;}
		}
		public string Userid
		{
			set{ _userid=value;}
			get{return _userid;}
		}
		public int MsgType
		{
			set{ _msgtype=value;}
			get{return _msgtype;}
		}
		public string Content
		{
			set{ _content=value;}
			get{return _content;}
		}
		public string Vistorid
		{
			set{ _vistorid=value;}
			get{return _vistorid;}
		}
		public string Fontcss
		{
			set{ _fontcss=value;}
			get{return _fontcss;}
		}
		public int RecordState
		{
			set{ _recordstate=value;}
			get{return _recordstate;}
		}
		public string Chattime
		{
			set{ _chattime=value;}
			get{return _chattime;}
		}
		public string LogDate
		{
			set{ _logdate=value;}
			get{return _logdate;}
		}
		#endregion Model

	}
}
