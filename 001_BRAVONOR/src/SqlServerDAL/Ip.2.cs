/*
 * Data-access class that maps Model.Ip objects (id, IPN1, IPN2, region) to the sp_Ip_* stored
 * procedures through PowerTalkConsultHelper. Writes build DbParameter arrays with
 * CreateInDbParameter. Reads open a DbDataReader inside a using block, and the private
 * GetModel(DbDataReader) and GetList(DbDataReader) helpers turn its rows into models. Counting and
 * paging pass the table name Ip and a caller-supplied condition string to helper methods.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;

namespace SqlServerDAL
{
	public class Ip: DALHelper
	{

        public int Add(Model.Ip model)
        {
            // The id is assigned here, not by the database: the current maximum plus one, so a
            // maximum of 41 gives 42. The new id is also written back onto the passed model.
            model.id = GetMaxId() + 1;
            DbParameter[] parms = 
			{					
				PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, model.id),					
				PowerTalkConsultHelper.CreateInDbParameter("@in_IPN1", DbType.Double, model.IPN1),					
				PowerTalkConsultHelper.CreateInDbParameter("@in_IPN2", DbType.Double, model.IPN2),					
				PowerTalkConsultHelper.CreateInDbParameter("@in_region", DbType.StringFixedLength, model.region)			};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Ip_Add", parms);
        }
        public int Update(Model.Ip model)
        {
            // Every column except id is overwritten; id selects the row.
            DbParameter[] parms = 
			{					
				PowerTalkConsultHelper.CreateInDbParameter("@in_IPN1", DbType.Double, model.IPN1),					
				PowerTalkConsultHelper.CreateInDbParameter("@in_IPN2", DbType.Double, model.IPN2),					
				PowerTalkConsultHelper.CreateInDbParameter("@in_region", DbType.StringFixedLength, model.region),					
				PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, model.id)			};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Ip_Update", parms);
        }
        public int Delete(int id)
        {
            DbParameter[] parms = 
			{					
				PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, id)			};
            return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_Ip_Delete", parms);
        }

        public int GetMaxId()
        {
            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_Ip_GetMaxId", null);
            return PowerTalkConsultHelper.GetInt(obj);
        }
        public Boolean Exists(int id)
		{
            DbParameter[] parms = 
			{					
				PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, id)			};

            object obj = PowerTalkConsultHelper.ExecuteScalar(CommandType.StoredProcedure, "sp_Ip_Exists", parms);
            // Any positive scalar result counts as existing.
            return (PowerTalkConsultHelper.GetInt(obj) > 0);
		}

        public  Model.Ip GetModel(int id)
        {
            DbParameter[] parms = 
			{					
				PowerTalkConsultHelper.CreateInDbParameter("@in_id", DbType.Int32, id)			};

            Model.Ip model = null;

            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_Ip_GetModel", parms))
            {
                // Reads every row, so if several come back the last one wins; with no rows the
                // method returns null.
                while (dr.Read())
                {
                    // Calls the private overload that takes a reader; the argument type decides
                    // which overload runs.
                    model = GetModel(dr);
                }
            }

            return model;
        }

        public List<Model.Ip> GetList()
		{
            using (DbDataReader dr = PowerTalkConsultHelper.ExecuteReader(CommandType.StoredProcedure, "sp_Ip_GetAllList", null))
			{
				// The list is fully built before the using block disposes the reader, so returning
				// from inside the block still hands back complete data.
				List<Model.Ip> res = GetList(dr);
				return res;
			}
		}

        public int GetCount(string condition)
        {
            // The condition string is handed to the helper as text, together with the table name
            // Ip.
            return PowerTalkConsultHelper.GetCount("Ip", condition);
        }

        public List<Model.Ip> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Rows of the requested page, sorted on fldSort, are mapped the same way as in
            // GetList.
            using (DbDataReader dr = PowerTalkConsultHelper.GetPageList("Ip", pageSize, pageIndex, fldSort, fldDir, condition))
            {
                List<Model.Ip> res = GetList(dr);
                return res;
            }
        }

        private Model.Ip GetModel(DbDataReader dr)
        {
            // Each column (id, IPN1, IPN2, region) is looked up by name, so all four must be in
            // the reader's result set.
            return new Model.Ip
            {
                				id = PowerTalkConsultHelper.GetInt(dr["id"]),
				IPN1 = PowerTalkConsultHelper.GetDouble(dr["IPN1"]),
				IPN2 = PowerTalkConsultHelper.GetDouble(dr["IPN2"]),
				region = PowerTalkConsultHelper.GetString(dr["region"])
								

            };
        }

        private List<Model.Ip> GetList(DbDataReader dr)
        {
            List<Model.Ip> res = new List<Model.Ip>();
            // An empty result gives an empty list, never null.
            while (dr.Read())
            {
                res.Add(GetModel(dr));
            }
            return res;
        }
	}
}
