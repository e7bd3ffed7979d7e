/*
 * Holds the module name that both logging interceptors put in their events.
 */
namespace GALREVAN.BaseOrder.Business
{
    public class BaseOrderConstants
    {
        public const string BaseOrderModuleName = "BaseOrder";
    }
}
