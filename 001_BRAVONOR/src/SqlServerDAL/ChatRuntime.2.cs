/*
 * Data access for ChatRuntime rows keyed by Sender. Each public method builds its parameter array,
 * calls a stored procedure or paging helper through PowerTalkConsultHelper, and returns what the
 * helper returns. Reads go through a DbDataReader, which the private GetModel(dr) and GetList(dr)
 * overloads turn into one entity object per row. using blocks dispose each reader once mapping is
 * done.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Model;


namespace SqlServerDAL
{
    /// <summary>
    /// 公共信息
    /// </summary>
    public class ChatRuntime : DALHelper
    {

        #region  BasicMethod
        /// <summary>
        ///  增加一条数据
        /// </summary>
        public int Add(Model.ChatRuntime model)
        {
            // Sender is passed as AnsiString (non-Unicode) and UpdateContent as String (Unicode).
            // The parameter names carry the @in_ prefix.
            DbParameter[] dbParams = new DbParameter[]
            {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender", DbType.AnsiString, model.Sender),
				PowerTalkConsultHelper.CreateInDbParameter("@in_UpdateContent",DbType.String,model.UpdateContent),
			};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatRuntime_Add", dbParams);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public int Update(Model.ChatRuntime model)
        {
            // Same two parameters as Add, listed in the opposite order.
            DbParameter[] dbParams = new DbParameter[]
            {
				PowerTalkConsultHelper.CreateInDbParameter("@in_UpdateContent", DbType.String, model.UpdateContent),
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender",DbType.AnsiString,model.Sender)
			};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatRuntime_Update", dbParams);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public int Delete(string Sender)
        {
            DbParameter[] dbParams = new DbParameter[]
            {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender",DbType.AnsiString,Sender)
			};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_ChatRuntime_Delete", dbParams);
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string Sender)
        {
            DbParameter[] dbParams = new DbParameter[]
            {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender",DbType.AnsiString,Sender)
			};
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_ChatRuntime_Exists", dbParams);
            // GetInt converts the scalar result, and any value of 1 or more counts as existing.
            return (PowerTalkConsultHelper.GetInt(obj) > 0);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Model.ChatRuntime GetModel(string Sender)
        {
            DbParameter[] dbParams = new DbParameter[]
            {
				PowerTalkConsultHelper.CreateInDbParameter("@in_Sender",DbType.AnsiString,Sender)
			};
            Model.ChatRuntime model = null;
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatRuntime_GetModel", dbParams))
            {
                // If the procedure returns several rows, each one replaces the previous and the
                // last is kept. With no rows the result is null.
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Model.ChatRuntime> GetList()
        {
            // No inputs: null is passed instead of a parameter array.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_ChatRuntime_GetAllList", null))
            {
                List<Model.ChatRuntime> list = GetList(dr);
                return list;
            }
        }
        /// <summary>
        /// 根据条件获得数据条数
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns></returns>
        public int GetCount(string condition)
        {
            // Counting goes through the helper with the table name ChatRuntime and the caller's
            // condition unchanged.
            return PowerTalkConsultHelper.GetCount("ChatRuntime", condition);
        }
        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public List<Model.ChatRuntime> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // The helper builds the page query for table ChatRuntime, and the rows come back
            // through a reader mapped by GetList(dr).
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("ChatRuntime", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.ChatRuntime> list = GetList(dr);
                return list;
            }
        }
        #endregion  BasicMethod

        #region 对象实体绑定数据
        /// <summary>
        /// 根据DataReader获得 实体对象
        /// </summary>
        private Model.ChatRuntime GetModel(DbDataReader dr)
        {
            // Reads the Sender and UpdateContent columns from the reader's current row, so the
            // caller must already have called Read.
            Model.ChatRuntime model = new Model.ChatRuntime();
            model.Sender = PowerTalkConsultHelper.GetString(dr["Sender"]);
            model.UpdateContent = PowerTalkConsultHelper.GetString(dr["UpdateContent"]);


            return model;
        }
        /// <summary>
        /// 根据DataReader获得 实体对象列表
        /// </summary>
        private List<Model.ChatRuntime> GetList(DbDataReader dr)
        {
            List<Model.ChatRuntime> list = new List<Model.ChatRuntime>();
            // An empty result gives an empty list, never null.
            while (dr.Read())
            {
                list.Add(GetModel(dr));
            }
            return list;
        }
        #endregion

    }

}
