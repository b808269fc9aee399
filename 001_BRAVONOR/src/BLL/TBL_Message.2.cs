/*
 * Business-layer wrapper that rejects a null message entity with an exception before passing it to
 * the SQL Server data-access class to be added.
 */
using System;
namespace BLL
{
    public class TBL_Message
    {
        private readonly SqlServerDAL.TBL_Message dal = new SqlServerDAL.TBL_Message();
        public TBL_Message()
        { }
        #region  BasicMethod
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.TBL_Message model)
        {
            if (model == null)
                throw new System.Exception("实体参数不能为空。");
            dal.Add(model);
        }
        #endregion
    }
}
