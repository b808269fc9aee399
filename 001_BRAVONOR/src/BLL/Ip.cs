/*
 * Business-layer wrapper for Ip records keyed by an integer id, delegating to a SQL Server
 * data-access object after checking arguments. A null entity, an id below 1, an empty sort field,
 * or a page size or index below 1 throws a plain Exception. Other inputs go to the store
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	public class Ip
	{
		/// <summary>
		/// Every call goes through this one instance.
		/// </summary>
		private readonly SqlServerDAL.Ip dal=new SqlServerDAL.Ip();
		public Ip()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.Ip model)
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
        public void Update(Model.Ip model)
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
		public void Delete(int id)
		{
			// Ids of 0 or less are refused. For example, Delete(0) throws, while Delete(1) reaches
			// the store whether or not such a row exists.
			if (id <=0)
			{
				throw new Exception("参数不正确。");
			}

			dal.Delete(id);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int id)
		{
			if (id <=0)
			{
				throw new Exception("参数不正确。");
			}

			return dal.Exists(id);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.Ip GetModel(int id)
		{
			if (id <=0)
			{
				throw new Exception("参数不正确。");
			}

			return dal.GetModel(id);
		}


		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.Ip> GetList()
		{
			// GetList and GetCount make no checks, and GetCount passes condition as given,
			// including null or empty.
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
		public List<Model.Ip> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
		{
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
