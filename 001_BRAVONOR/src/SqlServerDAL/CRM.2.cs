/*
 * Data access for CRM records: each public method packs its arguments into a DbParameter array and
 * runs a named stored procedure through PowerTalkConsultHelper. Reads come back as a DbDataReader,
 * which the private GetModel(DbDataReader) and GetList(DbDataReader) overloads turn into Model.CRM
 * objects. Add relies on GetMaxId to pick the new ID before it inserts. GetCount and GetPageList
 * call no procedure; they hand the table name "CRM" and a caller-supplied condition string to the
 * helper. Readers are opened in using blocks and fully copied into models before they are
 * disposed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;

namespace SqlServerDAL
{
    /// <summary>
    /// Keeps no fields of its own; every call goes through PowerTalkConsultHelper.
    /// </summary>
    public class CRM : DALHelper
    {
        public int Add(Model.CRM model)
        {
            model.ID = GetMaxId() + 1;
            // Each value has an explicit type. BZ, XXDZ and TJSJ go as DbType.String (Unicode
            // text), ID, WYID and JLB go as Int32, and the rest go as AnsiString (non-Unicode).
            DbParameter[] parms = {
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
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_JLB", DbType.Int32, model.JLB)
											};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_CRM_Add", parms);
        }

        /// <summary>
        /// Sends every field, with ID placed last instead of first. Nothing here sets model.ID, so
        /// the caller must fill it with the key of the row to change. The other names and DbTypes
        /// mirror Add's list.
        /// </summary>
        public int Update(Model.CRM model)
        {
            DbParameter[] parms = {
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
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, model.ID)
											};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_CRM_Update", parms);
        }

        /// <summary>
        /// Passes only the ID to sp_CRM_Delete and returns the helper's ExecuteNonQuery result.
        /// </summary>
        public int Delete(int ID)
        {
            DbParameter[] parms = {
				PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)
											};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_CRM_Delete", parms);
        }

        /// <summary>
        /// Runs sp_CRM_GetMaxId with no parameters and converts the single scalar through GetInt.
        /// Add adds one to this value to form the next ID.
        /// </summary>
        public int GetMaxId()
        {
            object o = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_CRM_GetMaxId", null);
            return PowerTalkConsultHelper.GetInt(o);
        }

        /// <summary>
        /// Any positive converted scalar counts as a hit: 1 or more gives true, and 0 gives false.
        /// </summary>
        public bool Exists(int ID)
        {
            DbParameter[] parms = {
				PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)
											};
            object o = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_CRM_Exists", parms);
            return (PowerTalkConsultHelper.GetInt(o) > 0);
        }

        /// <summary>
        /// Returns null when the procedure yields no row. The loop reads every row and overwrites
        /// model each time, so if several rows come back, the last one is returned.
        /// </summary>
        public Model.CRM GetModel(int ID)
        {
            DbParameter[] parms = {
                                      PowerTalkConsultHelper.CreateInDbParameter("@in_ID", DbType.Int32, ID)
                                  };
            Model.CRM model = null;
            // The reader is disposed when the using block ends, which happens after the row has
            // been copied into model.
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_CRM_GetModel", parms))
            {
                while (dr.Read())
                {
                    model = GetModel(dr);
                }
                return model;
            }
        }

        /// <summary>
        /// Loads every row from sp_CRM_GetAllList. The list is built completely inside the using
        /// block, so it stays usable after the reader closes.
        /// </summary>
        public List<Model.CRM> GetList()
        {
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_CRM_GetAllList", null))
            {
                List<Model.CRM> list = GetList(dr);
                return list;
            }
        }

        /// <summary>
        /// Passes the table name "CRM" and the caller's condition text to the helper unchanged.
        /// </summary>
        public int GetCount(string condition)
        {
            return PowerTalkConsultHelper.GetCount("CRM", condition);
        }

        /// <summary>
        /// Forwards pageSize, pageIndex, fldSort, fldDir and condition unchanged with the table
        /// name "CRM". This method only maps the rows of the reader the helper returns.
        /// </summary>
        public List<Model.CRM> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("CRM", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.CRM> list = GetList(dr);
                return list;
            }
        }

        /// <summary>
        /// Maps the row the reader is currently on, so call it only after Read has returned true.
        /// Columns are looked up by name, so each name must appear in the result set of every
        /// reader passed here. TJSJ is read with GetDateTime, ID, WYID and JLB go through GetInt,
        /// and the rest go through GetString.
        /// </summary>
        private Model.CRM GetModel(DbDataReader dr)
        {
            Model.CRM model = new Model.CRM
                    {
                        ID = PowerTalkConsultHelper.GetInt(dr["ID"]),
                        XM = PowerTalkConsultHelper.GetString(dr["XM"]),
                        NC = PowerTalkConsultHelper.GetString(dr["NC"]),
                        XB = PowerTalkConsultHelper.GetString(dr["XB"]),
                        GDDH = PowerTalkConsultHelper.GetString(dr["GDDH"]),
                        SJHM = PowerTalkConsultHelper.GetString(dr["SJHM"]),
                        Email = PowerTalkConsultHelper.GetString(dr["Email"]),
                        QQ = PowerTalkConsultHelper.GetString(dr["QQ"]),
                        MSN = PowerTalkConsultHelper.GetString(dr["MSN"]),
                        BZ = PowerTalkConsultHelper.GetString(dr["BZ"]),
                        GS = PowerTalkConsultHelper.GetString(dr["GS"]),
                        DZ = PowerTalkConsultHelper.GetString(dr["DZ"]),
                        WZ = PowerTalkConsultHelper.GetString(dr["WZ"]),
                        FL = PowerTalkConsultHelper.GetString(dr["FL"]),
                        XXDZ = PowerTalkConsultHelper.GetString(dr["XXDZ"]),
                        DLIP = PowerTalkConsultHelper.GetString(dr["DLIP"]),
                        TJSJ = PowerTalkConsultHelper.GetDateTime(dr["TJSJ"]),
                        KFID = PowerTalkConsultHelper.GetString(dr["KFID"]),
                        WYID = PowerTalkConsultHelper.GetInt(dr["WYID"]),
                        ZHJHM = PowerTalkConsultHelper.GetString(dr["ZHJHM"]),
                        JLB = PowerTalkConsultHelper.GetInt(dr["JLB"])
                    };
            return model;
        }

        /// <summary>
        /// Advances the reader until Read returns false and maps each row. An empty result gives an
        /// empty list, not null. Both GetList() and GetPageList use it.
        /// </summary>
        private List<Model.CRM> GetList(DbDataReader dr)
        {
            List<Model.CRM> list = new List<Model.CRM>();
            while (dr.Read())
            {
                list.Add(GetModel(dr));
            }
            return list;
        }
    }
}
