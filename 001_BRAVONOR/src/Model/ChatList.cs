using System;
namespace Model
{
	/// <summary>
	/// ChatList: one row of table ChatList, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class ChatList
	{
		public string Sender { get; set; }
		public string Reciver { get; set; }
		public string Content { get; set; }
		public int State { get; set; }
	}
}
