namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Payment service contract; the module names no member of it yet.
    /// </summary>
    public interface IPaymentService
    {
    }
}
