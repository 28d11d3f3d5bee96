<%@ Page Language="C#" AutoEventWireup="true" Inherits="NoticeDisplay" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Notice</title>
    <link id="cssPerProduct" runat="server" rel="stylesheet" type="text/css" />
    <link id="stylePerProduct" runat="server" rel="stylesheet" type="text/css" />
    <%= strCSS %>
    <script type="text/javascript">
        // Hands the answer in hdfldresponse to the window that opened this page, or to its parent when framed.
        function sendResponse() {
            var target = window.opener || (window.parent !== window ? window.parent : null);
            if (target) {
                target.postMessage(document.getElementById('hdfldresponse').value, '*');
            }
        }

        function acceptNotice() {
            if (document.getElementById('hidShowChkbox').value !== '0' && !document.getElementById('chkNotice').checked) {
                alert('Please tick the check box to accept the notice.');
                return false;
            }
            return true;
        }

        function rejectNotice() {
            if (document.getElementById('hidAcceptOrReject').value === '1') {
                if (confirm(document.getElementById('hidLogOffMessage').value)) {
                    document.getElementById('btnHidReject').click();
                }
                return false;
            }
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblNoticeTitle" runat="server" /></h3>
        <asp:Label ID="lblTotalNotice" runat="server" Visible="false" />
        <div>
            <asp:TextBox ID="txtNoticeDisplay" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="15" Columns="80" />
        </div>
        <div>
            <asp:CheckBox ID="chkNotice" runat="server" />
            <label id="lblNoticeTC" runat="server" for="chkNotice"></label>
        </div>
        <asp:HiddenField ID="hidNoticeID" runat="server" />
        <asp:HiddenField ID="hidAcceptOrReject" runat="server" />
        <asp:HiddenField ID="hidLogOffMessage" runat="server" />
        <asp:HiddenField ID="hidClientIP" runat="server" />
        <asp:HiddenField ID="hidShowChkbox" runat="server" />
        <asp:HiddenField ID="hidPrevNo" runat="server" />
        <asp:HiddenField ID="hidNextNo" runat="server" />
        <asp:HiddenField ID="hdfldresponse" runat="server" />
        <div>
            <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" />
            <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
            <asp:Button ID="btnAccept" runat="server" Text="Accept" OnClick="btnAccept_Click" OnClientClick="return acceptNotice();" />
            <asp:Button ID="btnReject" runat="server" Text="Reject" OnClick="btnReject_Click" OnClientClick="return rejectNotice();" />
            <asp:Button ID="btnHidReject" runat="server" Text="Reject" OnClick="btnHidReject_Click" style="display: none" />
        </div>
    </form>
    <% if (bClose) { %><script type="text/javascript">window.close();</script><% } %>
</body>
</html>
