namespace BRAVONOR
{
    public partial class client_Chat
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl kh_gid;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl res_leaveword;

        protected global::System.Web.UI.WebControls.RadioButtonList ly_mode;

        protected global::System.Web.UI.WebControls.RadioButtonList ly_object;

        protected global::System.Web.UI.HtmlControls.HtmlInputText tel;

        protected global::System.Web.UI.HtmlControls.HtmlInputText email;

        protected global::System.Web.UI.HtmlControls.HtmlTextArea content;

        protected global::System.Web.UI.HtmlControls.HtmlInputText UserName;

        protected global::System.Web.UI.HtmlControls.HtmlInputText mailto;

        protected global::System.Web.UI.HtmlControls.HtmlInputText msn;

        protected global::System.Web.UI.HtmlControls.HtmlInputText company;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ly_result;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ltswd;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl card_content;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidKfid;
    }
}
