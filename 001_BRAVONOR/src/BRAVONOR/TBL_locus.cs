/*
 * One page-view trail entry; Sendacc adds one per view to AdminPage.locus, keeping the time as
 * text.
 */
namespace BRAVONOR
{
    ///<summary>
    ///轨迹表
    ///</summary>
    public class TBL_locus
    {
        public int Id { get; set; }
        public int EnterID { get; set; }
        public string Vistorid { get; set; }
        public string Actime { get; set; }
        public string Webpage { get; set; }
    }
}
