/*
 * Maps the TBL_User table to Model.TBL_User objects by calling stored procedures named
 * sp_TBL_User_* through PowerTalkConsultHelper, while counting and paging use the helper's generic
 * methods with the table name. Writes bind model properties to named input parameters and return
 * the ExecuteNonQuery result. Reads open a data reader, turn each row into a model through the
 * private GetModel(DbDataReader), and collect rows with the private GetList(DbDataReader). Readers
 * are opened in using blocks, so they are disposed once mapping finishes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Model;
using DALHelper;
namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:TBL_User
	/// </summary>
	public class TBL_User:DALHelper.DALHelper
	{	
	
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Model.TBL_User model)
		{
			// Id is not sent, and Rights is bound as DbType.String while the other text fields use
			// AnsiString.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.AnsiString,model.Name),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Password", DbType.AnsiString,model.Password),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Rights", DbType.String,model.Rights),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Department", DbType.AnsiString,model.Department),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Extension", DbType.AnsiString,model.Extension),
			PowerTalkConsultHelper.CreateInDbParameter("@in_State", DbType.AnsiString,model.State)};
			
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure,"sp_TBL_User_Add",parameters);
		}


		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Model.TBL_User model)
		{
			// Id comes last and selects the row to change; State is not among these parameters.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.AnsiString,model.Name),
			PowerTalkConsultHelper.CreateInDbParameter("@in_PassWord", DbType.AnsiString,model.Password),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Rights", DbType.String,model.Rights),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Department", DbType.AnsiString,model.Department),
			PowerTalkConsultHelper.CreateInDbParameter("@in_Extension", DbType.AnsiString,model.Extension),PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,model.Id)};
						
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure,"sp_TBL_User_Update",parameters);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int Id)
		{
			
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,Id)			};
			
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure,"sp_TBL_User_Delete",parameters);
		}
        
		/// <summary>
		/// 得到最大ID
		/// </summary>
        public int GetMaxId()
		{
		    // The procedure takes no parameters, so null is passed; GetInt converts whatever
		    // scalar comes back.
		    object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_TBL_User_GetMaxId",null);
            return PowerTalkConsultHelper.GetInt(obj);
		}

		/// <summary>
		/// 是否存在
		/// </summary>
		public bool Exists(int Id)
		{
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,Id)			};
			
		    object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_TBL_User_Exists",parameters);
            // Exists is true only when the returned value converts to more than zero.
            return (PowerTalkConsultHelper.GetInt(obj) > 0);
		}
		
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.TBL_User GetModel(int Id)
		{
			
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Id", DbType.Int32,Id)			};
			
			// Stays null if no row matches; with several rows, the last one read wins.
			Model.TBL_User model=null;
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure,"sp_TBL_User_GetModel",parameters))
			{
				while (dr.Read())
				{
					model=GetModel(dr);
				}
			}
			return model;			
		}
		
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.TBL_User> GetList()
		{
			
			// The list is fully built before the return leaves the using block and disposes the
			// reader.
			using (DbDataReader dr=PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure,"sp_TBL_User_GetAllList",null))
			{
				List<Model.TBL_User> ls = GetList(dr);
				return ls;
			}			
		}

        /// <summary>
        /// 获取记录总数
        /// </summary>
        public int GetCount(string condition)
        {
            return PowerTalkConsultHelper.GetCount("TBL_User", condition);
        }


        /// <summary>
        /// 获取分页数据集
        /// </summary>
        public List<Model.TBL_User> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {

            // The condition string is passed to the helper as given.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("TBL_User", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.TBL_User> ls = GetList(dr);
                return ls;
            }
        }
        /// <summary>
        /// Reads columns by name, so every procedure whose rows go through this mapper must return
        /// all of these columns.
        /// </summary>
        private Model.TBL_User GetModel(DbDataReader dr)
        {
            Model.TBL_User model = new Model.TBL_User();
            			model.Id=PowerTalkConsultHelper.GetInt(dr["Id"]);
			model.Name=PowerTalkConsultHelper.GetString(dr["Name"]);
			model.Password=PowerTalkConsultHelper.GetString(dr["Password"]);
			model.Rights=PowerTalkConsultHelper.GetString(dr["Rights"]);
			model.Department=PowerTalkConsultHelper.GetString(dr["Department"]);
			model.Extension=PowerTalkConsultHelper.GetString(dr["Extension"]);
			model.State=PowerTalkConsultHelper.GetInt(dr["State"]);
	        return model;
        }

        /// <summary>
        /// Reads until the reader is exhausted; no rows gives an empty list, never null.
        /// </summary>
        private List<Model.TBL_User> GetList(DbDataReader dr)
        {
            List<Model.TBL_User> ls = new List<Model.TBL_User>();
            while (dr.Read())
            {
                ls.Add(GetModel(dr));
            }
            return ls;
        }


    }
}
