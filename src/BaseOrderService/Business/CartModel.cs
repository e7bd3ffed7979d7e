/*
 * Defines a cart as an OrderGroup with nothing added.
 */
namespace GALREVAN.BaseOrderService.Business
{
    public class CartModel : OrderGroup
    {
        public CartModel() : base()
        {
        }
    }
}
