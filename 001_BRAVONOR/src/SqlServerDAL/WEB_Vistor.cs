/*
 * Maps WEB_Vistor rows to Model.WEB_Vistor objects through stored procedures run by
 * PowerTalkConsultHelper. Unlike the other data classes, its records are keyed by strings: Delete
 * and GetModel select by Vistorid, while Exists checks Vistorid2. Writes pack model fields into
 * @in_ parameters for ExecuteNonQuery. Reads hand an open DbDataReader to the private
 * GetModel(DbDataReader), once for a single visitor or per row through the private GetList.
 * GetCount and GetPageList share the WEB_Vistor table name and a condition string for paging.
 * There is no GetMaxId here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:WEB_Vistor
	/// </summary>
	public class WEB_Vistor : DALHelper
	{
		#region  添加、更新、删除 
		/// <summary>
		/// 增加一条数据
		/// </summary> 
		public int Add(Model.WEB_Vistor model)
		{
			// Vistorid is not sent, so it is set on the database side. EnterID and Time go as
			// Int32; the remaining fields go as AnsiString.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_EnterID", DbType.Int32,model.EnterID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid2", DbType.AnsiString,model.Vistorid2),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.AnsiString,model.Name),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString,model.Userid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Srcurl", DbType.AnsiString,model.Srcurl),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Keyword", DbType.AnsiString,model.Keyword),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Time", DbType.Int32,model.Time),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Webpage", DbType.AnsiString,model.Webpage),
					PowerTalkConsultHelper.CreateInDbParameter("@in_IP", DbType.AnsiString,model.IP),
					PowerTalkConsultHelper.CreateInDbParameter("@in_VistorCity", DbType.AnsiString,model.VistorCity)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_WEB_Vistor_Add", parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.WEB_Vistor model)
		{
			// Sends eight fields, without Srcurl, Keyword or Vistorid, so Srcurl and Keyword
			// cannot be changed through this method.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_EnterID", DbType.Int32,model.EnterID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid2", DbType.AnsiString,model.Vistorid2),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.AnsiString,model.Name),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString,model.Userid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Time", DbType.AnsiString,model.Time),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Webpage", DbType.AnsiString,model.Webpage),
					PowerTalkConsultHelper.CreateInDbParameter("@in_IP", DbType.AnsiString,model.IP),
					PowerTalkConsultHelper.CreateInDbParameter("@in_VistorCity", DbType.AnsiString,model.VistorCity)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_WEB_Vistor_Update", parameters);
		}
		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(string Vistorid)
		{
			// The key is a string passed as AnsiString; Delete matches on Vistorid, not on
			// Vistorid2.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid", DbType.AnsiString,Vistorid)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_WEB_Vistor_Delete", parameters);
		}
		#endregion
		
		#region 简单查询
		
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string Vistorid2)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid2", DbType.AnsiString,Vistorid2)};
			// Presence is judged on Vistorid2, a different column from the Vistorid used by Delete
			// and GetModel. The result is true only when GetInt of the scalar is above zero.
			object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_WEB_Vistor_Exists",parameters);
			return PowerTalkConsultHelper.GetInt(obj) > 0;
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.WEB_Vistor GetModel(string Vistorid)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid", DbType.AnsiString,Vistorid)};
			// The result is null if no visitor matches. If several rows come back, each overwrites
			// model and the last one is returned.
			Model.WEB_Vistor model = null;
			using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_WEB_Vistor_GetModel",parameters))
			{
				while(dr.Read())
				{
					model = this.GetModel(dr);
				}
				return model;
			}
		}
		
		/// <summary>
		/// 得到一个对象实体，从DataReader。
		/// </summary>
		private Model.WEB_Vistor GetModel(DbDataReader dr)
		{
			// Time is read with GetString and stored as text, while Add sends the model's Time as
			// Int32. Every column named here must be present in the GetModel, GetAllList and
			// paging result sets, or the reader's indexer throws.
			Model.WEB_Vistor model=new Model.WEB_Vistor();
			model.Vistorid = PowerTalkConsultHelper.GetString(dr["Vistorid"]);
			model.EnterID = PowerTalkConsultHelper.GetInt(dr["EnterID"]);
			model.Vistorid2 = PowerTalkConsultHelper.GetString(dr["Vistorid2"]);
			model.Name = PowerTalkConsultHelper.GetString(dr["Name"]);
			model.Userid = PowerTalkConsultHelper.GetString(dr["Userid"]);
			model.Srcurl = PowerTalkConsultHelper.GetString(dr["Srcurl"]);
			model.Keyword = PowerTalkConsultHelper.GetString(dr["Keyword"]);
			model.Time = PowerTalkConsultHelper.GetString(dr["Time"]);
			model.Webpage = PowerTalkConsultHelper.GetString(dr["Webpage"]);
			model.IP = PowerTalkConsultHelper.GetString(dr["IP"]);
			model.VistorCity = PowerTalkConsultHelper.GetString(dr["VistorCity"]);
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.WEB_Vistor> GetList()
		{
			// GetList(dr) reads every row before the using block disposes the reader, so the
			// returned list is complete.
			using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_WEB_Vistor_GetAllList",null))
			{
				return GetList(dr);
			}
		}

		#endregion
		
		
		#region 分页存储过程查询相关方法

		/// <summary>
		/// 当前查询的记录总条数,为返回分页数据方法提供参数
		/// </summary>
		public int GetCount(string condition)
		{
			// Counts WEB_Vistor rows under the condition string that GetPageList also takes. For
			// example, 101 matches at pageSize 20 tell a caller there are 6 pages.
			return PowerTalkConsultHelper.GetCount("WEB_Vistor",condition);
		}

		//分页查询方法
		/// <summary>
		/// 获得当前页的数据为返回分页数据方法提供参数
		/// </summary>
		public List<Model.WEB_Vistor> GetPageList(int pageSize,int pageIndex,string fldSort,bool fldDir,string condition)
		{
			// Rows from the helper's paged reader go through the same GetModel as single fetches,
			// so they need the same columns.
			using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("WEB_Vistor",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}
		#endregion

		#region 私有方法
		/// <summary>
		/// 把DbDataReader里的所有数据转换成 list 类型对象
		/// </summary>
		private List<Model.WEB_Vistor> GetList(DbDataReader dr)
		{
			// The list starts empty, so a reader with no rows returns an empty list rather than
			// null.
			List<Model.WEB_Vistor> list=new List<Model.WEB_Vistor>();
			while(dr.Read())
			{
				list.Add(this.GetModel(dr));
			}
			return list;
		}
		#endregion
		
	}
}
