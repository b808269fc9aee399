/*
 * Holds one chat record (sender, Reciver, content and an integer state) as a serializable object.
 * Its fields are set one at a time through the properties or all together through the
 * four-argument constructor.
 */
using System;
namespace Model
{
	/// <summary>
	/// ChatListHistory:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
	[Serializable]
	public class ChatListHistory
	{
		public ChatListHistory()
		{}
		#region Model
		private string _sender;
		private string _reciver;
		private string _content;
		private int _state;
		public string Sender
		{
			set{ _sender=value;}
			get{return _sender;}
		}
		public string Reciver
		{
			set{ _reciver=value;}
			get{return _reciver;}
		}
		public string Content
		{
			set{ _content=value;}
			get{return _content;}
		}
		public int State
		{
			set{ _state=value;}
			get{return _state;}
		}
		#endregion Model

		#region 自定义方法
		/// <summary>
		/// Writes the backing fields directly, so the result is the same as setting Sender,
		/// Reciver, Content and State one after another.
		/// </summary>
		public ChatListHistory(
			string sender,string reciver,string content,int state)
		{
			this._sender=sender;
			this._reciver=reciver;
			this._content=content;
			this._state=state;
		}
		#endregion
	}
}
