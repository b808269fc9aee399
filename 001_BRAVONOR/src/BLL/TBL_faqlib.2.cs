/*
 * Business-layer wrapper that holds one SqlServerDAL.TBL_faqlib instance and passes a record-count
 * request, with its condition string, straight to it, returning the count unchanged.
 */
namespace BLL
{
    /// <summary>
    /// TBL_faqlib
    /// </summary>
    public class TBL_faqlib
    {
        private readonly SqlServerDAL.TBL_faqlib dal = new SqlServerDAL.TBL_faqlib();
        public TBL_faqlib()
        { }
   
        #region  BasicMethod


        /// <summary>
        /// 获得最后总记录数
        /// </summary>
        public int GetCount(string condition)
        {
            return dal.GetCount(condition);
        }

    
        #endregion  BasicMethod
    }
}
