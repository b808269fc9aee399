namespace BRAVONOR
{
    public partial class weibomsg
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
