/*
 * Maps TBL_User rows to Model.TBL_User objects and back, with every database call going to a named
 * stored procedure through PowerTalkConsultHelper. Writes build an array of input parameters and
 * run ExecuteNonQuery, and single values come from ExecuteScalar. Row reads open a DbDataReader
 * and hand it to the private GetModel(DbDataReader), either once for a single record or through
 * the private GetList for many. GetCount and GetPageList take the same table name and condition,
 * so a caller can pair a total with the page it shows.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:TBL_User
	/// </summary>
	public class TBL_User : DALHelper
	{
		#region  添加、更新、删除 
		/// <summary>
		/// 增加一条数据
		/// </summary> 
		public int Add(Model.TBL_User model)
		{
			// No Id is sent, so any key the new row receives is assigned on the database side.
			// State is sent here but not by Update.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.AnsiString,model.Name),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Password", DbType.AnsiString,model.Password),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Rights", DbType.String,model.Rights),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Department", DbType.AnsiString,model.Department),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Extension", DbType.AnsiString,model.Extension),
					PowerTalkConsultHelper.CreateInDbParameter("@in_State", DbType.AnsiString,model.State)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_User_Add", parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.TBL_User model)
		{
			// Picks the row by @in_Id and rewrites name, password, rights, department and
			// extension. State is not passed, so calling this method leaves it as it was.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.AnsiString,model.Name),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PassWord", DbType.AnsiString,model.Password),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Rights", DbType.String,model.Rights),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Department", DbType.AnsiString,model.Department),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Extension", DbType.AnsiString,model.Extension),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,model.Id)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_User_Update", parameters);
		}
		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int Id)
		{
			// Only the key is needed, so the caller does not have to load the record before
			// deleting it.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,Id)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_User_Delete", parameters);
		}
		#endregion
		
		#region 简单查询
		
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId()
		{
			// Passes null for the parameter array because this procedure takes no inputs; GetInt
			// turns the returned object into the int result.
			object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_TBL_User_GetMaxId",null);
			return PowerTalkConsultHelper.GetInt(obj);
		}
		
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int Id)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,Id)};
			// The record counts as present only when the scalar read through GetInt is above zero.
			// For example, 1 or any larger count gives true and 0 gives false.
			object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_TBL_User_Exists",parameters);
			return PowerTalkConsultHelper.GetInt(obj) > 0;
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.TBL_User GetModel(int Id)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,Id)};
			// If the procedure returns no row, model stays null and the caller must check for it.
			// If several rows come back, each one overwrites model and the last is returned.
			Model.TBL_User model = null;
			using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_TBL_User_GetModel",parameters))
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
		private Model.TBL_User GetModel(DbDataReader dr)
		{
			// These column names must match the columns returned by the GetModel, GetAllList and
			// paging queries, because asking the reader for a name it lacks makes the indexer
			// throw. Id and State go through GetInt; the text columns go through GetString.
			Model.TBL_User model=new Model.TBL_User();
			model.Id = PowerTalkConsultHelper.GetInt(dr["Id"]);
			model.Name = PowerTalkConsultHelper.GetString(dr["Name"]);
			model.Password = PowerTalkConsultHelper.GetString(dr["Password"]);
			model.Rights = PowerTalkConsultHelper.GetString(dr["Rights"]);
			model.Department = PowerTalkConsultHelper.GetString(dr["Department"]);
			model.Extension = PowerTalkConsultHelper.GetString(dr["Extension"]);
			model.State = PowerTalkConsultHelper.GetInt(dr["State"]);
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.TBL_User> GetList()
		{
			// GetList(dr) reads every row before returning, so the list is complete by the time
			// the using block disposes the reader.
			using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_TBL_User_GetAllList",null))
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
			// Counts TBL_User rows under the same condition string that GetPageList takes. For
			// example, a count of 45 with pageSize 10 tells a caller there are 5 pages.
			return PowerTalkConsultHelper.GetCount("TBL_User",condition);
		}

		//分页查询方法
		/// <summary>
		/// 获得当前页的数据为返回分页数据方法提供参数
		/// </summary>
		public List<Model.TBL_User> GetPageList(int pageSize,int pageIndex,string fldSort,bool fldDir,string condition)
		{
			// The helper pages over TBL_User by pageSize, pageIndex, sort field and the fldDir
			// flag. Each returned row is mapped by the same GetModel used for single reads.
			using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("TBL_User",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}
		#endregion

		#region 私有方法
		/// <summary>
		/// 把DbDataReader里的所有数据转换成 list 类型对象
		/// </summary>
		private List<Model.TBL_User> GetList(DbDataReader dr)
		{
			// The list starts empty, so a reader with no rows yields an empty list rather than
			// null.
			List<Model.TBL_User> list=new List<Model.TBL_User>();
			while(dr.Read())
			{
				list.Add(this.GetModel(dr));
			}
			return list;
		}
		
		#endregion
			
	}
}
