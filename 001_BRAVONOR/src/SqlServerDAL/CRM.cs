/*
 * Maps Model.CRM objects to and from the database through stored procedures named sp_CRM_*.
 * PowerTalkConsultHelper builds the parameters, runs the commands and converts column values. Add,
 * Update and Delete are non-query calls. Add first asks GetMaxId for the current highest ID and
 * stores that value plus one on the model before inserting. Reads fetch one row by ID, all rows,
 * or a page chosen by table name, sort field, direction and condition, and each read passes its
 * DbDataReader through the private GetList and GetModel(DbDataReader) pair, which copies columns
 * into new models.
 */
using System;
using System.Data;
using Model;
using System.Data.Common;
using System.Collections.Generic;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:CRM
	/// </summary>
	public class CRM : DALHelper
	{

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Model.CRM model)
		{
			// The model is changed in place, so after Add returns the caller can read the assigned
			// ID from it. For example, if sp_CRM_GetMaxId reports 41, the row is inserted with ID
			// 42. The ID must be set before the parameter array below is built, because the array
			// takes model.ID at that moment.
			model.ID=GetMaxId()+1;
			// Each parameter is named after a procedure input, and the DbType given per field
			// decides how the value is sent: BZ, XXDZ and TJSJ go as String, ID, WYID and JLB as
			// Int32, and the other text fields as AnsiString.
			DbParameter[] parameters = {
									PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, model.ID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_XM", DbType.AnsiString, model.XM),
					PowerTalkConsultHelper.CreateInDbParameter("@in_NC", DbType.AnsiString, model.NC),
					PowerTalkConsultHelper.CreateInDbParameter("@in_XB", DbType.AnsiString, model.XB),
					PowerTalkConsultHelper.CreateInDbParameter("@in_GDDH", DbType.AnsiString, model.GDDH),
					PowerTalkConsultHelper.CreateInDbParameter("@in_SJHM", DbType.AnsiString, model.SJHM),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Email", DbType.AnsiString, model.Email),
					PowerTalkConsultHelper.CreateInDbParameter("@in_QQ", DbType.AnsiString, model.QQ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_MSN", DbType.AnsiString, model.MSN),
					PowerTalkConsultHelper.CreateInDbParameter("@in_BZ", DbType.String, model.BZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_GS", DbType.AnsiString, model.GS),
					PowerTalkConsultHelper.CreateInDbParameter("@in_DZ", DbType.AnsiString, model.DZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WZ", DbType.AnsiString, model.WZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_FL", DbType.AnsiString, model.FL),
					PowerTalkConsultHelper.CreateInDbParameter("@in_XXDZ", DbType.String, model.XXDZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_DLIP", DbType.AnsiString, model.DLIP),
					PowerTalkConsultHelper.CreateInDbParameter("@in_TJSJ", DbType.String, model.TJSJ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_KFID", DbType.AnsiString, model.KFID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WYID", DbType.Int32, model.WYID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_ZHJHM", DbType.AnsiString, model.ZHJHM),
					PowerTalkConsultHelper.CreateInDbParameter("@in_JLB", DbType.Int32, model.JLB)					};
			
			// The caller gets back what ExecuteNonQuery reports, not the new ID; the ID is only
			// available on the model.
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_CRM_Add", parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.CRM model)
		{
			// Lists the same fields as Add with ID moved to the end. No ID is computed here, so
			// whatever ID the model already holds is what gets sent.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_XM", DbType.AnsiString, model.XM),
					PowerTalkConsultHelper.CreateInDbParameter("@in_NC", DbType.AnsiString, model.NC),
					PowerTalkConsultHelper.CreateInDbParameter("@in_XB", DbType.AnsiString, model.XB),
					PowerTalkConsultHelper.CreateInDbParameter("@in_GDDH", DbType.AnsiString, model.GDDH),
					PowerTalkConsultHelper.CreateInDbParameter("@in_SJHM", DbType.AnsiString, model.SJHM),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Email", DbType.AnsiString, model.Email),
					PowerTalkConsultHelper.CreateInDbParameter("@in_QQ", DbType.AnsiString, model.QQ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_MSN", DbType.AnsiString, model.MSN),
					PowerTalkConsultHelper.CreateInDbParameter("@in_BZ", DbType.String, model.BZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_GS", DbType.AnsiString, model.GS),
					PowerTalkConsultHelper.CreateInDbParameter("@in_DZ", DbType.AnsiString, model.DZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WZ", DbType.AnsiString, model.WZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_FL", DbType.AnsiString, model.FL),
					PowerTalkConsultHelper.CreateInDbParameter("@in_XXDZ", DbType.String, model.XXDZ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_DLIP", DbType.AnsiString, model.DLIP),
					PowerTalkConsultHelper.CreateInDbParameter("@in_TJSJ", DbType.String, model.TJSJ),
					PowerTalkConsultHelper.CreateInDbParameter("@in_KFID", DbType.AnsiString, model.KFID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WYID", DbType.Int32, model.WYID),
					PowerTalkConsultHelper.CreateInDbParameter("@in_ZHJHM", DbType.AnsiString, model.ZHJHM),
					PowerTalkConsultHelper.CreateInDbParameter("@in_JLB", DbType.Int32, model.JLB),
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, model.ID)					};
						
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_CRM_Update", parameters);
		}
      
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int ID)
		{
			
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)			};
			
			// Only the ID is sent, and the result of ExecuteNonQuery is passed straight back.
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_CRM_Delete", parameters);
		}
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId()
		{
		    // Passes null instead of a parameter array because the procedure is given no inputs.
		    // GetInt converts the returned object to an int, and Add adds one to it.
		    object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_CRM_GetMaxId",null);
			return PowerTalkConsultHelper.GetInt(obj);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)			};
			object obj=PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_CRM_Exists",parameters);
		        int cmdresult=PowerTalkConsultHelper.GetInt(obj); 
			// Any result of zero or below counts as absent: a scalar of 0 gives false, while 1 or
			// 3 gives true.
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
		public Model.CRM GetModel(int ID)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)			};
			// Stays null when the reader returns no rows, so an unknown ID yields null rather than
			// an empty model.
			Model.CRM model=null;
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_CRM_GetModel",parameters))
			{
			
				// If the procedure returns several rows, each one overwrites model, and the last
				// row read is the one returned.
				while (dr.Read())
				{
					model=GetModel(dr);
				}
				// Returning inside the using block still disposes the reader, and by then the
				// model has already been copied out.
				return model;		
			} 
		}
		
		/// <summary>
		/// 获得所有数据列表
		/// </summary>
		public List<Model.CRM> GetList()
		{
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_CRM_GetAllList",null))
			{
				// GetList reads every row before the using block disposes the reader, so the
				// returned objects don't depend on the open reader.
				return GetList(dr);
			}
		}
		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			// Hands the table name "CRM" and the caller's condition text to the shared count
			// helper; no stored procedure is named here.
			return PowerTalkConsultHelper.GetCount("CRM",condition);
		}
		/// <summary>
		/// 获得分页列表
		/// </summary>
		public List<Model.CRM> GetPageList(int pageSize,int pageIndex, string fldSort,bool fldDir,string condition )
		{
			// The paging arguments are passed on unchanged together with the table name, and the
			// reader is turned into a list exactly as in GetList().
			using(DbDataReader dr=PowerTalkConsultHelper.GetPageList("CRM",pageSize,pageIndex,fldSort,fldDir,condition))
			{
				return GetList(dr);
			}
		}

		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private Model.CRM GetModel(DbDataReader dr)
		{
			// Reads the row the reader is currently on, so the caller must have called Read and
			// got true first. Columns are looked up by name, so every named column must be present
			// in the result set.
			Model.CRM model=new Model.CRM();
			model.ID=PowerTalkConsultHelper.GetInt(dr["ID"]);
			model.XM=PowerTalkConsultHelper.GetString(dr["XM"]);
			model.NC=PowerTalkConsultHelper.GetString(dr["NC"]);
			model.XB=PowerTalkConsultHelper.GetString(dr["XB"]);
			model.GDDH=PowerTalkConsultHelper.GetString(dr["GDDH"]);
			model.SJHM=PowerTalkConsultHelper.GetString(dr["SJHM"]);
			model.Email=PowerTalkConsultHelper.GetString(dr["Email"]);
			model.QQ=PowerTalkConsultHelper.GetString(dr["QQ"]);
			model.MSN=PowerTalkConsultHelper.GetString(dr["MSN"]);
			model.BZ=PowerTalkConsultHelper.GetString(dr["BZ"]);
			model.GS=PowerTalkConsultHelper.GetString(dr["GS"]);
			model.DZ=PowerTalkConsultHelper.GetString(dr["DZ"]);
			model.WZ=PowerTalkConsultHelper.GetString(dr["WZ"]);
			model.FL=PowerTalkConsultHelper.GetString(dr["FL"]);
			model.XXDZ=PowerTalkConsultHelper.GetString(dr["XXDZ"]);
			model.DLIP=PowerTalkConsultHelper.GetString(dr["DLIP"]);
			// TJSJ is read back through GetDateTime, while Add and Update send it with
			// DbType.String.
			model.TJSJ=PowerTalkConsultHelper.GetDateTime(dr["TJSJ"]);
			model.KFID=PowerTalkConsultHelper.GetString(dr["KFID"]);
			model.WYID=PowerTalkConsultHelper.GetInt(dr["WYID"]);
			model.ZHJHM=PowerTalkConsultHelper.GetString(dr["ZHJHM"]);
			model.JLB=PowerTalkConsultHelper.GetInt(dr["JLB"]);
			return model;
		}
		
		/// <summary>
		/// 对象实体绑定数据
		/// </summary>
		private List<Model.CRM> GetList(DbDataReader dr)
		{
			List<Model.CRM> list= new List<Model.CRM>();
			// Advances the reader until Read returns false and builds one model per row; an empty
			// result gives an empty list, not null.
			while (dr.Read())
			{
				list.Add(GetModel(dr));
			}
			return list;
		}
	}
}
