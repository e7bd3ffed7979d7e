/*
 * Empty implementation of IPaymentService, with no members or behavior.
 */
namespace GALREVAN.BaseOrderService.Business
{
    public class PaymentService : IPaymentService
    {
    }
}
