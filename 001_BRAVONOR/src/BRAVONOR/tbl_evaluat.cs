/*
 * Holds one evaluation record of a session: company, session, visitor and user ids, the rating and
 * advice text, time fields kept as strings, source page and visitor location data, start and end
 * type codes, and a log date with a deletestatus flag.
 */
namespace BRAVONOR
{
   public  class tbl_evaluat
    {
        public int Id { get; set; }
        public int EnterID { get; set; }
        public string SessionID { get; set; }
        public int Num { get; set; }
        public string Vistorid { get; set; }
        public string Userid { get; set; }
        public int Evaluat { get; set; }
        public string Advice { get; set; }
        public string Time { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Srcurl { get; set; }
        public string Webpage { get; set; }
        public string IP { get; set; }
        public string VistorCity { get; set; }
        public int StartType { get; set; }
        public int EndType { get; set; }

        public string LogDate { get; set; }
        public int deletestatus { get; set; }
    }
}
