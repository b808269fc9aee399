/*
 * Business-layer access to Model.Ip records: each method checks its arguments, then hands the call
 * to one SqlServerDAL.Ip instance and returns its result unchanged. A null model, or an id of 0 or
 * below, is rejected with a plain Exception before the data layer is reached. GetList and GetCount
 * pass straight through without checks.
 */
using System;
using System.Collections.Generic;

namespace BLL{
	/// <summary>
	/// ip归属地
	/// </summary>
	public class Ip
	{
		/// <summary>
		/// Created with the BLL object, so each BLL instance has its own data-access instance,
		/// which every method delegates to.
		/// </summary>
		private readonly SqlServerDAL.Ip dal=new SqlServerDAL.Ip();
		public Ip()
		{}
     
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Model.Ip model)
		{
			if(model==null)
				throw new Exception("实体参数不能为空。");			
			dal.Add(model);
		}
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Model.Ip model)
        {
            if (model == null) throw new Exception("实体参数不能为空。");
            dal.Update(model);
        }
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int id)
		{
			// Any id of 0 or below is refused here and never reaches the data layer. Exists and
			// GetModel apply the same check.
			if(id<=0)
				throw new Exception("参数不正确。");
			dal.Delete(id);
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int id)
		{
			if(id<=0)
				throw new Exception("参数不正确。");
			return dal.Exists(id);
		}
		/// <summary>
		/// 得到一个实体对象
		/// </summary>
		public Model.Ip GetModel(int id)
		{
			if(id<=0)
				throw new Exception("参数不正确。");
			return dal.GetModel(id);
		}
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Model.Ip> GetList()
        {
            return dal.GetList();
        }
        /// <summary>
        /// 获得数据条数
        /// </summary>
        public int GetCount(string condition)
        {
            // The condition string is passed on unchecked, including null or empty.
            return dal.GetCount(condition);
        }
        /// <summary>
        /// 分页获取数据
        /// </summary>
        public List<Model.Ip> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // pageIndex counts from 1, so 0 is rejected. fldSort must be non-empty because the
            // data layer pages by that column. fldDir and condition are passed on unchecked.
            if (pageSize <= 0) throw new Exception("每页数据条数必须大于0。");
            if (pageIndex <= 0) throw new Exception("页索引必须大于0。");
            if (string.IsNullOrEmpty(fldSort)) throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");
            return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
        }
	}
}
