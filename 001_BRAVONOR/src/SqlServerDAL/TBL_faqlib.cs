using Model;
using System.Data.Common;

namespace SqlServerDAL
{
	/// <summary>
	/// 数据访问类:TBL_faqlib
	/// </summary>
	public class TBL_faqlib : DALHelper
	{

		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			// Only record counting is offered here. condition is passed through unchanged.
			return PowerTalkConsultHelper.GetCount("TBL_faqlib",condition);
		}
	}
}
