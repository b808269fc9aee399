using System;
namespace Model
{
	/// <summary>
	/// TBL_Message: one row of table TBL_Message, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class TBL_Message
	{
		public string Vistorid { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
		public string Subject { get; set; }
		public string Content { get; set; }
		public string Phone { get; set; }
		public string Srcurl { get; set; }
		public string Keyword { get; set; }
		public string Userid { get; set; }
		public string Time { get; set; }
		public string Webpage { get; set; }
		public string IP { get; set; }
		public string VistorCity { get; set; }
	}
}
