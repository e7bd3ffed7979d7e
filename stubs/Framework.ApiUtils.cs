// Stand-in for GALREVAN.Framework.ApiUtils (not served): the user a request acts for.
namespace GALREVAN.Framework.ApiUtils.Authentication
{
    public class RequestUser
    {
        public Guid UserId { get; set; }
    }
}
