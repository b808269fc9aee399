namespace BRAVONOR.entity
{
    public class GeTuiUserStatusModel
    {
        public string msg { get; set; }
        public int? code { get; set; }
        public GeTuiUserStatusModelDetail data { get; set; }
    }
    public class GeTuiUserStatusModelDetail
    {
        public string last_login_time { get; set; }
        public string status { get; set; }
    }
}
