namespace BRAVONOR.entity
{
    public class GeTuiTokenModel
    {
        public string msg { get; set; }
        public int? code { get; set; }
        public AppResultModelDetail data { get; set; }
    }
    public class AppResultModelDetail
    {
        public string expire_time { get; set; }
        public string token { get; set; }
    }

}
