using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	/// <summary>
	/// Chat list records, looked up by Userid. Each method checks its input before calling the
	/// store.
	/// </summary>
	public class TBL_ChatList
	{
		/// <summary>
		/// Each instance creates its own data access object.
		/// </summary>
		private readonly SqlServerDAL.TBL_ChatList dal=new SqlServerDAL.TBL_ChatList();
		public TBL_ChatList()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.TBL_ChatList model)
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
        public void Update(Model.TBL_ChatList model)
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
		public void Delete(string Userid)
		{
			// Null and empty Userid are rejected alike.
			if (string.IsNullOrEmpty(Userid))
			{
				throw new Exception("参数不正确。");
			}

			dal.Delete(Userid);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string Userid)
		{
			if (string.IsNullOrEmpty(Userid))
			{
				throw new Exception("参数不正确。");
			}

			return dal.Exists(Userid);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.TBL_ChatList GetModel(string Userid)
		{
			if (string.IsNullOrEmpty(Userid))
			{
				throw new Exception("参数不正确。");
			}

			return dal.GetModel(Userid);
		}


		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.TBL_ChatList> GetList()
		{
			return dal.GetList();
		}

		/// <summary>
		/// 获得记录数
		/// </summary>
		public int GetCount(string condition)
		{
			// The count takes the same kind of condition string as the paged list.
			return dal.GetCount(condition);
		}

		/// <summary>
		/// 获得前几行数据
		/// </summary>
		public List<Model.TBL_ChatList> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
		{
			if (pageSize <= 0)
			{
				throw new Exception("每页数据条数必须大于0。");
			}

			// pageIndex counts from 1, so 0 and negatives are refused.
			if (pageIndex <= 0)
			{
				throw new Exception("页索引必须大于0。");
			}

			if (string.IsNullOrEmpty(fldSort))
			{
				throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");
			}

			// condition is forwarded unchanged, and fldDir is not checked.
			return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
		}
		#endregion  BasicMethod
	}
}
