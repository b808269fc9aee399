/*
 * Shapes an alias-binding payload as a list of items, each pairing a cid string with an alias
 * string.
 */
using System.Collections.Generic;

namespace BRAVONOR.entity
{
    /// <summary>
    /// 别名绑定model
    /// </summary>
    public class AliasModel
    {
        public List<Data_listItem> data_list { get; set; }
    }
    public class Data_listItem
    {
        public string cid { get; set; }
        public string alias { get; set; }
    }
}
