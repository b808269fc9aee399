using System;
namespace Model
{
	/// <summary>
	/// UserList: one row of table UserList, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class UserList
	{
		public int ID { get; set; }
		public string UserName { get; set; }
		public string PassWord { get; set; }
		public string PersonInfo { get; set; }
		public string Company { get; set; }
		public string WebSite { get; set; }
	}
}
