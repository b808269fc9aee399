/*
 * Business-layer wrapper that only inserts TBL_Message records. Add throws a plain Exception on a
 * null entity and otherwise forwards it to the SQL Server data-access object.
 */
using System;
using Model;
namespace BLL
{
	public class TBL_Message
	{
		private readonly SqlServerDAL.TBL_Message dal=new SqlServerDAL.TBL_Message();
		public TBL_Message()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.TBL_Message model)
        {
            if (model == null)
            {
                throw new Exception("实体参数不能为空。");
            }
            dal.Add(model);
        }
		#endregion  BasicMethod
	}
}
