/*
 * Gives Model.Ip records the same stored-procedure access as CRM: sp_Ip_* procedures for insert,
 * update, delete, max ID, existence and single fetch, plus the shared count and paging helpers
 * keyed by the table name "Ip". Add sets id to GetMaxId() plus one before inserting. Every read
 * turns its rows into models through the private GetModel(DbDataReader) and GetList pair.
 */
using System;
using System.Data;
using Model;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:Ip
	/// </summary>
	public class Ip : DALHelper
	{

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Model.Ip model)
		{
			// id is written back onto the model, so a current maximum of 9 makes this record 10,
			// and the caller sees 10 afterwards.
			model.id=GetMaxId()+1;
			// IPN1 and IPN2 are sent as Double, and region as StringFixedLength rather than the
			// AnsiString used for text in CRM.
			DbParameter[] parameters = {
									PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, model.id),
					PowerTalkConsultHelper.CreateInDbParameter("@in_IPN1", DbType.Double, model.IPN1),
					PowerTalkConsultHelper.CreateInDbParameter("@in_IPN2", DbType.Double, model.IPN2),
					PowerTalkConsultHelper.CreateInDbParameter("@in_region", DbType.StringFixedLength, model.region)					};
			
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Ip_Add", parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.Ip model)
		{
			// id is passed last and is not recomputed, so the value already on the model is the
			// one sent.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_IPN1", DbType.Double, model.IPN1),
					PowerTalkConsultHelper.CreateInDbParameter("@in_IPN2", DbType.Double, model.IPN2),
					PowerTalkConsultHelper.CreateInDbParameter("@in_region", DbType.StringFixedLength, model.region),
					PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, model.id)					};
						
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Ip_Update", parameters);
		}
      
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int id)
		{
			
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, id)			};
			
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Ip_Delete", parameters);
		}
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId()
		{
		    // null means no parameters. GetInt converts the scalar, and Add relies on this value
		    // to pick the next id.
		    object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_Ip_GetMaxId",null);
			return PowerTalkConsultHelper.GetInt(obj);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int id)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, id)			};
			object obj=PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_Ip_Exists",parameters);
		        int cmdresult=PowerTalkConsultHelper.GetInt(obj); 
			// Zero or a negative count means absent: 0 gives false, and any positive count, such
			// as 2, gives true.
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
		public Model.Ip GetModel(int id)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, id)			};
			// Stays null if no row matches. If several rows come back, the loop keeps the last
			// one.
			Model.Ip model=null;
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_Ip_GetModel",parameters))
			{
			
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
		public List<Model.Ip> GetList()
		{
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_Ip_GetAllList",null))
			{
				// The whole list is built before the reader is disposed at the end of the using
				// block.
				return GetList(dr);
			}
		}
		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			return PowerTalkConsultHelper.GetCount("Ip",condition);
		}
		/// <summary>
		/// 获得分页列表
		/// </summary>
		public List<Model.Ip> GetPageList(int pageSize,int pageIndex, string fldSort,bool fldDir,string condition )
		{
			// Table name, page size, page index, sort field, direction and condition go to the
			// shared paging helper unchanged.
			using(DbDataReader dr=PowerTalkConsultHelper.GetPageList("Ip",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}

		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private Model.Ip GetModel(DbDataReader dr)
		{
			Model.Ip model=new Model.Ip();
			model.id=PowerTalkConsultHelper.GetInt(dr["id"]);
			// IPN1 and IPN2 are read through GetDouble, which matches the Double parameters used
			// when writing.
			model.IPN1=PowerTalkConsultHelper.GetDouble(dr["IPN1"]);
			model.IPN2=PowerTalkConsultHelper.GetDouble(dr["IPN2"]);
			model.region=PowerTalkConsultHelper.GetString(dr["region"]);
			return model;
		}
		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private List<Model.Ip> GetList(DbDataReader dr)
		{
			List<Model.Ip> list= new List<Model.Ip>();
			// Reads until the reader is exhausted; no rows gives an empty list.
			while (dr.Read())
			{
				list.Add(GetModel(dr));
			}
			return list;
		}
	}
}
