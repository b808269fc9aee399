/*
 * Business-layer wrapper for TBL_User records keyed by an integer Id, forwarding to a SQL Server
 * data-access object. Arguments are checked before each call: null entities, Ids below 1, an empty
 * sort field and non-positive paging values all throw a plain Exception. GetList and GetCount
 * forward with no check.
 */
using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	public class TBL_User
	{
		/// <summary>
		/// Each wrapper gets one data-access instance and keeps no other state.
		/// </summary>
		private readonly SqlServerDAL.TBL_User dal=new SqlServerDAL.TBL_User();
		public TBL_User()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.TBL_User model)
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
        public void Update(Model.TBL_User model)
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
		public void Delete(int Id)
		{
			// Zero and negative Ids are both refused, and the same rule applies in Exists and
			// GetModel.
			if (Id <=0)
			{
				throw new Exception("参数不正确。");
			}

			dal.Delete(Id);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int Id)
		{
			if (Id <=0)
			{
				throw new Exception("参数不正确。");
			}

			return dal.Exists(Id);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.TBL_User GetModel(int Id)
		{
			if (Id <=0)
			{
				throw new Exception("参数不正确。");
			}

			return dal.GetModel(Id);
		}


		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.TBL_User> GetList()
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
		public List<Model.TBL_User> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
		{
			// Paging is one-based: pageIndex 1 is the first accepted value, and any pageSize of 1
			// or more is forwarded.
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
