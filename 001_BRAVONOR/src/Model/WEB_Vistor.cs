using System;
namespace Model
{
	/// <summary>
	/// WEB_Vistor: one row of table WEB_Vistor, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class WEB_Vistor
	{
		public string Vistorid { get; set; }
		public int EnterID { get; set; }
		public string Vistorid2 { get; set; }
		public string Name { get; set; }
		public string Userid { get; set; }
		public string Srcurl { get; set; }
		public string Keyword { get; set; }
		public string Time { get; set; }
		public string Webpage { get; set; }
		public string IP { get; set; }
		public string VistorCity { get; set; }
	}
}
