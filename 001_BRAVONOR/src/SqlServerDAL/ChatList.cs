/*
 * Gives data access for ChatList rows. Each call packs model fields into input parameters and runs
 * a named stored procedure through PowerTalkConsultHelper. Sender is the only input to Delete,
 * Exists and GetModel, and Update sends it along with the other fields. The private
 * GetModel(DbDataReader) mapper converts columns, and GetList(DbDataReader) applies it to every
 * row, so single-record and list reads build objects the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerDAL
{
    /// <summary>
    ///ChatList
    /// </summary>
    public class ChatList : DALHelper
    {

        #region BasicMethod
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Model.ChatList model)
        {
            // Sender and Reciver are sent as AnsiString (non-Unicode), while Content is sent as
            // String, the only Unicode value here. State is passed as given, and SendOneMsg sets
            // it to 0 for new messages.
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  model.Sender),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString,  model.Reciver),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String,  model.Content),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_State", DbType.Int32,  model.State)};
            // Returns the affected-row count that the helper reports for the procedure.
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatList_Add", parms);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public int Update(Model.ChatList model)
        {
            // Sends the same four values as Add, with Sender listed last beside the new Reciver,
            // Content and State values.
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString,  model.Reciver),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String,  model.Content),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_State", DbType.Int32,  model.State),
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  model.Sender)};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatList_Update", parms);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(string Sender)
        {
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  Sender)};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatList_Delete", parms);
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string Sender)
        {
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  Sender)};
            // The scalar is converted with GetInt, and any value above zero counts as an existing
            // record.
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_ChatList_Exists", parms);
            return PowerTalkConsultHelper.GetInt(obj) > 0;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Model.ChatList GetModel(string Sender)
        {
            DbParameter[] parms = {
					            PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString,  Sender)};
            // Stays null when the procedure returns no row. If it returns several rows, the loop
            // below keeps the last one.
            Model.ChatList model = null;
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatList_GetModel", parms))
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
        public List<Model.ChatList> GetList()
        {
            // Passes null for the parameter array, so no parameters are sent to the procedure.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatList_GetAllList", null))
            {
                // The list is built completely before the using block disposes the reader.
                return GetList(dr);
            }
        }

        /// <summary>
        /// 获得数据总行数
        /// </summary>
        public int GetCount(string condition)
        {
            // The table name and the condition text go to the helper unchanged.
            return PowerTalkConsultHelper.GetCount("ChatList", condition);
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public List<Model.ChatList> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Page size, page index, sort field and direction go straight to the helper, which
            // does the paging itself.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("ChatList", pageSize, pageIndex, fldSort, fldDir, condition))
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
        private Model.ChatList GetModel(DbDataReader dr)
        {
            // Columns are read by name and converted with GetString and GetInt, so every procedure
            // that feeds this mapper must return Sender, Reciver, Content and State.
            return new Model.ChatList
            {
                Sender = PowerTalkConsultHelper.GetString(dr["Sender"]),
                Reciver = PowerTalkConsultHelper.GetString(dr["Reciver"]),
                Content = PowerTalkConsultHelper.GetString(dr["Content"]),
                State = PowerTalkConsultHelper.GetInt(dr["State"]),

            };
        }

        /// <summary>
        /// 从DataReader中读取对象实体列表
        /// </summary>
        /// <param name="dr">DataReader</param>
        /// <returns></returns>
        private List<Model.ChatList> GetList(DbDataReader dr)
        {
            // An empty reader gives an empty list rather than null.
            List<Model.ChatList> list = new List<Model.ChatList>();
            while (dr.Read())
            {
                list.Add(GetModel(dr));
            }
            return list;
        }
        #endregion
    }
}
