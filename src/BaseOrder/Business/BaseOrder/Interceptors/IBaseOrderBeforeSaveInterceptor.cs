/*
 * Contract for an asynchronous hook that receives an order entity and the acting user, with an
 * integer Order.
 */
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.ApiUtils.Authentication;
namespace GALREVAN.BaseOrder.Business.BaseOrder.Interceptors
{
    public interface IBaseOrderBeforeSaveInterceptor
    {
        public int Order { get; }
        public Task Intercept(BaseOrderEntity order, RequestUser actor);
    }
}
