/*
 * Business-layer wrapper around the SQL Server data-access class for chat list history records,
 * keyed by a Sender string. Each public method checks its arguments and, if a check fails, throws
 * a plain Exception with a message. Otherwise it passes the arguments unchanged to the single
 * data-access instance held in a field. The class keeps no other state, and its calls need no
 * particular order.
 */
using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	public class ChatListHistory
	{
		/// <summary>
		/// Created once per instance, and every method delegates to it, so this class adds only
		/// argument checks.
		/// </summary>
		private readonly SqlServerDAL.ChatListHistory dal=new SqlServerDAL.ChatListHistory();
		public ChatListHistory()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.ChatListHistory model)
        {
            if (model == null)
            {
                throw new Exception("实体参数不能为空。");
            }
            dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="model"></param>
        public void Update(Model.ChatListHistory model)
        {
            if (model == null)
            {
                throw new Exception("实体参数不能为空。");
            }
            dal.Update(model);
        }

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(string Sender)
		{
			// Null and empty Sender are both rejected before the store is reached, while
			// whitespace-only text passes.
			if (string.IsNullOrEmpty(Sender))
			{
				throw new Exception("参数不正确。");
			}

			dal.Delete(Sender);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string Sender)
		{
			if (string.IsNullOrEmpty(Sender))
			{
				throw new Exception("参数不正确。");
			}

			return dal.Exists(Sender);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.ChatListHistory GetModel(string Sender)
		{
			if (string.IsNullOrEmpty(Sender))
			{
				throw new Exception("参数不正确。");
			}

			return dal.GetModel(Sender);
		}


		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.ChatListHistory> GetList()
		{
			return dal.GetList();
		}

		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			return dal.GetCount(condition);
		}

		/// <summary>
		/// 获得前几行数据
		/// </summary>
		public List<Model.ChatListHistory> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
		{
			// Page size and index must both be at least 1, so the first page is pageIndex 1, not
			// 0. The condition is not checked and goes through as given.
			if (pageSize <= 0)
			{
				throw new Exception("每页数据条数必须大于0。");
			}

			if (pageIndex <= 0)
			{
				throw new Exception("页索引必须大于0。");
			}

			if (string.IsNullOrEmpty(fldSort))
			{
				throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");
			}

			return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
		}
		#endregion  BasicMethod
	}
}
