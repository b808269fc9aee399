/*
 * Data access that counts TBL_faqlib rows matching a condition string by passing the table name
 * and that condition unchanged to the shared PowerTalkConsultHelper.GetCount routine.
 */
using System.Data.SqlClient;
using System.Data.Common;

namespace SqlServerDAL
{
    /// <summary>
    /// 数据访问类:TBL_faqlib
    /// </summary>
    public class TBL_faqlib:DALHelper
    {


        #region  BasicMethod

        #region  ExtensionMethod

        /// <summary>
        /// 获得总记录数
        /// </summary>
        public int GetCount(string condition)
        {
            return PowerTalkConsultHelper.GetCount("TBL_faqlib", condition);
        }
      
        #endregion  ExtensionMethod
        #endregion  BasicMethod
    }
}
