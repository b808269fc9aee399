/*
 * Provides data access for UserList records through stored procedures named sp_UserList_*, called
 * via PowerTalkConsultHelper. Writes build DbParameter arrays whose names must match the
 * procedures' parameters. Reads get a DbDataReader that the private GetModel and GetList turn into
 * Model.UserList objects. Counting and paging go through the helper's generic table methods, using
 * the table name UserList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Model;
using System.Data.Common;
using System.Data;

namespace SqlServerDAL
{
    public class UserList : DALHelper
    {
        /// <summary>
        /// 增加
        /// </summary>
        public int Add(Model.UserList model)
        {
            // PersonInfo is sent as DbType.String, a Unicode type, while the other text fields use
            // DbType.AnsiString. No ID parameter is passed on insert.
            DbParameter[] parms = new DbParameter[]{
					PowerTalkConsultHelper.CreateInDbParameter("@in_UserName", DbType.AnsiString, model.UserName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PassWord", DbType.AnsiString, model.PassWord),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PersonInfo", DbType.String, model.PersonInfo),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Company", DbType.AnsiString, model.Company),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WebSite", DbType.AnsiString, model.WebSite)	};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_UserList_Add", parms);
        }
        /// <summary>
        /// 修改
        /// </summary>
        public int Update(Model.UserList model)
        {
            // Sends the same five fields as Add, with the model's ID added last as @in_ID.
            DbParameter[] parms = new DbParameter[]
		{				
				
					PowerTalkConsultHelper.CreateInDbParameter("@in_UserName", DbType.AnsiString, model.UserName),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PassWord", DbType.AnsiString, model.PassWord),
					PowerTalkConsultHelper.CreateInDbParameter("@in_PersonInfo", DbType.String, model.PersonInfo),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Company", DbType.AnsiString, model.Company),
					PowerTalkConsultHelper.CreateInDbParameter("@in_WebSite", DbType.AnsiString, model.WebSite),
				 
				PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, model.ID)				};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_UserList_Update", parms);
        }
        /// <summary>
        /// 清除指定的数据
        /// </summary>
        public int Delete(int ID)
        {
            DbParameter[] parms = new DbParameter[]	{
				PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID) };
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_UserList_Delete", parms);
        }
        /// <summary>
        /// 获取最大的ID值
        /// </summary>
        public int GetMaxId()
        {
            // A null parameter array calls the procedure with no arguments, and GetInt converts
            // whatever scalar comes back.
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_UserList_GetMaxId", null);
            return PowerTalkConsultHelper.GetInt(obj);
        }		   
        /// <summary>
        /// 主键是否存在
        /// </summary>
        public bool Exists(int ID)
        {
            DbParameter[] parms = new DbParameter[]{
				PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID) };
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_UserList_Exists", parms);
            // Any value above zero means the ID exists, so several rows with one ID still give
            // true.
            return PowerTalkConsultHelper.GetInt(obj) > 0;
        }
        #region 获取一个实体类
        public Model.UserList GetModel(int ID)
        {
            DbParameter[] parms = new DbParameter[]{
				PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID) };
            Model.UserList model = null;
            // The using block disposes the reader when the method returns, including the return
            // inside the block.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_UserList_GetModel", parms))
            {
                // Reads every row and keeps the last one, so the method returns null when there
                // are no rows.
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }
        #endregion
        /// <summary>
        /// 获取列表
        /// </summary>
        public List<Model.UserList> GetList()
        {
            // The reader is read to its end by GetList before the using block disposes it, so the
            // list is complete when returned.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_UserList_GetAllList", null))
            {
                List<Model.UserList> models = GetList(dr);
                return models;
            }
        }

        public int GetCount(string condition)
        {
            // The condition text goes to the helper unchanged, together with the UserList table
            // name.
            return PowerTalkConsultHelper.GetCount("UserList", condition);
        }

        public List<Model.UserList> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // All paging arguments are passed to the helper unchanged, and the returned reader is
            // read fully before it is disposed.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("UserList", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.UserList> models = GetList(dr);
                return models;
            }
        }

        #region 类转换
        /// <summary>
        /// Expects a reader already positioned on a row. Each column is read by name and converted
        /// through the helper's GetInt or GetString.
        /// </summary>
        private Model.UserList GetModel(DbDataReader dr)
        {
            Model.UserList model = new Model.UserList();
            model.ID = PowerTalkConsultHelper.GetInt(dr["ID"]);
            model.UserName = PowerTalkConsultHelper.GetString(dr["UserName"]);
            model.PassWord = PowerTalkConsultHelper.GetString(dr["PassWord"]);
            model.PersonInfo = PowerTalkConsultHelper.GetString(dr["PersonInfo"]);
            model.Company = PowerTalkConsultHelper.GetString(dr["Company"]);
            model.WebSite = PowerTalkConsultHelper.GetString(dr["WebSite"]);
            return model;
        }
        #endregion
        #region 实体数据转换
        private List<Model.UserList> GetList(DbDataReader dr)
        {
            List<Model.UserList> models = new List<Model.UserList>();
            // Reads until the end of the result, so an empty result gives an empty list, never
            // null.
            while (dr.Read())
            {
                models.Add(GetModel(dr));
            }
            return models;
        }
        #endregion
    }
}
