/*
 * Stores one message by packing the thirteen fields of Model.TBL_Message into input parameters and
 * running the sp_TBL_Message_Add stored procedure through PowerTalkConsultHelper. This class
 * offers only the add path; it has no methods for reading, updating or deleting messages.
 */
using System;
using System.Data;
using System.Data.Common;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:TBL_Message
	/// </summary>
	public class TBL_Message : DALHelper
	{
		#region  添加、更新、删除 
		/// <summary>
		/// 增加一条数据
		/// </summary> 
		public int Add(Model.TBL_Message model)
		{
			// Each @in_ name must match an input the stored procedure declares. Userid and Time
			// are sent as AnsiString and the rest as String, so if a column's type changes, the
			// DbType here has to change with it.
			DbParameter[] parameters = {
					PowerTalkConsultHelper.CreateInDbParameter("@in_Vistorid", DbType.String,model.Vistorid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Name", DbType.String,model.Name),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Email", DbType.String,model.Email),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Subject", DbType.String,model.Subject),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Content", DbType.String,model.Content),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Phone", DbType.String,model.Phone),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Srcurl", DbType.String,model.Srcurl),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Keyword", DbType.String,model.Keyword),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Userid", DbType.AnsiString,model.Userid),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Time", DbType.AnsiString,model.Time),
					PowerTalkConsultHelper.CreateInDbParameter("@in_Webpage", DbType.String,model.Webpage),
					PowerTalkConsultHelper.CreateInDbParameter("@in_IP", DbType.String,model.IP),
					PowerTalkConsultHelper.CreateInDbParameter("@in_VistorCity", DbType.String,model.VistorCity)};
			// Returns whatever the helper's ExecuteNonQuery yields for the procedure call; no key
			// for the new row comes back from this method.
			return PowerTalkConsultHelper.ExecuteNonQuery(CommandType.StoredProcedure, "sp_TBL_Message_Add", parameters);
		}
		#endregion
	}
}
