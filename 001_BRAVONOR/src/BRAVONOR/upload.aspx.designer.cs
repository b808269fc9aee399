namespace BRAVONOR
{
    public partial class upload
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.HtmlControls.HtmlInputFile uploadFile;

        protected global::System.Web.UI.WebControls.Button btnUpload;
    }
}
