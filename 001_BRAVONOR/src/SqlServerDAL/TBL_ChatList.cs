/*
 * Stores and reads Model.TBL_ChatList records through sp_TBL_ChatList_* stored procedures, keyed
 * by the string Userid rather than a numeric ID, so there is no max-ID step and Add sends the key
 * already on the model. Add writes six fields, while Update sends only Vistorid, Content and
 * RecordState plus Userid. Delete, Exists and GetModel take a Userid alone. Reads go through the
 * private GetModel(DbDataReader) and GetList pair, which also reads Fontcss, a column the write
 * methods don't pass.
 */
using System;
using System.Data;
using Model;
using System.Data.Common;
using System.Collections.Generic;


namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:TBL_ChatList
	/// </summary>
	public class TBL_ChatList : DALHelper
	{

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Model.TBL_ChatList model)
		{
			   
			// Userid comes from the model as given, and no key is generated here. MsgType,
			// RecordState and Chattime are sent as Int32, and Userid, Vistorid and Content as
			// String.
			DbParameter[] parameters = {
									PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.String, model.Userid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid", DbType.String, model.Vistorid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_MsgType", DbType.Int32, model.MsgType),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String, model.Content),
					PowerTalkConsultHelper.CreateInDbParameter("@in_RecordState", DbType.Int32, model.RecordState),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Chattime", DbType.Int32, model.Chattime)					};
			
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_ChatList_Add", parameters);
		}

		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.TBL_ChatList model)
		{
			// Only Vistorid, Content and RecordState are sent as values; MsgType and Chattime are
			// not passed. Userid, placed last, is the key supplied by the caller's model.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid", DbType.AnsiString, model.Vistorid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String, model.Content),
					PowerTalkConsultHelper.CreateInDbParameter("@in_RecordState", DbType.Int32, model.RecordState),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString, model.Userid)					};
						
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_ChatList_Update", parameters);
		}
      
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(string Userid)
		{
			
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString, Userid)			};
			
			// The record is identified by Userid alone, passed as AnsiString.
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_ChatList_Delete", parameters);
		}

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string Userid)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString, Userid)			};
			object obj=PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_TBL_ChatList_Exists",parameters);
		        int cmdresult=PowerTalkConsultHelper.GetInt(obj); 
			// A scalar of 0 or below means no match and gives false, while any positive value,
			// such as 1, gives true.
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
		public Model.TBL_ChatList GetModel(string Userid)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString, Userid)			};
			// Stays null when no row comes back for the given Userid.
			Model.TBL_ChatList model=null;
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_TBL_ChatList_GetModel",parameters))
			{
			
				// If the Userid matches several rows, each overwrites model, so the last row read
				// is returned.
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
		public List<Model.TBL_ChatList> GetList()
		{
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_TBL_ChatList_GetAllList",null))
			{
				// The list is filled completely before the reader is disposed.
				return GetList(dr);
			}
		}

		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			// Counts through the shared helper using the table name "TBL_ChatList" and the
			// caller's condition.
			return PowerTalkConsultHelper.GetCount("TBL_ChatList",condition);
		}
		/// <summary>
		/// 获得分页列表
		/// </summary>
		public List<Model.TBL_ChatList> GetPageList(int pageSize,int pageIndex, string fldSort,bool fldDir,string condition )
		{
			// Paging arguments are handed on unchanged, and the reader is then turned into models
			// by GetList.
			using(DbDataReader dr=PowerTalkConsultHelper.GetPageList("TBL_ChatList",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}

		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private Model.TBL_ChatList GetModel(DbDataReader dr)
		{
			// Reads the current row by column name. Fontcss is read here even though Add and
			// Update never send it, so the result set must include that column.
			Model.TBL_ChatList model=new Model.TBL_ChatList();
			model.Userid=PowerTalkConsultHelper.GetString(dr["Userid"]);
			model.Vistorid=PowerTalkConsultHelper.GetString(dr["Vistorid"]);
			model.MsgType=PowerTalkConsultHelper.GetInt(dr["MsgType"]);
			model.Content=PowerTalkConsultHelper.GetString(dr["Content"]);
			model.Fontcss=PowerTalkConsultHelper.GetString(dr["Fontcss"]);
			model.RecordState=PowerTalkConsultHelper.GetInt(dr["RecordState"]);
			// Chattime comes back through GetInt, matching the Int32 it is written as in Add.
			model.Chattime=PowerTalkConsultHelper.GetInt(dr["Chattime"]);
			return model;
		}
		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private List<Model.TBL_ChatList> GetList(DbDataReader dr)
		{
			List<Model.TBL_ChatList> list= new List<Model.TBL_ChatList>();
			// Loops until Read returns false; zero rows yields an empty list.
			while (dr.Read())
			{
				list.Add(GetModel(dr));
			}
			return list;
		}
	}
}
