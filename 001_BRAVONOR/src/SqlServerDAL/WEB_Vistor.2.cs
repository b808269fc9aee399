/*
 * Data access for the WEB_Vistor table. Every public method builds its input parameters with
 * PowerTalkConsultHelper.CreateInDbParameter and runs a named stored procedure through the same
 * helper. Read methods pass the reader they get to the private GetList or GetModel(DbDataReader),
 * which turn rows into Model.WEB_Vistor objects. Counting and paging skip the stored procedures
 * and give the helper the table name and a condition string.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using Model;

namespace SqlServerDAL
{
    /// <summary>
    /// 表WEB_Vistor的数据访问层
    /// </summary>
    public class WEB_Vistor : DALHelper
    {
        #region 增、删、改、查方法

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model">实体对象</param>
        public int Add(Model.WEB_Vistor model)
        {
            // The parameter names must match the inputs of sp_WEB_Vistor_Add. Vistorid is not
            // among them, so this call never supplies it, although GetModel later reads it back
            // from the row.
            DbParameter[] parms = { 
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_EnterID",DbType.Int32, model.EnterID),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid2",DbType.AnsiString, model.Vistorid2),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Name",DbType.AnsiString, model.Name),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Userid",DbType.AnsiString, model.Userid),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Srcurl",DbType.AnsiString, model.Srcurl),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Keyword",DbType.AnsiString, model.Keyword),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Time",DbType.Int32, model.Time),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Webpage",DbType.AnsiString, model.Webpage),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_IP",DbType.AnsiString, model.IP),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_VistorCity",DbType.AnsiString, model.VistorCity)
                                  };
            // Returns whatever count ExecuteNonQuery reports for the procedure call.
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_WEB_Vistor_Add", parms);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model">实体对象</param>
        public int Update(Model.WEB_Vistor model)
        {
            // Srcurl and Keyword are not passed here, so this call sends no new values for them.
            DbParameter[] parms = { 
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_EnterID",DbType.Int32,model.EnterID),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid2",DbType.AnsiString, model.Vistorid2),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Name",DbType.AnsiString, model.Name),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Userid",DbType.AnsiString, model.Userid),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Time",DbType.AnsiString, model.Time),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Webpage",DbType.AnsiString, model.Webpage),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_IP",DbType.AnsiString, model.IP),
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_VistorCity",DbType.AnsiString, model.VistorCity)
                                  };
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_WEB_Vistor_Update", parms);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Vistorid">Vistorid</param>
        public int Delete(string Vistorid)
        {
            // Delete and GetModel select by Vistorid, while Exists and both Add and Update use
            // Vistorid2. Callers must pass the matching identifier.
            DbParameter[] parms = { 
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid",DbType.AnsiString,Vistorid)
                                  };
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_WEB_Vistor_Delete", parms);
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string Vistorid2)
        {
            DbParameter[] parms = { 
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid2",DbType.AnsiString,Vistorid2)
                                  };
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_WEB_Vistor_Exists", parms);
            // Any positive value from the procedure counts as existing, so a count of 2 gives true
            // just as 1 does.
            return (PowerTalkConsultHelper.GetInt(obj) > 0);
        }



        /// <summary>
        /// 根据Vistorid得到实体对象
        /// </summary>
        public Model.WEB_Vistor GetModel(string Vistorid)
        {
            DbParameter[] parms = { 
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid",DbType.AnsiString,Vistorid)
                                  };
            // If the procedure returns no row, model stays null and null is returned. If it
            // returns several, each row overwrites the last and the final row wins.
            Model.WEB_Vistor model = null;
            // The using block disposes the reader even when mapping a row throws.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_WEB_Vistor_GetModel", parms))
            {
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }



        /// <summary>
        /// 获取所有信息
        /// </summary>
        /// <returns></returns>
        public List<Model.WEB_Vistor> GetList()
        {
            // A null parameter array is passed, because sp_WEB_Vistor_GetAllList takes no inputs.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_WEB_Vistor_GetAllList", null))
            {
                List<Model.WEB_Vistor> list = GetList(dr);
                return list;
            }
        }


        /// <summary>
        /// 获得记录总数
        /// </summary>
        public int GetCount(string condition)
        {
            // The condition string goes unchanged to the helper, which counts WEB_Vistor rows with
            // it.
            return PowerTalkConsultHelper.GetCount("WEB_Vistor", condition);
        }

        /// <summary>
        /// 获得分页列表
        /// </summary>
        public List<Model.WEB_Vistor> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Paging size, page index, sort field, sort direction and condition are all forwarded
            // to the helper. This class does no paging of its own.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("WEB_Vistor", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.WEB_Vistor> list = GetList(dr);
                return list;
            }
        }

        /// <summary>
        /// 从DbDataReader中得到实体对象
        /// </summary>
        /// <param name="dr">IDataReader</param>
        /// <returns></returns>
        private Model.WEB_Vistor GetModel(DbDataReader dr)
        {
            // Each column is converted through GetString or GetInt. Time is read as a string,
            // while Add sends it as Int32.
            Model.WEB_Vistor model = new Model.WEB_Vistor();
            model.Vistorid = PowerTalkConsultHelper.GetString(dr["Vistorid"]);
            model.EnterID = PowerTalkConsultHelper.GetInt(dr["EnterID"]);
            model.Vistorid2 = PowerTalkConsultHelper.GetString(dr["Vistorid2"]);
            model.Name = PowerTalkConsultHelper.GetString(dr["Name"]);
            model.Userid = PowerTalkConsultHelper.GetString(dr["Userid"]);
            model.Srcurl = PowerTalkConsultHelper.GetString(dr["Srcurl"]);
            model.Keyword = PowerTalkConsultHelper.GetString(dr["Keyword"]);
            model.Time = PowerTalkConsultHelper.GetString(dr["Time"]);
            model.Webpage = PowerTalkConsultHelper.GetString(dr["Webpage"]);
            model.IP = PowerTalkConsultHelper.GetString(dr["IP"]);
            model.VistorCity = PowerTalkConsultHelper.GetString(dr["VistorCity"]);
            return model;
        }

        /// <summary>
        /// Ndatareader转换成List<Model.WEB_Vistor>
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private List<Model.WEB_Vistor> GetList(DbDataReader dr)
        {
            // An empty reader yields an empty list, never null, so callers can iterate the result
            // without a null check.
            List<Model.WEB_Vistor> list = new List<Model.WEB_Vistor>();
            while (dr.Read())
            {
                list.Add(GetModel(dr));
            }
            return list;
        }


        #endregion
    }
}
