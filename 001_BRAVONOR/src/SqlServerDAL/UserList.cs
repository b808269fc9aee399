/*
 * Maps UserList rows to Model.UserList objects through PowerTalkConsultHelper, with one stored
 * procedure per operation: add, update, delete, max id, existence, single fetch and full list.
 * Writes build @in_ parameters and call ExecuteNonQuery. Reads pass an open DbDataReader to the
 * private GetModel(DbDataReader), directly for one record or through the private GetList for many.
 * The paging pair GetCount and GetPageList work on the UserList table with a shared condition
 * string.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:UserList
	/// </summary>
	public class UserList : DALHelper
	{
		#region  添加、更新、删除 
		/// <summary>
		/// 增加一条数据
		/// </summary> 
		public int Add(Model.UserList model)
		{
			// ID is not among the inputs, so the key comes from the database side and is not
			// returned here. PersonInfo goes as String and the other text fields as AnsiString.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_UserName", DbType.AnsiString,model.UserName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PassWord", DbType.AnsiString,model.PassWord),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PersonInfo", DbType.String,model.PersonInfo),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Company", DbType.AnsiString,model.Company),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WebSite", DbType.AnsiString,model.WebSite)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_UserList_Add", parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.UserList model)
		{
			// Sends the same five fields as Add, plus @in_ID to pick the row, so every editable
			// column is overwritten on each call.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_UserName", DbType.AnsiString,model.UserName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PassWord", DbType.AnsiString,model.PassWord),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PersonInfo", DbType.String,model.PersonInfo),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Company", DbType.AnsiString,model.Company),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WebSite", DbType.AnsiString,model.WebSite),
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,model.ID)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_UserList_Update", parameters);
		}
		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int ID)
		{
			// Deletes by ID alone; the result is the helper's ExecuteNonQuery value.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,ID)};
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_UserList_Delete", parameters);
		}
		#endregion
		
		#region 简单查询
		
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId()
		{
			// The procedure takes no inputs, hence the null parameter array; the scalar is
			// converted to int by GetInt.
			object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_UserList_GetMaxId",null);
			return PowerTalkConsultHelper.GetInt(obj);
		}
		
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,ID)};
			// True only when GetInt of the scalar is above zero, so a result of 0 reads as absent
			// and 1 or more as present.
			object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_UserList_Exists",parameters);
			return PowerTalkConsultHelper.GetInt(obj) > 0;
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.UserList GetModel(int ID)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32,ID)};
			// Stays null when no row matches, which callers must handle. With more than one row,
			// the last row read is the one returned.
			Model.UserList model = null;
			using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_UserList_GetModel",parameters))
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
		private Model.UserList GetModel(DbDataReader dr)
		{
			// The reader must expose ID, UserName, PassWord, PersonInfo, Company and WebSite,
			// because a missing name makes its indexer throw. The full-list and paging queries
			// feed this method too, so their result sets need the same columns.
			Model.UserList model=new Model.UserList();
			model.ID = PowerTalkConsultHelper.GetInt(dr["ID"]);
			model.UserName = PowerTalkConsultHelper.GetString(dr["UserName"]);
			model.PassWord = PowerTalkConsultHelper.GetString(dr["PassWord"]);
			model.PersonInfo = PowerTalkConsultHelper.GetString(dr["PersonInfo"]);
			model.Company = PowerTalkConsultHelper.GetString(dr["Company"]);
			model.WebSite = PowerTalkConsultHelper.GetString(dr["WebSite"]);
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.UserList> GetList()
		{
			// The list is filled in full before the using block disposes the reader, so returning
			// from inside the block is safe for the caller.
			using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_UserList_GetAllList",null))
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
			// Uses the same table name and condition as GetPageList. For example, 23 matching rows
			// with pageSize 10 give a caller 3 pages, the last holding 3 rows.
			return PowerTalkConsultHelper.GetCount("UserList",condition);
		}

		//分页查询方法
		/// <summary>
		/// 获得当前页的数据为返回分页数据方法提供参数
		/// </summary>
		public List<Model.UserList> GetPageList(int pageSize,int pageIndex,string fldSort,bool fldDir,string condition)
		{
			// Paging, sorting and filtering are left to the helper; this method only maps the rows
			// it returns.
			using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("UserList",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}
		#endregion

		#region 私有方法
		/// <summary>
		/// 把DbDataReader里的所有数据转换成 list 类型对象
		/// </summary>
		private List<Model.UserList> GetList(DbDataReader dr)
		{
			// A reader with no rows produces an empty list, never null.
			List<Model.UserList> list=new List<Model.UserList>();
			while(dr.Read())
			{
				list.Add(this.GetModel(dr));
			}
			return list;
		}
		
		#endregion
			
	}
}
