/*
 * Success payload for the task detail handler: errno plus a list holding one row's id, phone and
 * status, all as strings.
 */
using System.Collections.Generic;
using System.Web;

namespace BRAVONOR.handle.task
{
    public class TaskDetailModel
    {
        public string taskdetailid { get; set; }
        public string phone { get; set; }
        public string state { get; set; }
   
    }

    public class susscssTaskDetailLogModel
    {
        public string errno { get; set; }
        public List<TaskDetailModel> data { get; set; }
    }
   
}
