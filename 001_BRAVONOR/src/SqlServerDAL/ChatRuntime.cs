/*
 * Gives data access for ChatRuntime rows, each holding a Sender and an UpdateContent value. Every
 * public method builds input parameters and runs the matching sp_ChatRuntime_* stored procedure
 * through PowerTalkConsultHelper. Sender is the sole input to Delete, Exists and GetModel.
 * Single-record and list reads share the private GetModel(DbDataReader) mapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerDAL
{
    /// <summary>
    ///ChatRuntime
    /// </summary>
    public class ChatRuntime : DALHelper
    {

        #region BasicMethod
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Model.ChatRuntime model)
        {
            // Sender is sent as non-Unicode AnsiString and UpdateContent as a Unicode String.
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  model.Sender),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_UpdateContent", DbType.String,  model.UpdateContent)};
            // Returns the row count that the helper reports for sp_ChatRuntime_Add.
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatRuntime_Add", parms);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public int Update(Model.ChatRuntime model)
        {
            // UpdateContent comes first and Sender last; only these two values are sent.
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_UpdateContent", DbType.String,  model.UpdateContent),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  model.Sender)};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatRuntime_Update", parms);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(string Sender)
        {
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  Sender)};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatRuntime_Delete", parms);
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string Sender)
        {
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  Sender)};
            // GetInt converts the scalar, and a result above zero counts as an existing record.
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_ChatRuntime_Exists", parms);
            return PowerTalkConsultHelper.GetInt(obj) > 0;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Model.ChatRuntime GetModel(string Sender)
        {
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  Sender)};
            // Returned as null when the procedure yields no row. With several rows, the loop keeps
            // the last.
            Model.ChatRuntime model = null;
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatRuntime_GetModel", parms))
            {
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public List<Model.ChatRuntime> GetList()
        {
            // No parameters are sent here, so null is passed.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatRuntime_GetAllList", null))
            {
                return GetList(dr);
            }
        }

        /// <summary>
        /// 获得数据总行数
        /// </summary>
        public int GetCount(string condition)
        {
            // The table name and the untouched condition text are passed to the helper.
            return PowerTalkConsultHelper.GetCount("ChatRuntime", condition);
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public List<Model.ChatRuntime> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Paging and sorting are done by the helper, and the rows it returns are mapped by
            // GetList.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("ChatRuntime", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                return GetList(dr);
            }
        }

        #endregion  BasicMethod

        #region ExtensionMethod
        /// <summary>
        /// 从DataReader中读取对象实体
        /// </summary>
        /// <param name="dr">DataReader</param>
        /// <returns></returns>
        private Model.ChatRuntime GetModel(DbDataReader dr)
        {
            // Columns are looked up by name, so the procedures must return Sender and
            // UpdateContent.
            return new Model.ChatRuntime
            {
                Sender = PowerTalkConsultHelper.GetString(dr["Sender"]),
                UpdateContent = PowerTalkConsultHelper.GetString(dr["UpdateContent"]),

            };
        }

        /// <summary>
        /// 从DataReader中读取对象实体列表
        /// </summary>
        /// <param name="dr">DataReader</param>
        /// <returns></returns>
        private List<Model.ChatRuntime> GetList(DbDataReader dr)
        {
            // Collects one object per row, and an empty reader yields an empty list.
            List<Model.ChatRuntime> list = new List<Model.ChatRuntime>();
            while (dr.Read())
            {
                list.Add(GetModel(dr));
            }
            return list;
        }
        #endregion
    }
}
