/*
 * Handles Model.LeaverMessage rows through sp_LeaverMessage_* stored procedures and the shared
 * count and paging helpers keyed by "LeaverMessage". Unlike CRM and Ip, Add sends no ID, only the
 * five message fields, so this code never sets the model's ID on insert. GetMaxId exists but Add
 * does not call it. Update, Delete, Exists and GetModel all find a row by ID, and every read goes
 * through the private GetModel(DbDataReader) and GetList pair.
 */
using System;
using System.Data;
using Model;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:LeaverMessage
	/// </summary>
	public class LeaverMessage : DALHelper
	{

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Model.LeaverMessage model)
		{
			   
			// There is no ID parameter and no GetMaxId call here, so model.ID is neither sent nor
			// updated by Add. A caller that needs the new row's ID has to read it back some other
			// way.
			DbParameter[] parameters = {
									PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString, model.Reciver),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverName", DbType.AnsiString, model.LeaverName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverTel", DbType.AnsiString, model.LeaverTel),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverQQ", DbType.AnsiString, model.LeaverQQ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverContent", DbType.String, model.LeaverContent)					};
			
			// Returns only what ExecuteNonQuery reports about the insert.
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_LeaverMessage_Add", parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.LeaverMessage model)
		{
			// The same five fields as Add plus ID at the end. ID comes from the model, so it
			// should hold a value loaded earlier, for example through GetModel, since Add never
			// fills it in.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString, model.Reciver),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverName", DbType.AnsiString, model.LeaverName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverTel", DbType.AnsiString, model.LeaverTel),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverQQ", DbType.AnsiString, model.LeaverQQ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_LeaverContent", DbType.String, model.LeaverContent),
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, model.ID)					};
						
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_LeaverMessage_Update", parameters);
		}
      
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int ID)
		{
			
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)			};
			
			// The row is chosen by ID alone, and the result of ExecuteNonQuery is passed back
			// unchanged.
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_LeaverMessage_Delete", parameters);
		}
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId()
		{
		    // Kept for callers that want the highest ID; Add in this class does not use it.
		    object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_LeaverMessage_GetMaxId",null);
			return PowerTalkConsultHelper.GetInt(obj);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)			};
			object obj=PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_LeaverMessage_Exists",parameters);
		        int cmdresult=PowerTalkConsultHelper.GetInt(obj); 
			// The same rule as the other classes: a scalar of 0 or less gives false, and 1 or more
			// gives true.
			if (cmdresult <= 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.LeaverMessage GetModel(int ID)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)			};
			// Remains null if the ID matches nothing, so callers must handle a null result.
			Model.LeaverMessage model=null;
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_LeaverMessage_GetModel",parameters))
			{
			
				// Each row read replaces model, so if the procedure yields more than one row, the
				// last one wins.
				while (dr.Read())
				{
					model=GetModel(dr);
				}
				return model;		
			} 
		}
		
		/// <summary>
		/// 获得所有数据列表
		/// </summary>
		public List<Model.LeaverMessage> GetList()
		{
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_LeaverMessage_GetAllList",null))
			{
				// Every row is copied into the list before the using block closes the reader.
				return GetList(dr);
			}
		}
		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			// Counts rows through the shared helper with the table name "LeaverMessage" and the
			// caller's condition text.
			return PowerTalkConsultHelper.GetCount("LeaverMessage",condition);
		}
		/// <summary>
		/// 获得分页列表
		/// </summary>
		public List<Model.LeaverMessage> GetPageList(int pageSize,int pageIndex, string fldSort,bool fldDir,string condition )
		{
			// Paging arguments pass through untouched, and GetList converts the reader into
			// models.
			using(DbDataReader dr=PowerTalkConsultHelper.GetPageList("LeaverMessage",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}

		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private Model.LeaverMessage GetModel(DbDataReader dr)
		{
			// ID is read last here, but because columns are looked up by name, the order of these
			// assignments has no effect.
			Model.LeaverMessage model=new Model.LeaverMessage();
			model.Reciver=PowerTalkConsultHelper.GetString(dr["Reciver"]);
			model.LeaverName=PowerTalkConsultHelper.GetString(dr["LeaverName"]);
			model.LeaverTel=PowerTalkConsultHelper.GetString(dr["LeaverTel"]);
			model.LeaverQQ=PowerTalkConsultHelper.GetString(dr["LeaverQQ"]);
			model.LeaverContent=PowerTalkConsultHelper.GetString(dr["LeaverContent"]);
			model.ID=PowerTalkConsultHelper.GetInt(dr["ID"]);
			return model;
		}
		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private List<Model.LeaverMessage> GetList(DbDataReader dr)
		{
			List<Model.LeaverMessage> list= new List<Model.LeaverMessage>();
			// An empty result set produces an empty list, never null.
			while (dr.Read())
			{
				list.Add(GetModel(dr));
			}
			return list;
		}
	}
}
