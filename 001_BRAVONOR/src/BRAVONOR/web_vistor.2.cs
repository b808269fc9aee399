/*
 * Holds one web visitor's details as settable properties and offers a comparison that orders two
 * visitors by when they were first seen.
 */
using System;
using System.Web;
using System.Management;
using System.Collections.Concurrent;
using System.Security.Cryptography;
namespace BRAVONOR
{
    public class web_vistor
    {
        public int Id { get; set; }
        public int EnterID { get; set; }
        public int SessionID { get; set; }
        public int Num { get; set; }
        public int WebNum { get; set; }
        public string lastusername { get; set; }
        public string Vistorid { get; set; }
        public string Vistorid2 { get; set; }
        public string Name { get; set; }
        public string Srcurl { get; set; }
        public string Keyword { get; set; }
        public string Userid { get; set; }
        public int State { get; set; }
        public int Type { get; set; }
        public string Time { get; set; }
        public int InputTime { get; set; }
        public int StartTime { get; set; }
        public string HeartTime { get; set; }
        public string Webpage { get; set; }
        public string IP { get; set; }
        public string VistorCity { get; set; }
        public int StartType { get; set; }
        public int EndType { get; set; }
        public int MsgMode { get; set; }
        public string TempMsg { get; set; }
        public string TempMsg1 { get; set; }
        public string content { get; set; }

        public string ie { get; set; }
        public string os { get; set; }
        /// <summary>
        /// Left unset, this stays DateTime.MinValue, so such a visitor sorts ahead of every visitor
        /// with a real time.
        /// </summary>
        public DateTime FirstVistorTime { get; set; }
        /// <summary>
        /// Returns below zero when x was first seen earlier, zero for equal times, and above zero
        /// when later; it ignores the instance it is called on, and a null x or y throws.
        /// </summary>
        public Int32 Compare(web_vistor x, web_vistor y)
        {
            return x.FirstVistorTime.CompareTo(y.FirstVistorTime);
        }
    }

}
