namespace FT.Constant
{
    public class Constants
    {
        // The product a notice was answered from, as stp_NoticeStatus records it.
        public enum AddendumNoticeProducts
        {
            NetNet,
            Wave,
            Aero,
            Diet
        }

        public enum AddendumNotice_ActionOnRejectType
        {
            LogoutOrWaterMark,
            WithOutModification
        }
    }
}
