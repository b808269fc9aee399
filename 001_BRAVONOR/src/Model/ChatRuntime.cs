using System;
namespace Model
{
	/// <summary>
	/// ChatRuntime: one row of table ChatRuntime, as the SqlServerDAL stored procedures read and write it.
	/// </summary>
	[Serializable]
	public class ChatRuntime
	{
		public string Sender { get; set; }
		public string UpdateContent { get; set; }
	}
}
