using System;
namespace Model
{
	/// <summary>
	/// CRM: one row of table CRM, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class CRM
	{
		public int ID { get; set; }
		public string XM { get; set; }
		public string NC { get; set; }
		public string XB { get; set; }
		public string GDDH { get; set; }
		public string SJHM { get; set; }
		public string Email { get; set; }
		public string QQ { get; set; }
		public string MSN { get; set; }
		public string BZ { get; set; }
		public string GS { get; set; }
		public string DZ { get; set; }
		public string WZ { get; set; }
		public string FL { get; set; }
		public string XXDZ { get; set; }
		public DateTime TJSJ { get; set; }
		public string DLIP { get; set; }
		public string KFID { get; set; }
		public int WYID { get; set; }
		public string ZHJHM { get; set; }
		public int JLB { get; set; }
	}
}
