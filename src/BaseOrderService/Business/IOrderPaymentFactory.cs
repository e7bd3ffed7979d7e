using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Converts the payments of an order form both ways between stored entities and service models.
    /// </summary>
    public interface IOrderPaymentFactory
    {
        Task<IEnumerable<OrderPayment>> MapperOrderPayment(IEnumerable<BaseOrderFormPaymentEntity> orderPayments);

        Task<IEnumerable<BaseOrderFormPaymentEntity>> MapperOrderPaymentEntity(IEnumerable<OrderPayment> orderPayments);
    }
}
