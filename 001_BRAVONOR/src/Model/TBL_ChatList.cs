using System;
namespace Model
{
	/// <summary>
	/// TBL_ChatList: one row of table TBL_ChatList, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class TBL_ChatList
	{
		public string Userid { get; set; }
		public string Vistorid { get; set; }
		public int MsgType { get; set; }
		public string Content { get; set; }
		public int RecordState { get; set; }
		public int Chattime { get; set; }
		public string Fontcss { get; set; }
	}
}
