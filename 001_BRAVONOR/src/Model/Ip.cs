using System;
namespace Model
{
	/// <summary>
	/// Ip: one row of table Ip, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class Ip
	{
		public int id { get; set; }
		public double IPN1 { get; set; }
		public double IPN2 { get; set; }
		public string region { get; set; }
	}
}
