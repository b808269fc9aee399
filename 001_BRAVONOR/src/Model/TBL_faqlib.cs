/*
 * Carries one FAQ entry, its class number, sequence, title and content, as a serializable object
 * that can be filled through properties or the four-argument constructor.
 */
using System;
namespace Model
{
	/// <summary>
	/// TBL_faqlib:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
	[Serializable]
	public class TBL_faqlib
	{
		public TBL_faqlib()
		{}
		#region Model
		private int _ClassID;
		private int _Sequence;
		private string _Title;
		private string _content;
		public int ClassID
		{
			set{ _ClassID=value;}
			get{return _ClassID;}
		}
		public int Sequence
		{
			set{ _Sequence=value;}
			get{return _Sequence;}
		}
		public string Title
		{
			set{ _Title=value;}
			get{return _Title;}
		}
		public string content
		{
			set{ _content=value;}
			get{return _content;}
		}
		#endregion Model

		#region 自定义方法
		/// <summary>
		/// The parameters share their spelling with the private fields, so the this. prefix is what
		/// makes each assignment reach the field.
		/// </summary>
		public TBL_faqlib(
			int ClassID,int Sequence,string Title,string content)
		{
			this._ClassID=ClassID;
			this._Sequence=Sequence;
			this._Title=Title;
			this._content=content;
		}
		#endregion
	}
}
