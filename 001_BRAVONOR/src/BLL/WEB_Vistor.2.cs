/*
 * Business-layer wrapper for visitor records. Each method checks its arguments and then forwards
 * the call to one SqlServerDAL.WEB_Vistor instance, returning what that data-access object
 * returns. Bad arguments raise a plain Exception with a message before any data access happens.
 */
using SqlServerDAL;
using System;
using System.Collections.Generic;

namespace BLL
{
    /// <summary>
    /// 业务类
    /// </summary>
    public class WEB_Vistor
    {
        /// <summary>
        /// One data-access object per business object. Every method below delegates to it; it is
        /// created with the instance and never replaced.
        /// </summary>
        private readonly SqlServerDAL.WEB_Vistor dal = new SqlServerDAL.WEB_Vistor();

        public WEB_Vistor()
        { }

        #region  OperationMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.WEB_Vistor model)
        {
            // A null entity stops here with an exception, so the data layer never receives null.
            if (model == null) throw new Exception("实体参数不能为空。");

            dal.Add(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Model.WEB_Vistor model)
        {
            if (model == null) throw new Exception("实体参数不能为空。");

            dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(string Vistorid)
        {
            // Null or empty keys are rejected. Any other string, including whitespace, is passed
            // through unchanged.
            if (string.IsNullOrEmpty(Vistorid)) throw new Exception("参数不正确。");

            dal.Delete(Vistorid);
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string Vistorid2)
        {
            if (string.IsNullOrEmpty(Vistorid2)) throw new Exception("参数不正确。");

            return dal.Exists(Vistorid2);
        }

        /// <summary>
        /// 获得一个对象实体
        /// </summary>
        public Model.WEB_Vistor GetModel(string Vistorid)
        {
            if (string.IsNullOrEmpty(Vistorid)) throw new Exception("参数不正确。");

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
        /// 根据条件获得数据条数
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns></returns>
        public int GetCount(string condition)
        {
            // The condition string is passed on as given, with no check for null or empty.
            return dal.GetCount(condition);
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        /// <param name="pageSize">每页数据条数</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="fldSort">排序字段，如果是默认排序，可以填写主键字段。</param>
        /// <param name="fldDir">排序方式：true = 正向 、 false = 反向</param>
        /// <param name="condition">标准的SQL条件语句 (例：WHERE ...)</param>
        /// <returns></returns>
        public List<Model.WEB_Vistor> GetPageList(int pageSize, int pageIndex, string fldSort, bool fldDir, string condition)
        {
            // Both numbers must be 1 or more, and a sort field is required. The condition may be
            // null or empty because it is not checked.
            if (pageSize <= 0) throw new Exception("每页数据条数必须大于0。");
            if (pageIndex <= 0) throw new Exception("页索引必须大于0。");
            if (string.IsNullOrEmpty(fldSort)) throw new Exception("排序字段不能为空。如果是默认排序，可以填写主键字段。");

            return dal.GetPageList(pageSize, pageIndex, fldSort, fldDir, condition);
        }

        #endregion  Method
    }
}
