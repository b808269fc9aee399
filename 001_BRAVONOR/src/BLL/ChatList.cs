using System;
namespace BLL
{
	/// <summary>
	/// Chat messages stored by the SendMsgServer web service.
	/// </summary>
	public class ChatList
	{
		private readonly SqlServerDAL.ChatList dal=new SqlServerDAL.ChatList();

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Model.ChatList model)
        {
            if (model == null)
            {
                throw new Exception("实体参数不能为空。");
            }
            dal.Add(model);
        }
	}
}
