/*
 * Business-layer wrapper for UserList records keyed by an integer ID, with each method delegating
 * to one SQL Server data-access object. Checks run first and throw a plain Exception: a null
 * entity for Add and Update, an ID of 0 or less for Delete, Exists and GetModel, and bad paging
 * arguments for GetPageList. GetList and GetCount forward without checks.
 */
using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	public class UserList
	{
		/// <summary>
		/// Created with the wrapper and used by every method.
		/// </summary>
		private readonly SqlServerDAL.UserList dal=new SqlServerDAL.UserList();
		public UserList()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.UserList model)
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
        public void Update(Model.UserList model)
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
		public void Delete(int ID)
		{
			// An ID of 0 is treated as invalid here, so it never reaches the store.
			if (ID <=0)
			{
				throw new Exception("参数不正确。");
			}

			dal.Delete(ID);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			if (ID <=0)
			{
				throw new Exception("参数不正确。");
			}

			return dal.Exists(ID);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.UserList GetModel(int ID)
		{
			if (ID <=0)
			{
				throw new Exception("参数不正确。");
			}

			return dal.GetModel(ID);
		}


		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.UserList> GetList()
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
		public List<Model.UserList> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
		{
			if (pageSize <= 0)
			{
				throw new Exception("每页数据条数必须大于0。");
			}

			if (pageIndex <= 0)
			{
				throw new Exception("页索引必须大于0。");
			}

			// Only a null or empty fldSort is refused. A non-empty name is forwarded with fldDir
			// and condition unchanged.
			if (string.IsNullOrEmpty(fldSort))
			{
				throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");
			}

			return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
		}
		#endregion  BasicMethod
	}
}
