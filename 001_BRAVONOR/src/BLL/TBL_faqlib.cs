/*
 * Business-layer wrapper exposing only a record count for TBL_faqlib, with condition forwarded to
 * the data-access object unchecked.
 */
using Model;
namespace BLL
{
	public class TBL_faqlib
	{
		private readonly SqlServerDAL.TBL_faqlib dal=new SqlServerDAL.TBL_faqlib();
		public TBL_faqlib()
		{}
        #region  BasicMethod

		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			return dal.GetCount(condition);
		}

		#endregion  BasicMethod
	}
}
