/*
 * Reads a user's pending notices and records their answers through two stored procedures on the
 * connection string named by GenericConfigManager.WEBADMIN_CONN_STRING. The caller sets the
 * properties first: UserId and GroupID before either read, and NoticeID, AcceptOrRejectStatus,
 * ClientIPAddress and FromProduct before a save. GetAccepetdNoticeStatus calls
 * GetAccepetdNoticeStatusv2 and reshapes its one-row-per-notice table into a single row of
 * '|'-joined lists. Each call creates its own Database, so no connection is shared between calls.
 */
using System.Data;
using System.Linq;
using FT.Constant;
using FT.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace FT.TradingBL
{
    // A user's notices and their answers to them.
    public class AddedumNotice
    {
        public string Mode { get; set; }
        public string UserId { get; set; }
        public string GroupID { get; set; }
        public int NoticeID { get; set; }
        public int AcceptOrRejectStatus { get; set; }
        public string ClientIPAddress { get; set; }
        public Constants.AddendumNoticeProducts FromProduct { get; set; }
        public Constants.AddendumNotice_ActionOnRejectType ActionOnRejectType { get; set; }

        // One row a notice that this user has not accepted and that the segments allow (-1: every segment), as text.
        public GenericResponse GetAccepetdNoticeStatusv2(int intSegmentAllowed)
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            GenericResponse objResp = new GenericResponse();
            // The values are positional and must follow the procedure's parameter order: user,
            // group, then segments.
            objResp.ResponseDataset = db.ExecuteDataSet("stp_GetPendingNotices", UserId, GroupID, intSegmentAllowed);
            // Status is set to true whenever the call returns; a failing call throws instead of
            // returning false.
            objResp.ResponseStatus = true;
            return objResp;
        }

        // The same notices as one row of lists joined with '|'.
        public GenericResponse GetAccepetdNoticeStatus(int intSegmentAllowed)
        {
            GenericResponse objResp = GetAccepetdNoticeStatusv2(intSegmentAllowed);
            // Only the first table the procedure returns is read.
            DataTable dtNotices = objResp.ResponseDataset.Tables[0];
            // Each pair is an output column name and then its source column in the notices table.
            // The pair's position is also the output column index used when filling drLists.
            string[,] strColumns =
            {
                { "Notice List", "sNoticeText" }, { "Notice ID List", "nNoticeID" }, { "Notice Title List", "sNoticeTitle" },
                { "ActionOnRejectList", "nActionOnReject" }, { "ShowCheckBoxList", "nShowCheckBox" },
                { "CheckBoxLabelList", "sCheckBoxLabel" }, { "LogOffMessageList", "LoggOffMesssage" },
                { "RepeatOn", "nRepeatOn" }, { "SegmentAllowed", "nSegmentAllowed" }
            };
            DataTable dtLists = new DataTable();
            DataRow drLists = dtLists.NewRow();
            for (int i = 0; i < strColumns.GetLength(0); i++)
            {
                string strSource = strColumns[i, 1];
                dtLists.Columns.Add(strColumns[i, 0]);
                // The rows are joined in the procedure's row order, so the n-th entry of every
                // list belongs to the same notice. For example, titles "A" and "B" give "A|B".
                // With no notices every column is an empty string.
                drLists[i] = string.Join("|", dtNotices.AsEnumerable().Select(dr => dr.Field<string>(strSource)));
            }
            dtLists.Rows.Add(drLists);
            // Replaces the procedure's dataset, so callers see only the one-row table of lists.
            objResp.ResponseDataset = new DataSet();
            objResp.ResponseDataset.Tables.Add(dtLists);
            return objResp;
        }

        // Records this user's answer to the notice (AcceptOrRejectStatus 1 accepted, 0 rejected).
        public GenericResponse SaveNoticeStatusDetails()
        {
            Database db = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // The values are positional: mode "A", user, group, notice, client IP, an empty sixth
            // value, the status and the product.
            object objErrCode = db.ExecuteScalar("stp_NoticeStatus", "A", UserId, GroupID, NoticeID, ClientIPAddress, string.Empty,
                AcceptOrRejectStatus, FromProduct);
            GenericResponse objResp = new GenericResponse();
            // Success means the procedure returned no value. Any returned value, such as the error
            // code the tests expect for an unknown notice, makes the status false.
            objResp.ResponseStatus = objErrCode == null;
            return objResp;
        }
    }
}
