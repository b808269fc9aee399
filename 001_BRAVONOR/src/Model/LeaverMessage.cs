using System;
namespace Model
{
	/// <summary>
	/// LeaverMessage: one row of table LeaverMessage, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class LeaverMessage
	{
		public int ID { get; set; }
		public string Reciver { get; set; }
		public string LeaverName { get; set; }
		public string LeaverTel { get; set; }
		public string LeaverQQ { get; set; }
		public string LeaverContent { get; set; }
	}
}
