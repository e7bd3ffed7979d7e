namespace GALREVAN.BaseService.Entities.Interfaces
{
    /// <summary>
    /// The views of an order and its parts that the order helpers read.
    /// </summary>
    public interface IOrderGroup
    {
        Guid Id { get; }
        Guid ApplicationId { get; }
        string CustomerId { get; }
        string CustomerName { get; }
        IEnumerable<IOrderForm> OrderForms { get; }
    }

    public interface IOrderForm
    {
        Guid OrderFormId { get; }
        string Name { get; }
        IEnumerable<ILineItem> LineItems { get; }
        IEnumerable<IPayment> Payments { get; }
    }

    public interface IPayment
    {
        Guid PaymentId { get; }
        Guid OrderFormId { get; }
    }

    public interface ILineItem
    {
    }

    public interface IOrderAddress
    {
    }
}
