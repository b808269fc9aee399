/*
 * Checks arguments, then passes each call to one SqlServerDAL.ChatRuntime instance, which does the
 * data work; records are addressed by the Sender string. Bad input is rejected with a plain
 * Exception before the data layer is reached, while GetList and GetCount pass through unchecked.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Model;
using System.Data.Odbc;
namespace BLL
{
	/// <summary>
	/// 业务逻辑类ChatRuntime 的摘要说明。
	/// </summary>
	public class ChatRuntime
	{
		/// <summary>
		/// Every method delegates to this one data-layer object, and the class keeps no other
		/// state.
		/// </summary>
		private readonly SqlServerDAL.ChatRuntime dal=new SqlServerDAL.ChatRuntime();
		public ChatRuntime()
		{}
		#region  BasicMethod

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Model.ChatRuntime model)
		{
            // A null model throws here, so the data layer never receives one.
            if (model == null)
                throw new Exception("实体参数不能为空。");

			dal.Add(model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Model.ChatRuntime model)
		{
            if (model == null)
                throw new Exception("实体参数不能为空。");

			dal.Update(model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(string Sender)
		{
            // Both null and "" are rejected here; Exists and GetModel repeat the same check.
            if (string.IsNullOrEmpty(Sender))
                throw new Exception("参数不正确。");

			dal.Delete(Sender);
		}
        /// <summary>
        /// 判断是否已经存在
        /// </summary>
        public bool Exists(string Sender)
        {
            if (string.IsNullOrEmpty(Sender))
                throw new Exception("参数不正确。");

            return dal.Exists(Sender);
        }
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
        public Model.ChatRuntime GetModel(string Sender)
		{
            if (string.IsNullOrEmpty(Sender))
                throw new Exception("参数不正确。");

			return dal.GetModel(Sender);
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.ChatRuntime> GetList()
		{
			return dal.GetList();
		}

        /// <summary>
        /// 获取总数量
        /// </summary>
        public int GetCount(string condition)
        {
            // condition is not checked, so a null or empty value reaches the data layer unchanged.
            return dal.GetCount(condition);
        }
        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public List<Model.ChatRuntime> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Both paging values must be at least 1, so the first page accepted here is pageIndex
            // 1, not 0.
            if (pageSize <= 0)
                throw new Exception("每页数据条数必须大于0。");

            if (pageIndex <= 0)
                throw new Exception("页索引必须大于0。");

            // A sort column is required even for default ordering; fldDir and condition are passed
            // on without checks.
            if (string.IsNullOrEmpty(fldSort))
                throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");

            return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
        }
		#endregion  BasicMethod
	}
}
