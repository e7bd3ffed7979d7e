/*
 * Order enums; only PaymentStatusEnum has members here, Placed and Void.
 */
namespace GALREVAN.BaseService.Entities.Enums
{
    public enum OrderStatusEnum
    {
    }

    public enum PaymentStatusEnum
    {
        Placed,
        Void
    }

    public enum TransactionTypeEnum
    {
    }
}
