/*
 * Validates arguments for chat history records keyed by a Sender string, then forwards each call
 * to the matching SqlServerDAL.ChatListHistory method, which does the database work. Bad input is
 * rejected by throwing a plain Exception before the data layer is reached, so callers must catch
 * Exception rather than a specific type.
 */
using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	/// <summary>
	/// ChatListHistory
	/// </summary>
	public class ChatListHistory
	{
		/// <summary>
		/// Each instance creates its own data-access object, and every method here uses it.
		/// </summary>
		private readonly SqlServerDAL.ChatListHistory dal=new SqlServerDAL.ChatListHistory();
		public ChatListHistory()
		{}
		#region  Method

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Model.ChatListHistory model)
		{
          if (model == null)
                throw new Exception("实体参数不能为空。");
			  dal.Add(model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Model.ChatListHistory model)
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
			// A null or empty Sender throws, so Delete, Exists and GetModel never query with a
			// blank key.
			if (string.IsNullOrEmpty(Sender))
                throw new Exception("参数不正确。");
        
  			dal.Delete(Sender);
		}

		/// <summary>
		/// 是否存在该记录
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
		public Model.ChatListHistory GetModel(string Sender)
		{
			if (string.IsNullOrEmpty(Sender))
                throw new Exception("参数不正确。");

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
        /// 获取记录总数
        /// </summary>
        public int GetCount(string condition)
        {
            // The condition string reaches the data layer unchecked; GetList and GetCount do no
            // validation at all.
            return dal.GetCount(condition);
        }
        /// <summary>
        /// 获取分页数据集
        /// </summary>
        public List<Model.ChatListHistory> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // pageSize and pageIndex must both be at least 1, so pageSize 20 with pageIndex 0
            // throws; an empty sort field also throws.
            if (pageSize <= 0)
                throw new Exception("每页数据条数必须大于0。");
            if (pageIndex <= 0)
                throw new Exception("页索引必须大于0。");
            if (string.IsNullOrEmpty(fldSort))
                throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");

            return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
        }


		#endregion  Method
	}
}
