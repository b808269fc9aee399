/*
 * Stored-procedure data access for Model.ChatListHistory rows, keyed by the Sender string rather
 * than a numeric ID. Writes and lookups build DbParameter arrays for PowerTalkConsultHelper, and
 * the private GetModel and GetList overloads map reads from a DbDataReader. Add generates no key;
 * it sends Sender exactly as the caller set it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;

namespace SqlServerDAL
{
    public class ChatListHistory : DALHelper
    {
        /// <summary>
        /// Sends all four fields: Content is typed DbType.String, State is Int32, and Sender and
        /// Reciver are AnsiString. Returns ExecuteNonQuery's result for sp_ChatListHistory_Add.
        /// </summary>
        public int Add(Model.ChatListHistory model)
        {
            DbParameter[] parms = {
										PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString, model.Sender),
										PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString, model.Reciver),
										PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String, model.Content),
										PowerTalkConsultHelper.CreateInDbParameter("@in_State", DbType.Int32, model.State)
											};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatListHistory_Add", parms);
        }

        /// <summary>
        /// Sender is listed last. It is the same value that Delete, Exists and GetModel take as
        /// their only argument, and Reciver, Content and State are sent alongside it.
        /// </summary>
        public int Update(Model.ChatListHistory model)
        {
            DbParameter[] parms = {
										PowerTalkConsultHelper.CreateInDbParameter("@in_Reciver", DbType.AnsiString, model.Reciver),
										PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String, model.Content),
										PowerTalkConsultHelper.CreateInDbParameter("@in_State", DbType.Int32, model.State),
										PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString, model.Sender)
											};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatListHistory_Update", parms);
        }

        /// <summary>
        /// Passes only Sender to sp_ChatListHistory_Delete and returns the helper's result.
        /// </summary>
        public int Delete(string Sender)
        {
            DbParameter[] parms = {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString, Sender)
											};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatListHistory_Delete", parms);
        }

        /// <summary>
        /// Returns true when the converted scalar is above zero; for example, 2 gives true and 0
        /// gives false.
        /// </summary>
        public bool Exists(string Sender)
        {
            DbParameter[] parms = {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString, Sender)
											};
            object o = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_ChatListHistory_Exists", parms);
            return (PowerTalkConsultHelper.GetInt(o) > 0);
        }

        /// <summary>
        /// Returns null when the procedure returns no row. With more than one row, the loop leaves
        /// the last one in model.
        /// </summary>
        public Model.ChatListHistory GetModel(string Sender)
        {
            DbParameter[] parms = {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString, Sender)
											};
            Model.ChatListHistory model = null;
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatListHistory_GetModel", parms))
            {
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }

        /// <summary>
        /// Reads all rows into a list before the using block disposes the reader.
        /// </summary>
        public List<Model.ChatListHistory> GetList()
        {
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatListHistory_GetAllList", null))
            {
                List<Model.ChatListHistory> list = GetList(dr);
                return list;
            }
        }

        /// <summary>
        /// Hands the table name "ChatListHistory" and the caller's condition to the helper
        /// unchanged.
        /// </summary>
        public int GetCount(string condition)
        {
            return PowerTalkConsultHelper.GetCount("ChatListHistory", condition);
        }

        /// <summary>
        /// Forwards the paging and sort arguments unchanged and only maps the rows of the returned
        /// reader.
        /// </summary>
        public List<Model.ChatListHistory> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("ChatListHistory", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.ChatListHistory> list = GetList(dr);
                return list;
            }
        }

        /// <summary>
        /// Maps the current row by column name: Sender, Reciver and Content go through GetString,
        /// and State goes through GetInt. The reader must already be positioned on a row.
        /// </summary>
        private Model.ChatListHistory GetModel(DbDataReader dr)
        {
            Model.ChatListHistory model = new Model.ChatListHistory
                    {
                        Sender = PowerTalkConsultHelper.GetString(dr["Sender"]),
                        Reciver = PowerTalkConsultHelper.GetString(dr["Reciver"]),
                        Content = PowerTalkConsultHelper.GetString(dr["Content"]),
                        State = PowerTalkConsultHelper.GetInt(dr["State"])
                    };
            return model;
        }

        /// <summary>
        /// Returns an empty list when the first Read fails. Both public list methods use it.
        /// </summary>
        private List<Model.ChatListHistory> GetList(DbDataReader dr)
        {
            List<Model.ChatListHistory> list = new List<Model.ChatListHistory>();
            while (dr.Read())
            {
                list.Add(GetModel(dr));
            }
            return list;
        }
    }
}
