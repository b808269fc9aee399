/*
 * Data shapes for a response that lists cid and alias pairs: AliasModel holds data_list, and each
 * Data_listItem pairs one cid string with one alias string.
 */
using System.Collections.Generic;

namespace BRAVONOR.entity
{
    /// <summary>
    /// 个推根据cid查询对应Alias参数返回数据
    /// </summary>
  public  class AliasModel
    {
        public List<Data_listItem> data_list { get; set; }
    }
    public class Data_listItem
    {
        /// <summary>
        /// cid列表
        /// </summary>
     
        public string cid { get; set; }
        /// <summary>
        /// Alias_list查询到的Alias数组
        /// </summary>
     
        public string alias { get; set; }
    }
}
