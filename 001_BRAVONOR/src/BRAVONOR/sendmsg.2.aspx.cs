namespace BRAVONOR
{
    public partial class sendmsg : System.Web.UI.Page
    {
    }
}
