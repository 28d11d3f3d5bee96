namespace FT.TradingBL
{
    // The signed-in user, as the larger program's sign-in keeps it in the session.
    public class User
    {
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string UserCode { get; set; }
    }
}
