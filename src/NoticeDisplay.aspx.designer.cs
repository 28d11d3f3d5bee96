// The controls of NoticeDisplay.aspx.

public partial class NoticeDisplay
{
    protected global::System.Web.UI.HtmlControls.HtmlLink cssPerProduct;
    protected global::System.Web.UI.HtmlControls.HtmlLink stylePerProduct;
    protected global::System.Web.UI.WebControls.Label lblNoticeTitle;
    protected global::System.Web.UI.WebControls.Label lblTotalNotice;
    protected global::System.Web.UI.WebControls.TextBox txtNoticeDisplay;
    protected global::System.Web.UI.WebControls.CheckBox chkNotice;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblNoticeTC;
    protected global::System.Web.UI.WebControls.HiddenField hidNoticeID;
    protected global::System.Web.UI.WebControls.HiddenField hidAcceptOrReject;
    protected global::System.Web.UI.WebControls.HiddenField hidLogOffMessage;
    protected global::System.Web.UI.WebControls.HiddenField hidClientIP;
    protected global::System.Web.UI.WebControls.HiddenField hidShowChkbox;
    protected global::System.Web.UI.WebControls.HiddenField hidPrevNo;
    protected global::System.Web.UI.WebControls.HiddenField hidNextNo;
    protected global::System.Web.UI.WebControls.HiddenField hdfldresponse;
    protected global::System.Web.UI.WebControls.Button btnPrevious;
    protected global::System.Web.UI.WebControls.Button btnNext;
    protected global::System.Web.UI.WebControls.Button btnAccept;
    protected global::System.Web.UI.WebControls.Button btnReject;
    protected global::System.Web.UI.WebControls.Button btnHidReject;
}
