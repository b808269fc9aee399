/*
 * Business-layer wrapper for WEB_Vistor records keyed by a Vistorid string, delegating to a SQL
 * Server data-access object. Add and Update reject a null entity, the keyed methods reject a null
 * or empty key, and GetPageList checks page size, page index and sort field. Each failed check
 * throws a plain Exception before the store is called. GetList and GetCount forward directly.
 */
using System;
using System.Collections.Generic;
using Model;
namespace BLL
{
	public class WEB_Vistor
	{
		/// <summary>
		/// Every method uses this single data-access instance.
		/// </summary>
		private readonly SqlServerDAL.WEB_Vistor dal=new SqlServerDAL.WEB_Vistor();
		public WEB_Vistor()
		{}
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.WEB_Vistor model)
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
        public void Update(Model.WEB_Vistor model)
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
		public void Delete(string Vistorid)
		{
			if (string.IsNullOrEmpty(Vistorid))
			{
				throw new Exception("参数不正确。");
			}

			dal.Delete(Vistorid);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string Vistorid2)
		{
			// Applies the same null-or-empty rule as Delete and GetModel, to the key under the
			// parameter name Vistorid2.
			if (string.IsNullOrEmpty(Vistorid2))
			{
				throw new Exception("参数不正确。");
			}

			return dal.Exists(Vistorid2);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Model.WEB_Vistor GetModel(string Vistorid)
		{
			if (string.IsNullOrEmpty(Vistorid))
			{
				throw new Exception("参数不正确。");
			}

			return dal.GetModel(Vistorid);
		}


		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Model.WEB_Vistor> GetList()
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
		public List<Model.WEB_Vistor> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
		{
			// Page size and index start at 1. For example, pageSize 20 with pageIndex 3 passes and
			// is forwarded with fldSort, fldDir and condition as given.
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
