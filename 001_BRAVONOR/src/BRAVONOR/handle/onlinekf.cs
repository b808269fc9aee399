/*
 * Writes nothing in ProcessRequest, so every request gets an empty response, and IsReusable is
 * false, so ASP.NET creates a new handler for each request.
 */
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;

namespace BRAVONOR.handle
{
    /// <summary>
    /// onlinekf 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class onlinekf : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
        }
        

        
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
