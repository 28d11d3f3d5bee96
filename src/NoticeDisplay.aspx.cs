/*
 * Shows a user the notices returned for their user and group, one at a time, and records whether
 * they accept or reject each one. ReadQueryParams runs on every request. It reads user, group,
 * login type, segment and product from a plain, Base64 or TDES-encrypted query string and chooses
 * stylesheets. On the first request Page_Load then calls BindNoticeWindowv2 for position 1.
 * BindNoticeWindowv2 fetches the notice table once, caches it in view state, drops notices already
 * decided on this page, and passes the current row to BindNoticeTextBoxv2. That method fills the
 * controls and has InitializeVariablesv2 cache the neighbouring rows for Previous and Next. Accept
 * and Reject save the decision, remember the notice ID in view state and rebind at the same
 * position; when no notice is left, a JSON result is posted back to the client script.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;

using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections.Specialized;
using FT;
using FT.TradingBL;
using FT.GenericBL;
using FT.Constant;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;

public partial class NoticeDisplay : FT.BasePage
{
    /// <summary>
    /// Response of the notice fetch. Page_Load and the Accept and Reject handlers recreate it, and
    /// BindNoticeWindowv2 either replaces it with the business-layer result or fills it from the
    /// cached view-state DataSet.
    /// </summary>
    FT.GenericBL.GenericResponse objResp;
    /// <summary>
    /// Business object that carries the user, group and reject-action type into the fetch call;
    /// Accept and Reject recreate it to hold the notice ID being decided.
    /// </summary>
    FT.TradingBL.AddedumNotice objAddendum;
    /// <summary>
    /// Parallel arrays filled by BindNoticeWindow and InitializeVariables from pipe-delimited
    /// lists; index i in every array describes the same notice, so they must always be split from
    /// lists that had the same removals applied.
    /// </summary>
    protected string[] strNoticeArray;
    protected string[] strNoticeIDArray;
    protected string[] strNoticeTitleArray;
    protected string[] strActionOnRejectedListArray;
    protected string[] strShowChkBoxListArray;
    protected string[] strChkBoxLabelListArray;
    protected string[] strLogOffMessageListArray;
    /// <summary>
    /// Number of notices left after filtering; BindNoticeWindow and BindNoticeWindowv2 use it as
    /// the upper bound when clamping the requested position.
    /// </summary>
    protected int intArrLength;
    private string strUserID = string.Empty;
    private string strGroupId = string.Empty;
    private string strQueryParams = string.Empty;
    protected int intArray;
    /// <summary>
    /// Set when no notice is left on a desktop request and the popup-redirect settings are not both
    /// "ON"; being protected, the page markup can read it.
    /// </summary>
    protected bool bClose = false;
    /// <summary>
    /// Per-request fallback lists; Accept and Reject add to these only when view state holds no
    /// list yet, then store the list so later postbacks use the view-state copy.
    /// </summary>
    List<string> lstRejectedNotices = new List<string>();
    List<string> lstAcceptedNotices = new List<string>();
    private FT.TradingBL.User objUser;
    protected string strCSS = string.Empty;
    /// <summary>
    /// Query parameters actually used by ReadQueryParams; depending on "type" this is the decoded
    /// or decrypted enct payload or the raw query string.
    /// </summary>
    NameValueCollection nvQS = new NameValueCollection();
    protected bool IsMobileRequest;

    protected string strProduct = string.Empty;
    protected string strTheme = string.Empty;
    /// <summary>
    /// Stays -1 when SegmentAllowed is absent or empty; a non-numeric value makes int.TryParse
    /// write 0, so "abc" gives 0, not -1.
    /// </summary>
    protected int intSegmentAllowed = -1;
    protected string sLoginType = string.Empty;
    /// <summary>
    /// Product code chosen in ReadQueryParams from the Product parameter and sent with every saved
    /// accept or reject; it falls back to NetNet when Product is missing or unrecognised.
    /// </summary>
    Constants.AddendumNoticeProducts nProductId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Fresh objects on every request, because the business objects are not kept between
        // postbacks; only view state carries data across.
        objResp = new FT.GenericBL.GenericResponse();
        objAddendum = new FT.TradingBL.AddedumNotice();
        try
        {
            // Runs on postbacks too, since nProductId, sLoginType, intSegmentAllowed and the
            // stylesheet links are plain fields and server attributes that must be rebuilt on
            // every request before any click handler uses them.
            ReadQueryParams();
            IsMobileRequest = Utility.IsMobileDevice();
            // Clears the checkbox on every load, so the user has to tick it again for each notice
            // shown.
            chkNotice.Checked = false;
            if (IsMobileRequest)
            {
                strCSS = Utility.IncludeCSS("Common");
            }
            // The first GET starts at position 1 with an empty view state. Postbacks skip this,
            // and the Accept, Reject, Previous or Next handler does the rebinding.
            if (!Page.IsPostBack)
            {
                ViewState["ArrayNo"] = "0";
                BindNoticeWindowv2(1);
            }
        }
        catch (Exception ex)
        {
            // Any failure while reading parameters or binding is logged and swallowed, so the page
            // still renders with whatever controls were already set.
            ErrorLog.WriteLog("NoticeDisplay.aspx", "Page_Load",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }

    }

    private void ReadQueryParams()
    {
        try
        {
            // With no query string at all, every field keeps its default: empty user, group and
            // product, segment -1, and product code left at the enum default.
            if (Request.QueryString.Count > 0)
            {
                string strType = Request.QueryString["type"];

                // Only type "1" or "2" switches to the enct payload; any other type, or none,
                // falls through to the raw query string.
                if (strType != null && (strType == "1" || strType == "2"))
                {
                    // A valid type without an enct value still uses the raw query string.
                    if (Request.QueryString["enct"] != null)
                    {
                        string strQueryParam = Request.QueryString["enct"];
                        if (strType == "1")
                        {
                            string DecodedString = string.Empty;
                            byte[] data = null;
                            // A payload that is not valid Base64 is swallowed here, data stays
                            // null, and an empty string is parsed. The collection then has no keys
                            // and none of the fields below are set.
                            try
                            {
                                // PT00-1438 - No need of decryption, to keep the data same how it is sent via ProductEntry
                                data = Convert.FromBase64String(strQueryParam);
                            }
                            catch
                            { }
                            if (data != null)
                            {
                                // Decoded bytes are read as ASCII, so the payload is expected to
                                // be an ordinary URL query such as UserId=u1&GroupId=g1.
                                DecodedString = System.Text.Encoding.ASCII.GetString(data);
                            }
                            nvQS = HttpUtility.ParseQueryString(DecodedString);
                        }
                        else if (strType == "2")
                        {
                            // Type "2" payloads are TDES-decrypted with the configured API key,
                            // and the plaintext is parsed as a query string.
                            nvQS = HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(strQueryParam, ConfigManager.WAVE_API_KEY));
                        }
                    }
                    else
                    {
                        nvQS = Request.QueryString;
                    }
                }
                else
                {
                    nvQS = Request.QueryString;
                }

                // Each key is optional; values are trimmed, and a missing key leaves the field at
                // its initial value.
                if (nvQS.AllKeys.Count() > 0)
                {
                    if (nvQS["UserId"] != null)
                    {
                        strUserID = nvQS["UserId"].Trim();
                    }
                    if (nvQS["GroupId"] != null)
                    {
                        strGroupId = nvQS["GroupId"].Trim();
                    }
                    // Checked against null and empty because int.TryParse on an empty string would
                    // overwrite the -1 default with 0.
                    if (nvQS["SegmentAllowed"] != null && nvQS["SegmentAllowed"] != "")
                    {
                        int.TryParse(nvQS["SegmentAllowed"].Trim(), out intSegmentAllowed);
                    }

                    if (nvQS["LoginType"] != null)
                    {
                        sLoginType = nvQS["LoginType"].Trim();
                    }

                    if (nvQS["Product"] != null)
                    {
                        strProduct = nvQS["Product"].Trim();
                    }
                    if (nvQS["Theme"] != null)
                    {
                        strTheme = nvQS["Theme"].Trim();
                    }

                    // Case-insensitive mapping from the Product string to the product code; the
                    // first branch accepts two spellings, and anything else, including an empty
                    // Product, maps to NetNet.
                    if (strProduct.ToUpper() == "WAVE2" || strProduct.ToUpper() == "WAVE")
                    {
                        nProductId = Constants.AddendumNoticeProducts.Wave;
                    }
                    else if (strProduct.ToUpper() == "ODIN AERO")
                    {
                        nProductId = Constants.AddendumNoticeProducts.Aero;
                    }
                    else if(strProduct.ToUpper() == "DIET")
                    {
                        nProductId = Constants.AddendumNoticeProducts.Diet;
                    }
                    else
                    {
                        nProductId = Constants.AddendumNoticeProducts.NetNet;
                    }

                    // Only this one Product value swaps in its own stylesheet; every other product
                    // keeps the link declared in the markup.
                    if (strProduct.ToUpper() == "WAVE2")
                    {
                        cssPerProduct.Attributes.Add("href", "../CSS/styles_pledge_wave_2_0.css");
                    }

                    // For that same product, Theme "L" or "D" (any case) picks the light or dark
                    // stylesheet; any other Theme leaves stylePerProduct unchanged.
                    if (strProduct.ToUpper() == "WAVE2")
                    {
                        if (strTheme.ToUpper() == "L")
                        {
                            stylePerProduct.Attributes.Add("href", "../CSS/wave2_styles_pledge_light.css");
                        }
                        if (strTheme.ToUpper() == "D")
                        {
                            stylePerProduct.Attributes.Add("href", "../CSS/wave2_styles_pledge_dark.css");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("NoticeDisplay.aspx", "ReadQueryParams", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }

    }

    /// <summary>
    /// Pipe-delimited variant of the binder: the fetch returns one row whose columns each hold a
    /// '|'-separated list, and the notice at position n is item n-1 of every list.
    /// </summary>
    private void BindNoticeWindow(int intCurrentNoticeNo)
    {
        try
        {
            // A logged-in session user wins. Without one, UserId and GroupId come from the raw
            // query string, and each value replaces what ReadQueryParams set only when that key is
            // present.
            objUser = SessionManager.GetLoggedinUser;

            if (objUser == null)
            {
                if (Request.QueryString["UserId"] != null)
                {
                    strUserID = Request.QueryString["UserId"].Trim();
                }

                if (Request.QueryString["GroupId"] != null)
                {
                    strGroupId = Request.QueryString["GroupId"].Trim();
                }
            }
            else
            {
                strUserID = objUser.UserId;
                strGroupId = objUser.GroupId;
            }

            // When the Data parameter is present it is kept in view state, so the redirect built
            // after the last notice can pass it on. Data, a Product value or a mobile request
            // selects WithOutModification; only a plain desktop request without them gets
            // LogoutOrWaterMark.
            if (Request.QueryString["Data"] != null)
            {
                strQueryParams = Request.QueryString["Data"];
                ViewState["Data"] = strQueryParams;
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.WithOutModification;
            }
            else if (!string.IsNullOrEmpty(strProduct))
            {
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.WithOutModification;
            }
            else if (IsMobileRequest)
            {
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.WithOutModification;
            }
            else
            {
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.LogoutOrWaterMark;
            }

            objAddendum.GroupID = strGroupId;
            objAddendum.UserId = strUserID;

            // The notice set is fetched once per page; later postbacks reuse the copy from view
            // state and treat it as a successful response.
            if (ViewState["AllNotices"] != null)
            {
                objResp.ResponseDataset = (DataSet)ViewState["AllNotices"];
                objResp.ResponseStatus = true;
            }
            else
            {
                objResp = objAddendum.GetAccepetdNoticeStatus(intSegmentAllowed);
                ViewState["AllNotices"] = objResp.ResponseDataset;
            }


            if (objResp.ResponseStatus == true)
            {
                DataTable dt = objResp.ResponseDataset.Tables[0];
                DataRow dr = dt.Rows[0];
                if (dt.Rows.Count > 0 && dr["Notice List"].ToString() != "" && dr["Notice ID List"].ToString() != "")
                {

                    List<string> LstStrNotices, LstStrNoticesID, LstStrNoticeTitle, LstactionOnRejectedListArray,
                        LstshowChkBoxListArray, LstchkBoxLabelListArray, LstlogOffMessageListArray, LstRepeatOnmessageListArray, LstSegmentAllowedmessageListArray;

                    // Each column is split into a list, and all nine lists stay aligned by index
                    // as long as every removal below is applied to all of them at the same
                    // position.
                    LstStrNotices = dr["Notice List"].ToString().Split('|').ToList();
                    LstStrNoticesID = dr["Notice ID List"].ToString().Split('|').ToList();
                    LstStrNoticeTitle = dr["Notice Title List"].ToString().Split('|').ToList();
                    LstactionOnRejectedListArray = dr["ActionOnRejectList"].ToString().Split('|').ToList();
                    LstshowChkBoxListArray = dr["ShowCheckBoxList"].ToString().Split('|').ToList();
                    LstchkBoxLabelListArray = dr["CheckBoxLabelList"].ToString().Split('|').ToList();
                    LstlogOffMessageListArray = dr["LogOffMessageList"].ToString().Split('|').ToList();
                    LstRepeatOnmessageListArray = dr["RepeatOn"].ToString().Split('|').ToList();
                    LstSegmentAllowedmessageListArray = dr["SegmentAllowed"].ToString().Split('|').ToList();

                    //Remove the rejected notices from Notices list
                    if (ViewState["RejectedNotices"] != null)
                    {
                        // IDs rejected earlier on this page are taken out of all the lists at the
                        // index where each ID is found, so a rejected notice is not shown again.
                        List<int> lstRejectedListID = (List<int>)ViewState["RejectedNotices"];

                        //Remove rejected notices from lslNotices
                        if (lstRejectedListID.Count > 0)
                        {
                            int intIndex;
                            for (int i = 0; i < lstRejectedListID.Count; i++)
                            {
                                if (LstStrNoticesID.Contains(lstRejectedListID[i].ToString()))
                                {
                                    // Removing by the found index from every list keeps them
                                    // aligned. For example, with IDs 7|9|12 and 9 rejected, index
                                    // 1 is removed everywhere, leaving 7|12.
                                    intIndex = LstStrNoticesID.FindIndex(x => x == lstRejectedListID[i].ToString());
                                    LstStrNotices.RemoveAt(intIndex);
                                    LstStrNoticesID.RemoveAt(intIndex);
                                    LstStrNoticeTitle.RemoveAt(intIndex);
                                    LstactionOnRejectedListArray.RemoveAt(intIndex);
                                    LstshowChkBoxListArray.RemoveAt(intIndex);
                                    LstchkBoxLabelListArray.RemoveAt(intIndex);
                                    LstlogOffMessageListArray.RemoveAt(intIndex);
                                    LstRepeatOnmessageListArray.RemoveAt(intIndex);
                                    LstSegmentAllowedmessageListArray.RemoveAt(intIndex);
                                }
                            }
                        }
                    }

                    //Added v2
                    if (ViewState["AccepteNotices"] != null)
                    {
                        // The same removal is done for IDs accepted earlier on this page.
                        List<int> lstAcceptedListID = (List<int>)ViewState["AccepteNotices"];

                        //Remove Accepted notices from lslNotices
                        if (lstAcceptedListID.Count > 0)
                        {
                            int intIndex;
                            for (int i = 0; i < lstAcceptedListID.Count; i++)
                            {
                                if (LstStrNoticesID.Contains(lstAcceptedListID[i].ToString()))
                                {
                                    intIndex = LstStrNoticesID.FindIndex(x => x == lstAcceptedListID[i].ToString());
                                    LstStrNotices.RemoveAt(intIndex);
                                    LstStrNoticesID.RemoveAt(intIndex);
                                    LstStrNoticeTitle.RemoveAt(intIndex);
                                    LstactionOnRejectedListArray.RemoveAt(intIndex);
                                    LstshowChkBoxListArray.RemoveAt(intIndex);
                                    LstchkBoxLabelListArray.RemoveAt(intIndex);
                                    LstlogOffMessageListArray.RemoveAt(intIndex);
                                    LstRepeatOnmessageListArray.RemoveAt(intIndex);
                                    LstSegmentAllowedmessageListArray.RemoveAt(intIndex);
                                }
                            }
                        }
                    }
                    //Remove Notice if login type is other than password
                    if (!string.IsNullOrEmpty(sLoginType) && (sLoginType.ToUpper() != "PASSWORD"))
                    {
                        for (int i = LstRepeatOnmessageListArray.Count - 1; i >= 0; i--)
                        {
                            if (LstRepeatOnmessageListArray[i] == "2")
                            {
                                LstStrNotices.RemoveAt(i);
                                LstStrNoticesID.RemoveAt(i);
                                LstStrNoticeTitle.RemoveAt(i);
                                LstactionOnRejectedListArray.RemoveAt(i);
                                LstlogOffMessageListArray.RemoveAt(i);
                                LstshowChkBoxListArray.RemoveAt(i);
                                LstchkBoxLabelListArray.RemoveAt(i);
                                LstRepeatOnmessageListArray.RemoveAt(i);
                                LstSegmentAllowedmessageListArray.RemoveAt(i);


                            }
                        }
                    }



                    if (LstStrNoticesID.Count > 0)
                    {
                        string strNotice, strNoticeID, strNoticeTitle, strActionOnRejectedList, strShowChkBoxList, strChkBoxLabelList, strLogOffMessageList;

                        // The filtered lists are joined back into strings so they fit in view
                        // state, then split again into the page's arrays.
                        strNotice = string.Join("|", LstStrNotices.ToArray());
                        strNoticeID = string.Join("|", LstStrNoticesID.ToArray());
                        strNoticeTitle = string.Join("|", LstStrNoticeTitle.ToArray());
                        strActionOnRejectedList = string.Join("|", LstactionOnRejectedListArray.ToArray());
                        strShowChkBoxList = string.Join("|", LstshowChkBoxListArray.ToArray());
                        strChkBoxLabelList = string.Join("|", LstchkBoxLabelListArray.ToArray());
                        strLogOffMessageList = string.Join("|", LstlogOffMessageListArray.ToArray());

                        intArrLength = strNotice.Split('|').Length;

                        strNoticeArray = strNotice.Split('|');
                        strNoticeIDArray = strNoticeID.Split('|');
                        strNoticeTitleArray = strNoticeTitle.Split('|');
                        strActionOnRejectedListArray = strActionOnRejectedList.Split('|');
                        strShowChkBoxListArray = strShowChkBoxList.Split('|');
                        strChkBoxLabelListArray = strChkBoxLabelList.Split('|');
                        strLogOffMessageListArray = strLogOffMessageList.Split('|');


                        // The Previous pointer starts at 0, and the Next pointer is set only when
                        // more than one notice remains.
                        hidPrevNo.Value = "0";
                        if (intArrLength > 1) { hidNextNo.Value = "1"; }
                        // These strings are what InitializeVariables later splits to find the
                        // previous and next notices.
                        ViewState["NoticeList"] = strNotice;
                        ViewState["NoticeIDList"] = strNoticeID;
                        ViewState["NoticeTitleList"] = strNoticeTitle;
                        ViewState["ActionOnRejectedList"] = strActionOnRejectedList;
                        ViewState["ShowChkBoxList"] = strShowChkBoxList;
                        ViewState["ChkBoxLabelList"] = strChkBoxLabelList;
                        ViewState["LogOffMessageList"] = strLogOffMessageList;
                        ViewState["NoticeId"] = strNoticeIDArray[0];
                        if (strNoticeIDArray.Length > 1)
                        {
                            ViewState["NextNoticeID"] = strNoticeIDArray[1];
                        }

                        ViewState["TotalNotices"] = Convert.ToString(intArrLength);

                        //Fix the intCurrentNoticeNo
                        if (intCurrentNoticeNo > intArrLength)
                        {
                            intCurrentNoticeNo = intArrLength;
                        }

                        if (intCurrentNoticeNo == 0)
                        {
                            intCurrentNoticeNo = 1;
                        }

                        int intCurIndex = intCurrentNoticeNo - 1;

                        if (strNoticeIDArray.Length >= 1)
                        {
                            // The notice at the clamped position is shown, taking the same index
                            // from every array.
                            BindNoticeTextBox(strNoticeTitleArray[intCurIndex], strNoticeArray[intCurIndex], intCurrentNoticeNo,
                                intArrLength, strActionOnRejectedListArray[intCurIndex], strShowChkBoxListArray[intCurIndex],
                                strChkBoxLabelListArray[intCurIndex], strLogOffMessageListArray[intCurIndex], strNoticeIDArray[intCurIndex]);
                        }
                        else
                        {
                            btnNext.Enabled = false;
                            btnPrevious.Enabled = false;
                        }

                        // Desktop requests focus the Accept button; mobile requests focus the
                        // notice text instead.
                        if (!IsMobileRequest)
                        {
                            btnAccept.Focus();
                        }
                        else
                        {
                            txtNoticeDisplay.Focus();
                        }
                    }
                    else
                    {
                        //v2-No Notice Found
                        if (string.IsNullOrEmpty(hdfldresponse.Value))
                        {
                            var results = new
                            {
                                hidAcceptOrReject = false,
                            };
                            hdfldresponse.Value = JsonConvert.SerializeObject(results);
                        }
                        // Registers the client call that reads hdfldresponse. Registering the same
                        // type and key again in one request is ignored, so the script is emitted
                        // once.
                        Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "sendResponse();", true);
                        if (!IsMobileRequest)
                        {
                            // Desktop with both display flags "ON" writes a script that navigates
                            // to the trading page, passing the saved Data value.
                            // JavaScriptStringEncode escapes the values inserted into the script
                            // text.
                            if (ConfigManager.ADDENDUM_NOTICE_DISPLAY_FLAG == "ON" && ConfigurationManager.AppSettings["ADDENDUM_NOTICE_POPDISPLAY_FLAG"] == "ON")
                            {
                                Response.Write("<script>window.location.replace('../Trading/NetNet.aspx?" + HttpUtility.JavaScriptStringEncode(Convert.ToString(ViewState["Data"])) + "','hMain" + HttpUtility.JavaScriptStringEncode(SessionManager.GetLoggedinUser?.UserCode) + "');</script>");
                            }
                            else
                            {
                                bClose = true;
                            }
                        }
                        else
                        {
                            // Mobile requests with nothing left to show go to the mobile landing
                            // page; passing true ends the response here.
                            Page.Response.Redirect("../LBS/NetNetM.aspx", true);
                        }
                    }

                   

                }
                else
                {
                    //v2-No Notice Found
                    if (string.IsNullOrEmpty(hdfldresponse.Value))
                    {
                        var results = new
                        {
                            hidAcceptOrReject = false,
                        };
                        hdfldresponse.Value = JsonConvert.SerializeObject(results);
                    }
                    Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "sendResponse();", true);
                    if (!IsMobileRequest)
                    {
                        if (ConfigManager.ADDENDUM_NOTICE_DISPLAY_FLAG == "ON" && ConfigurationManager.AppSettings["ADDENDUM_NOTICE_POPDISPLAY_FLAG"] == "ON")
                        {
                            Response.Write("<script>window.location.replace('../Trading/NetNet.aspx?" + HttpUtility.JavaScriptStringEncode(Convert.ToString(ViewState["Data"])) + "','hMain" + HttpUtility.JavaScriptStringEncode(SessionManager.GetLoggedinUser?.UserCode) + "');</script>");
                        }
                        else
                        {
                            bClose = true;
                        }
                    }
                    else
                    {
                        Page.Response.Redirect("../LBS/NetNetM.aspx", true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("NoticeDisplay.aspx", "BindNoticeWindow", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Row-based binder used by the page: the fetch returns a table with one row per notice, and
    /// the position shown is the row index plus one after filtering.
    /// </summary>
    private void BindNoticeWindowv2(int intCurrentNoticeNo)
    {
        try
        {
            // With no session user, UserId and GroupId from the raw query string override the
            // values parsed by ReadQueryParams only when those keys are present.
            objUser = SessionManager.GetLoggedinUser;

            if (objUser == null)
            {
                if (Request.QueryString["UserId"] != null)
                {
                    strUserID = Request.QueryString["UserId"].Trim();
                }

                if (Request.QueryString["GroupId"] != null)
                {
                    strGroupId = Request.QueryString["GroupId"].Trim();
                }
            }
            else
            {
                strUserID = objUser.UserId;
                strGroupId = objUser.GroupId;
            }

            // The reject-action type is set before the fetch. Data, a Product value or a mobile
            // request gives WithOutModification; otherwise LogoutOrWaterMark.
            if (Request.QueryString["Data"] != null)
            {
                strQueryParams = Request.QueryString["Data"];
                ViewState["Data"] = strQueryParams;
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.WithOutModification;
            }
            else if (!string.IsNullOrEmpty(strProduct))
            {
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.WithOutModification;
            }
            else if (IsMobileRequest)
            {
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.WithOutModification;
            }
            else
            {
                objAddendum.ActionOnRejectType = Constants.AddendumNotice_ActionOnRejectType.LogoutOrWaterMark;
            }

            objAddendum.GroupID = strGroupId;
            objAddendum.UserId = strUserID;

            // The table is fetched only on the first bind. The DataSet stored here is the object
            // that is filtered below before view state is saved, so later postbacks read the
            // already-filtered set.
            if (ViewState["AllNotices"] != null)
            {
                objResp.ResponseDataset = (DataSet)ViewState["AllNotices"];
                objResp.ResponseStatus = true;
            }
            else
            {
                objResp = objAddendum.GetAccepetdNoticeStatusv2(intSegmentAllowed);
                ViewState["AllNotices"] = objResp.ResponseDataset;
            }


            if (objResp.ResponseStatus == true)
            {
                DataTable dtNotices = objResp.ResponseDataset.Tables[0];

                // Locals shadow the class fields of the same name and start empty, so an ID is
                // skipped only when a previous postback stored it in view state.
                List<string> lstRejectedNotices = new List<string>();
                List<string> lstAcceptedNotices = new List<string>();

                if (ViewState["RejectedNotices"] != null)
                {
                    lstRejectedNotices = (List<string>)ViewState["RejectedNotices"];
                }

                if (ViewState["AccepteNotices"] != null)
                {
                    lstAcceptedNotices = (List<string>)ViewState["AccepteNotices"];
                }

                if (dtNotices.Rows.Count > 0)
                {
                    // Rows are visited from last to first, and a row is deleted if it was rejected
                    // or accepted on this page, or if it has nRepeatOn "2" on a non-password
                    // login. Going backwards means no deleted row is read again with Field, which
                    // would fail on a deleted row.
                    for(int i = dtNotices.Rows.Count - 1; i >= 0; i--)
                    {
                        string strNoticeID, strRepeatOn;
                        strNoticeID = dtNotices.Rows[i].Field<string>("nNoticeID");
                        strRepeatOn = dtNotices.Rows[i].Field<string>("nRepeatOn");
                        DataRow drCurrentRow = dtNotices.Rows[i];
                        if(lstRejectedNotices.Contains(strNoticeID))
                        {
                            drCurrentRow.Delete();
                        }
                        else if (lstAcceptedNotices.Contains(strNoticeID))
                        {
                            drCurrentRow.Delete();
                        }
                        else  if (!string.IsNullOrEmpty(sLoginType) && (sLoginType.ToUpper() != "PASSWORD") && strRepeatOn == "2")
                        {
                            drCurrentRow.Delete();
                        }
                    }
                    // AcceptChanges physically removes the deleted rows, so Rows.Count and the row
                    // indexes below describe only the notices still to be decided.
                    dtNotices.AcceptChanges();
                }
                
                if (dtNotices.Rows.Count > 0)
                {
                    // Next pointer "1" is set only when at least two notices remain; a single
                    // notice leaves it unchanged.
                    intArrLength = dtNotices.Rows.Count;
                    hidPrevNo.Value = "0";
                    if (intArrLength > 1)
                    {
                        hidNextNo.Value = "1";
                    }

                    // The filtered table is kept in view state because the Accept and Reject
                    // handlers map the 1-based position in ArrayNo to dt.Rows[position - 1], and
                    // InitializeVariablesv2 reads neighbour rows from it.
                    ViewState["DTNoticeList"] = dtNotices;

                    List<string> lstNoticeIDs = new List<string>();

                    foreach (DataRow dr in dtNotices.Rows)
                    {
                        lstNoticeIDs.Add(Convert.ToString(dr["nNoticeID"]));
                    }
                    // The first and second IDs and the total are kept for later postbacks;
                    // TotalNotices is what Previous and Next use for the "n/total" label and
                    // button state.
                    ViewState["NoticeId"] = lstNoticeIDs[0];
                    if (lstNoticeIDs.Count > 1)
                    {
                        ViewState["NextNoticeID"] = lstNoticeIDs[1];
                    }

                    ViewState["TotalNotices"] = Convert.ToString(lstNoticeIDs.Count);

                    //Fix the intCurrentNoticeNo
                    if (intCurrentNoticeNo > intArrLength)
                    {
                        intCurrentNoticeNo = intArrLength;
                    }

                    if (intCurrentNoticeNo == 0)
                    {
                        intCurrentNoticeNo = 1;
                    }

                    int intCurIndex = intCurrentNoticeNo - 1;

                    string strNotice, strNoticeID, strNoticeTitle, strActionOnRejectedList, strShowChkBoxList, strChkBoxLabelList, strLogOffMessageList,
                        strActionButton, strAcceptBtnLabel, strRejectBtnLabel;

                    // Every displayed value comes from the same row, including the button set and
                    // the custom Accept and Reject labels.
                    strNoticeTitle = dtNotices.Rows[intCurIndex].Field<string>("sNoticeTitle");
                    strNotice = dtNotices.Rows[intCurIndex].Field<string>("sNoticeText");
                    strActionOnRejectedList = dtNotices.Rows[intCurIndex].Field<string>("nActionOnReject");
                    strShowChkBoxList = dtNotices.Rows[intCurIndex].Field<string>("nShowCheckBox");
                    strChkBoxLabelList = dtNotices.Rows[intCurIndex].Field<string>("sCheckBoxLabel");
                    strLogOffMessageList = dtNotices.Rows[intCurIndex].Field<string>("LoggOffMesssage");
                    strNoticeID = dtNotices.Rows[intCurIndex].Field<string>("nNoticeID");
                    strActionButton = dtNotices.Rows[intCurIndex].Field<string>("nActionBtns");
                    strAcceptBtnLabel = dtNotices.Rows[intCurIndex].Field<string>("sAcceptBtnLabel");
                    strRejectBtnLabel = dtNotices.Rows[intCurIndex].Field<string>("sRejectBtnLabel");
                    //bind the Current Notice Details
                    if (dtNotices.Rows.Count >= 1)
                    {
                        BindNoticeTextBoxv2(strNoticeTitle, strNotice, intCurrentNoticeNo,
                            intArrLength, strActionOnRejectedList, strShowChkBoxList,
                            strChkBoxLabelList, strLogOffMessageList, strNoticeID, strActionButton, strAcceptBtnLabel, strRejectBtnLabel);
                    }
                    // Desktop focuses Accept, mobile focuses the notice text.
                    if (!IsMobileRequest)
                    {
                        btnAccept.Focus();
                    }
                    else
                    {
                        txtNoticeDisplay.Focus();
                    }
                }
                else
                {
                    //v2-No Notice Found
                    if (string.IsNullOrEmpty(hdfldresponse.Value))
                    {
                        var results = new
                        {
                            hidAcceptOrReject = false,
                        };
                        hdfldresponse.Value = JsonConvert.SerializeObject(results);
                    }
                    // Registered under the same type and key as in Accept and Reject, so only one
                    // sendResponse call reaches the browser per request.
                    Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "sendResponse();", true);
                    if (!IsMobileRequest)
                    {
                        // On desktop, both flags "ON" make the page navigate to the trading page
                        // with the saved Data value; otherwise bClose is set.
                        if (ConfigManager.ADDENDUM_NOTICE_DISPLAY_FLAG == "ON" && ConfigurationManager.AppSettings["ADDENDUM_NOTICE_POPDISPLAY_FLAG"] == "ON")
                        {
                            Response.Write("<script>window.location.replace('../Trading/NetNet.aspx?" + HttpUtility.JavaScriptStringEncode(Convert.ToString(ViewState["Data"])) + "','hMain" + HttpUtility.JavaScriptStringEncode(SessionManager.GetLoggedinUser?.UserCode) + "');</script>");
                        }
                        else
                        {
                            bClose = true;
                        }
                    }
                    else
                    {
                        // On mobile the page goes to the mobile landing page, and ending the
                        // response stops any further processing.
                        Page.Response.Redirect("../LBS/NetNetM.aspx", true);
                    }
                }
            }
            else
            {
                //v2-No Notice Found
                if (string.IsNullOrEmpty(hdfldresponse.Value))
                {
                    var results = new
                    {
                        hidAcceptOrReject = false,
                    };
                    hdfldresponse.Value = JsonConvert.SerializeObject(results);
                }
                Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "sendResponse();", true);
                if (!IsMobileRequest)
                {
                    if (ConfigManager.ADDENDUM_NOTICE_DISPLAY_FLAG == "ON" && ConfigurationManager.AppSettings["ADDENDUM_NOTICE_POPDISPLAY_FLAG"] == "ON")
                    {
                        Response.Write("<script>window.location.replace('../Trading/NetNet.aspx?" + HttpUtility.JavaScriptStringEncode(Convert.ToString(ViewState["Data"])) + "','hMain" + HttpUtility.JavaScriptStringEncode(SessionManager.GetLoggedinUser?.UserCode) + "');</script>");
                    }
                    else
                    {
                        bClose = true;
                    }
                }
                else
                {
                    Page.Response.Redirect("../LBS/NetNetM.aspx", true);
                }
            }

        }
        catch (Exception ex)
        {
            // Errors are logged under the older method's name, so log entries from both binders
            // look the same.
            ErrorLog.WriteLog("NoticeDisplay.aspx", "BindNoticeWindow", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    //Initialize the Variables
    private void InitializeVariables(int intCurrentNo, int intTotalNotice)
    {

        // Computes neighbouring positions clamped to 1..total: current 1 of 3 gives previous 1 and
        // next 2; current 3 of 3 gives previous 2 and next 3.
        int intNextNo = intCurrentNo + 1;
        int intPreviousNo = intCurrentNo - 1;

        if (intPreviousNo == 0)
        {
            intPreviousNo = 1;
        }

        if (intNextNo > intTotalNotice)
        {
            intNextNo = intTotalNotice;
        }

        hidPrevNo.Value = Convert.ToString(intPreviousNo);
        // With a single notice this line is skipped, but the line after it still sets hidNextNo to
        // "1", because next is clamped to the total.
        if (intTotalNotice > 1)
        {
            hidNextNo.Value = Convert.ToString(intNextNo);
        }
        if (intNextNo == intTotalNotice)
        {
            hidNextNo.Value = Convert.ToString(intTotalNotice);
        }

        // Splits the lists saved by BindNoticeWindow so the neighbouring notices can be read by
        // index.
        string strNotice = Convert.ToString(ViewState["NoticeList"]);
        string strNoticeID = Convert.ToString(ViewState["NoticeIDList"]);
        string strNoticeTitle = Convert.ToString(ViewState["NoticeTitleList"]);
        string strActionOnRejectedList = Convert.ToString(ViewState["ActionOnRejectedList"]);
        string strShowChkBoxList = Convert.ToString(ViewState["ShowChkBoxList"]);
        string strChkBoxLabelList = Convert.ToString(ViewState["ChkBoxLabelList"]);
        string strLogOffMessageList = Convert.ToString(ViewState["LogOffMessageList"]);


        strNoticeArray = strNotice.Split('|');
        strNoticeIDArray = strNoticeID.Split('|');
        strNoticeTitleArray = strNoticeTitle.Split('|');
        strActionOnRejectedListArray = strActionOnRejectedList.Split('|');
        strShowChkBoxListArray = strShowChkBoxList.Split('|');
        strChkBoxLabelListArray = strChkBoxLabelList.Split('|');
        strLogOffMessageListArray = strLogOffMessageList.Split('|');


        //Get the Next Notice Stuff
        int intNextArrayNo = intNextNo - 1;

        ViewState["intNextArrayNo"] = Convert.ToString(intNextNo);
        ViewState["NextNotice"] = strNoticeArray[intNextArrayNo];
        ViewState["NextTitle"] = strNoticeTitleArray[intNextArrayNo];
        ViewState["NextIDofNotice"] = strNoticeIDArray[intNextArrayNo];
        ViewState["NextActionOnReject"] = strActionOnRejectedListArray[intNextArrayNo];
        ViewState["NextShowChkBox"] = strShowChkBoxListArray[intNextArrayNo];
        ViewState["NextChkBoxLabel"] = strChkBoxLabelListArray[intNextArrayNo];
        ViewState["NextLogOffMessage"] = strLogOffMessageListArray[intNextArrayNo];

        //Get the Previous Notice Stuff
        int intPreviousArrayNo = intPreviousNo - 1;

        ViewState["intPreviousArrayNo"] = Convert.ToString(intPreviousNo);
        ViewState["PrevNotice"] = strNoticeArray[intPreviousArrayNo];
        ViewState["PrevTitle"] = strNoticeTitleArray[intPreviousArrayNo];
        ViewState["PrevNoticeID"] = strNoticeIDArray[intPreviousArrayNo];
        ViewState["PrevActionOnReject"] = strActionOnRejectedListArray[intPreviousArrayNo];
        ViewState["PrevShowChkBox"] = strShowChkBoxListArray[intPreviousArrayNo];
        ViewState["PrevChkBoxLabel"] = strChkBoxLabelListArray[intPreviousArrayNo];
        ViewState["PrevLogOffMessage"] = strLogOffMessageListArray[intPreviousArrayNo];

        // Button states: with one notice both are off; at the first position only Next is on; in
        // the middle both are on; at the last position only Previous is on.
        if (intTotalNotice == 1)
        {
            btnPrevious.Enabled = false;
            btnNext.Enabled = false;
        }
        else
        {
            if (intCurrentNo == 1)
            {
                btnPrevious.Enabled = false;

                btnNext.Enabled = true;
            }
            if (intCurrentNo > 1 && intCurrentNo < intTotalNotice)
            {
                btnPrevious.Enabled = true;
                btnNext.Enabled = true;
            }
            if (intCurrentNo == intTotalNotice)
            {
                btnPrevious.Enabled = true;
                btnNext.Enabled = false;
            }
        }
    }

    //Method for v2
    private void InitializeVariablesv2(int intCurrentNo, int intTotalNotice)
    {

        int intNextNo = intCurrentNo + 1;
        int intPreviousNo = intCurrentNo - 1;

        if (intPreviousNo == 0)
        {
            intPreviousNo = 1;
        }

        if (intNextNo > intTotalNotice)
        {
            intNextNo = intTotalNotice;
        }

        // Hidden fields carry the computed positions to the client; btnPrevious_Click and
        // btnNext_Click read them back as the new position.
        hidPrevNo.Value = Convert.ToString(intPreviousNo);
        if (intTotalNotice > 1)
        {
            hidNextNo.Value = Convert.ToString(intNextNo);
        }
        if (intNextNo == intTotalNotice)
        {
            hidNextNo.Value = Convert.ToString(intTotalNotice);
        }

        // The neighbour rows come from DTNoticeList, so the cached fields always match the table
        // the Accept and Reject handlers index into.
        DataTable dt = (DataTable)ViewState["DTNoticeList"];
        //Get the Next Notice Stuff
        int intNextArrayNo = intNextNo - 1;

        // For current position 2 of 3, next is 3, so row index 2 is cached here for the Next
        // button.
        ViewState["intNextArrayNo"] = Convert.ToString(intNextNo);
        ViewState["NextNotice"] = dt.Rows[intNextArrayNo].Field<string>("sNoticeText");
        ViewState["NextTitle"] = dt.Rows[intNextArrayNo].Field<string>("sNoticeTitle");
        ViewState["NextIDofNotice"] = dt.Rows[intNextArrayNo].Field<string>("nNoticeID");
        ViewState["NextActionOnReject"] = dt.Rows[intNextArrayNo].Field<string>("nActionOnReject");
        ViewState["NextShowChkBox"] = dt.Rows[intNextArrayNo].Field<string>("nShowCheckBox");
        ViewState["NextChkBoxLabel"] = dt.Rows[intNextArrayNo].Field<string>("sCheckBoxLabel");
        ViewState["NextLogOffMessage"] = dt.Rows[intNextArrayNo].Field<string>("LoggOffMesssage");
        ViewState["NextActionButton"] = dt.Rows[intNextArrayNo].Field<string>("nActionBtns");
        ViewState["NextAcceptBtnLabel"] = dt.Rows[intNextArrayNo].Field<string>("sAcceptBtnLabel");
        ViewState["NextRejectBtnLabel"] = dt.Rows[intNextArrayNo].Field<string>("sRejectBtnLabel");

        //Get the Previous Notice Stuff
        int intPreviousArrayNo = intPreviousNo - 1;

        // For current position 2 of 3, previous is 1, so row index 0 is cached for the Previous
        // button.
        ViewState["intPreviousArrayNo"] = Convert.ToString(intPreviousNo);
        ViewState["PrevNotice"] = dt.Rows[intPreviousArrayNo].Field<string>("sNoticeText");
        ViewState["PrevTitle"] = dt.Rows[intPreviousArrayNo].Field<string>("sNoticeTitle");
        ViewState["PrevNoticeID"] = dt.Rows[intPreviousArrayNo].Field<string>("nNoticeID");
        ViewState["PrevActionOnReject"] = dt.Rows[intPreviousArrayNo].Field<string>("nActionOnReject");
        ViewState["PrevShowChkBox"] = dt.Rows[intPreviousArrayNo].Field<string>("nShowCheckBox");
        ViewState["PrevChkBoxLabel"] = dt.Rows[intPreviousArrayNo].Field<string>("sCheckBoxLabel");
        ViewState["PrevLogOffMessage"] = dt.Rows[intPreviousArrayNo].Field<string>("LoggOffMesssage");
        ViewState["PrevActionButton"] = dt.Rows[intPreviousArrayNo].Field<string>("nActionBtns");
        ViewState["PrevAcceptBtnLabel"] = dt.Rows[intPreviousArrayNo].Field<string>("sAcceptBtnLabel");
        ViewState["PrevRejectBtnLabel"] = dt.Rows[intPreviousArrayNo].Field<string>("sRejectBtnLabel");
        // Same button rules as InitializeVariables. For total 1 both buttons are off, even though
        // the neighbour values both point at the single notice.
        if (intTotalNotice == 1)
        {
            btnPrevious.Enabled = false;
            btnNext.Enabled = false;
        }
        else
        {
            if (intCurrentNo == 1)
            {
                btnPrevious.Enabled = false;

                btnNext.Enabled = true;
            }
            if (intCurrentNo > 1 && intCurrentNo < intTotalNotice)
            {
                btnPrevious.Enabled = true;
                btnNext.Enabled = true;
            }
            if (intCurrentNo == intTotalNotice)
            {
                btnPrevious.Enabled = true;
                btnNext.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Fills the display controls for one notice, stores its position and hidden values, then
    /// refreshes the neighbour cache for that position.
    /// </summary>
    private void BindNoticeTextBox(string strNoticeTitle, string strNoticeText, int intCurrentNo,
        int intTotalNotice, string strActionOnRejected = "", string strShowChkBox = "", string strChkBoxLabel = "",
        string strLogOffMessage = "", string strNoticeID = "")
    {
        lblNoticeTitle.Text = strNoticeTitle;
        txtNoticeDisplay.Text = strNoticeText;
        // Shows the position as "current/total", for example "2/5".
        lblTotalNotice.Text = intCurrentNo + "/" + intTotalNotice;
        lblTotalNotice.Visible = true;

        // Only "0" hides the checkbox and its label; any other value, including an empty string,
        // shows them with the given label text.
        if (strShowChkBox == "0")
        {
            chkNotice.Style.Add("display", "none");
            lblNoticeTC.Style.Add("display", "none");
        }
        else
        {
            chkNotice.Style.Add("display", "");
            lblNoticeTC.Style.Add("display", "");
            lblNoticeTC.InnerText = strChkBoxLabel;
        }

        // ArrayNo holds the 1-based position that the Accept and Reject handlers later use to find
        // the notice row.
        ViewState["ArrayNo"] = intCurrentNo;
        hidNoticeID.Value = strNoticeID;
        // The reject action for this notice goes into a hidden field; btnReject_Click reads it
        // back and treats "1" as the case needing logout on mobile or a true result in the JSON.
        hidAcceptOrReject.Value = strActionOnRejected;
        hidLogOffMessage.Value = strLogOffMessage;
        hidClientIP.Value = Utility.GetClientIpAddress(Page);
        hidShowChkbox.Value = strShowChkBox;
        InitializeVariables(intCurrentNo, intTotalNotice);
    }

    /// <summary>
    /// Row-based display binder: like BindNoticeTextBox, but also sets which buttons are shown and
    /// their labels, then calls InitializeVariablesv2.
    /// </summary>
    private void BindNoticeTextBoxv2(string strNoticeTitle, string strNoticeText, int intCurrentNo,
    int intTotalNotice, string strActionOnRejected = "", string strShowChkBox = "", string strChkBoxLabel = "",
    string strLogOffMessage = "", string strNoticeID = "", string ActionBtn = "", string AcceptBtnLabel = "", string RejectButtonLabel = "")
    {
        lblNoticeTitle.Text = strNoticeTitle;
        txtNoticeDisplay.Text = strNoticeText;
        lblTotalNotice.Text = intCurrentNo + "/" + intTotalNotice;
        lblTotalNotice.Visible = true;
        // An action-button value of "1" hides Reject, so only Accept can be pressed; any other
        // value shows both.
        btnReject.Visible = (ActionBtn == "1") ? false : true;
        // Empty or null labels fall back to "Accept" and "Reject".
        btnAccept.Text = (AcceptBtnLabel != null && AcceptBtnLabel != "") ? AcceptBtnLabel : "Accept";
        btnReject.Text = (RejectButtonLabel != null && RejectButtonLabel != "") ? RejectButtonLabel : "Reject";

        // Checkbox and label are hidden only when the value is exactly "0".
        if (strShowChkBox == "0")
        {
            chkNotice.Style.Add("display", "none");
            lblNoticeTC.Style.Add("display", "none");
        }
        else
        {
            chkNotice.Style.Add("display", "");
            lblNoticeTC.Style.Add("display", "");
            lblNoticeTC.InnerText = strChkBoxLabel;
        }

        // Saves the position and this notice's ID, reject action, log-off message and client IP in
        // hidden fields and view state, where the postback handlers read them.
        ViewState["ArrayNo"] = intCurrentNo;
        hidNoticeID.Value = strNoticeID;
        hidAcceptOrReject.Value = strActionOnRejected;
        hidLogOffMessage.Value = strLogOffMessage;
        hidClientIP.Value = Utility.GetClientIpAddress(Page);
        hidShowChkbox.Value = strShowChkBox;
        // Must run after ArrayNo is set, because it recomputes the Previous and Next caches around
        // this position.
        InitializeVariablesv2(intCurrentNo, intTotalNotice);
    }
    /// <summary>
    /// Records acceptance of the notice at the stored position, tells the client script, remembers
    /// the ID so the next bind skips it, and rebinds at the same position.
    /// </summary>
    protected void btnAccept_Click(object sender, EventArgs e)
    {
        objResp = new FT.GenericBL.GenericResponse();
        objAddendum = new FT.TradingBL.AddedumNotice();
        try
        {
            // ArrayNo is the 1-based position of the notice on screen; row index is that minus one
            // in the filtered table.
            int intArrayNosending = Convert.ToInt32(ViewState["ArrayNo"]);
            objAddendum.Mode = "A";

            objUser = SessionManager.GetLoggedinUser;

            // Same identity rule as the binders: session user first, otherwise raw query-string
            // UserId and GroupId when present.
            if (objUser == null)
            {
                if (Request.QueryString["UserId"] != null)
                {
                    strUserID = Request.QueryString["UserId"].Trim();
                }

                if (Request.QueryString["GroupId"] != null)
                {
                    strGroupId = Request.QueryString["GroupId"].Trim();
                }
            }
            else
            {
                strUserID = objUser.UserId;
                strGroupId = objUser.GroupId;
            }

            objAddendum.GroupID = strGroupId;
            objAddendum.UserId = strUserID;

            // The filtered table saved by BindNoticeWindowv2 is used so the position maps to the
            // row that was displayed.
            DataTable dt = (DataTable)ViewState["DTNoticeList"];
            if (intArrayNosending > 0)
            {
                objAddendum.NoticeID = Convert.ToInt32(dt.Rows[intArrayNosending - 1].Field<string>("nNoticeID"));
            }
            else
            {
                objAddendum.NoticeID = Convert.ToInt32(dt.Rows[intArrayNosending - 1].Field<string>("nNoticeID"));
            }
            ViewState["ArrayNo"] = Convert.ToString(intArrayNosending);
            ViewState["NoticeId"] = Convert.ToString(objAddendum.NoticeID);

            
            // The save uses the client IP read at click time and the product code from
            // ReadQueryParams.
            objResp = SaveNoticeStatusDetails(Mode: "A", UserId: strUserID, GroupID: strGroupId, _intNoticeID: objAddendum.NoticeID,
                strClientIPAddress: Utility.GetClientIpAddress(Page));

            string strMessageSent = objResp.Messages[0];
            // If the save fails, an alert shows the message and the method returns early. The
            // notice is not added to the accepted list and stays on screen.
            if (!objResp.ResponseStatus)
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "alert('" + HttpUtility.JavaScriptStringEncode(strMessageSent) + "');", true);
                return;
            }

            // The JSON result carries false and the accepted notice ID; because it is set before
            // rebinding, the no-notice branch keeps it rather than overwriting it.
            var obj = new
            {
                hidAcceptOrReject = false,
                hdfldresponseNoticeID = ViewState["NoticeId"]
            };
            hdfldresponse.Value = JsonConvert.SerializeObject(obj);
            Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "sendResponse();", true);
            // The accepted ID is appended to the view-state list, which BindNoticeWindowv2 reads
            // to drop that notice. The first accept uses the per-request field list.
            if (ViewState["AccepteNotices"] != null)
            {
                List<string> lstAcceptedNotices = (List<string>)ViewState["AccepteNotices"];
                lstAcceptedNotices.Add(Convert.ToString(objAddendum.NoticeID));
                ViewState["AccepteNotices"] = lstAcceptedNotices;
            }
            else
            {
                lstAcceptedNotices.Add(Convert.ToString(objAddendum.NoticeID));
                ViewState["AccepteNotices"] = lstAcceptedNotices;
            }

            // Rebinds at the same position: the accepted row has been filtered out, so the next
            // notice slides into this position, or the position is clamped when the last one was
            // accepted.
            BindNoticeWindowv2(intArrayNosending);
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmNoticeDisplay.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }


    /// <summary>
    /// Calls stp_NoticeStatus with "A", the user, group, notice ID, client IP, an empty string, 1
    /// and the product code. A null scalar result counts as success, and any returned value counts
    /// as failure.
    /// </summary>
    public FT.GenericBL.GenericResponse SaveNoticeStatusDetails(string Mode, string UserId, string GroupID, int _intNoticeID, string strClientIPAddress)
    {
        FT.GenericBL.GenericResponse objGenResp = new FT.GenericBL.GenericResponse();
        // The database comes from the configured connection-string name through the Enterprise
        // Library factory.
        Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
        string ErrCode = (string)db.ExecuteScalar("stp_NoticeStatus", "A", UserId, GroupID, _intNoticeID, strClientIPAddress, string.Empty, 1, nProductId);

        // Messages always gets exactly one entry, so the caller can read Messages[0] without a
        // count check.
        objGenResp.Messages = new List<string>();

        if (ErrCode == null)
        {
            objGenResp.ResponseStatus = true;
            objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA3"));  //Record updated successfully.
        }
        else
        {
            objGenResp.ResponseStatus = false;
            objGenResp.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));  //Error occured while updating record.
        }

        return objGenResp;
    }

    /// <summary>
    /// Shows the notice cached as "previous" by the last InitializeVariablesv2 call and uses the
    /// position posted in hidPrevNo.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            // The posted hidden value becomes the new position; at position 1 it is "1", so
            // Previous redisplays the first notice.
            ViewState["intPreviousArrayNo"] = hidPrevNo.Value;
            string strNextTitle = Convert.ToString(ViewState["PrevTitle"]);
            string strNextNotice = Convert.ToString(ViewState["PrevNotice"]);
            string strActionOnReject = Convert.ToString(ViewState["PrevActionOnReject"]);
            string strShowChkBox = Convert.ToString(ViewState["PrevShowChkBox"]);
            string strChkBoxLabel = Convert.ToString(ViewState["PrevChkBoxLabel"]);
            string strLogOffMessage = Convert.ToString(ViewState["PrevLogOffMessage"]);

            // Position and total are read back as numbers for the label and button states.
            int intArrayNo = Convert.ToInt32(ViewState["intPreviousArrayNo"]);
            int intTotalNotice = Convert.ToInt32(ViewState["TotalNotices"]);
            ViewState["ArrayNo"] = intArrayNo;
            //Add v2
            string strActionButton = Convert.ToString(ViewState["PrevActionButton"]);
            string strAcceptBtnLabel = Convert.ToString(ViewState["PrevAcceptBtnLabel"]);
            string strRejectBtnLabel = Convert.ToString(ViewState["PrevRejectBtnLabel"]);
            // BindNoticeTextBoxv2 sets ArrayNo again and recomputes the neighbour cache around the
            // new position.
            BindNoticeTextBoxv2(strNextTitle, strNextNotice, intArrayNo, intTotalNotice, strActionOnReject, strShowChkBox, strChkBoxLabel, strLogOffMessage, ViewState["PrevNoticeID"].ToString(), strActionButton, strAcceptBtnLabel, strRejectBtnLabel);
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmNoticeDisplay.aspx", "btnPrevious_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Shows the notice cached as "next". For example, at 2 of 3 hidNextNo is "3", so the third
    /// notice appears and the cache is rebuilt with previous 2 and next 3.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            ViewState["intNextArrayNo"] = hidNextNo.Value;

            string strNextTitle = Convert.ToString(ViewState["NextTitle"]);
            string strNextNotice = Convert.ToString(ViewState["NextNotice"]);
            string strActionOnReject = Convert.ToString(ViewState["NextActionOnReject"]);
            string strShowChkBox = Convert.ToString(ViewState["NextShowChkBox"]);
            string strChkBoxLabel = Convert.ToString(ViewState["NextChkBoxLabel"]);
            string strLogOffMessage = Convert.ToString(ViewState["NextLogOffMessage"]);

            int intTotalNotice = Convert.ToInt32(ViewState["TotalNotices"]);
            // The posted hidNextNo value becomes the position, so this click depends on the value
            // written by the previous bind.
            int intArrayNo = Convert.ToInt32(ViewState["intNextArrayNo"]);
            ViewState["ArrayNo"] = intArrayNo;
            //Add v2
            string strActionButton = Convert.ToString(ViewState["NextActionButton"]);
            string strAcceptBtnLabel = Convert.ToString(ViewState["NextAcceptBtnLabel"]);
            string strRejectBtnLabel = Convert.ToString(ViewState["NextRejectBtnLabel"]);
            // Rebinding refreshes the position, hidden fields and neighbour cache for the notice
            // now shown.
            BindNoticeTextBoxv2(strNextTitle, strNextNotice, intArrayNo, intTotalNotice, strActionOnReject, strShowChkBox, strChkBoxLabel, strLogOffMessage, ViewState["NextIDofNotice"].ToString(), strActionButton, strAcceptBtnLabel, strRejectBtnLabel);
        }

        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmNoticeDisplay.aspx", "btnNext_Click", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    /// <summary>
    /// Hidden trigger for the reject path; it runs exactly the same logic as the Reject button.
    /// </summary>
    protected void btnHidReject_Click(object sender, EventArgs e)
    {
        btnReject_Click(sender, e);
    }
    /// <summary>
    /// Records rejection of the notice at the stored position with status 0, reports the result to
    /// the client script, remembers the ID so it is skipped, and rebinds at the same position.
    /// </summary>
    protected void btnReject_Click(object sender, EventArgs e)
    {
        objResp = new FT.GenericBL.GenericResponse();
        objAddendum = new FT.TradingBL.AddedumNotice();
        try
        {
            // The 1-based position from view state selects the row in the filtered table, as in
            // Accept.
            int intArrayNosending = Convert.ToInt32(ViewState["ArrayNo"]);
            objAddendum.Mode = "A";

            objUser = SessionManager.GetLoggedinUser;

            if (objUser == null)
            {
                if (Request.QueryString["UserId"] != null)
                {
                    strUserID = Request.QueryString["UserId"].Trim();
                }

                if (Request.QueryString["GroupId"] != null)
                {
                    strGroupId = Request.QueryString["GroupId"].Trim();
                }
            }
            else
            {
                strUserID = objUser.UserId;
                strGroupId = objUser.GroupId;
            }

            objAddendum.GroupID = strGroupId;
            objAddendum.UserId = strUserID;

            DataTable dt =(DataTable) ViewState["DTNoticeList"];
            if (intArrayNosending > 0)
            {
                objAddendum.NoticeID = Convert.ToInt32(dt.Rows[intArrayNosending - 1].Field<string>("nNoticeID"));
            }
            else
            {
                objAddendum.NoticeID = Convert.ToInt32(dt.Rows[intArrayNosending - 1].Field<string>("nNoticeID"));
            }
            ViewState["ArrayNo"] = Convert.ToString(intArrayNosending);
            ViewState["NoticeId"] = Convert.ToString(objAddendum.NoticeID);
            // Rejection is saved through a separate business object with status 0, the IP stored
            // in the hidden field when the notice was bound, and the product code from
            // ReadQueryParams.
            AddedumNotice objRejectNotice = new AddedumNotice();
            objRejectNotice.UserId = strUserID;
            objRejectNotice.GroupID = strGroupId;
            objRejectNotice.NoticeID = objAddendum.NoticeID;
            objRejectNotice.AcceptOrRejectStatus = 0;
            objRejectNotice.ClientIPAddress = hidClientIP.Value;
            objRejectNotice.FromProduct = nProductId;
            objRejectNotice.SaveNoticeStatusDetails();
            // On mobile, a reject action of "1" sends the user straight to logout, and ending the
            // response skips the JSON and rebinding below.
            if (IsMobileRequest && hidAcceptOrReject.Value == "1")
            {
                Page.Response.Redirect("../logout.aspx", true);
            }
            // The JSON flag is true only for reject action "1"; either way it carries the rejected
            // notice ID for the client's sendResponse.
            if (hidAcceptOrReject.Value == "1")
            {
                var results = new
                {
                    hidAcceptOrReject = true,
                    hdfldresponseNoticeID = objRejectNotice.NoticeID
                };
                hdfldresponse.Value = JsonConvert.SerializeObject(results);
            }
            else
            {
                var results = new
                {
                    hidAcceptOrReject = false,
                    hdfldresponseNoticeID = objRejectNotice.NoticeID
                };
                hdfldresponse.Value = JsonConvert.SerializeObject(results);
            }
            Page.ClientScript.RegisterStartupScript(GetType(), "NoticeDisplay.aspx", "sendResponse();", true);
            // The rejected ID is appended to the view-state list so the next bind removes that
            // row. The first rejection starts from the per-request field list.
            if (ViewState["RejectedNotices"] != null)
            {
                List<string> lstRejectedNotices = (List<string>)ViewState["RejectedNotices"];
                lstRejectedNotices.Add(Convert.ToString(objAddendum.NoticeID));
                ViewState["RejectedNotices"] = lstRejectedNotices;
            }
            else
            {
                lstRejectedNotices.Add(Convert.ToString(objAddendum.NoticeID));
                ViewState["RejectedNotices"] = lstRejectedNotices;
            }
            // Rebinds at the same position; the rejected row is gone, so the following notice
            // takes its place, or the position is clamped if it was the last one.
            BindNoticeWindowv2(intArrayNosending);
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("frmNoticeDisplay.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
}
