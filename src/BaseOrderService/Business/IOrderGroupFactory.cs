/*
 * Declares asynchronous mapping from order entities to OrderGroup models and back. It also maps
 * order entities to CartModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IOrderGroupFactory
    {
        Task<OrderGroup> MapperOrder(BaseOrderEntity order);

        /// <summary>
        /// The flags choose whether form details and address details go into the mapped OrderGroup.
        /// </summary>
        Task<OrderGroup> MapperOrder(BaseOrderEntity order, bool getFormsDetail, bool getAddressesDetail);

        Task<IEnumerable<OrderGroup>> MapperOrder(IEnumerable<BaseOrderEntity> orders);
        
        /// <summary>
        /// This overload maps a whole page of entities, so callers get a Pagination of OrderGroup
        /// in return.
        /// </summary>
        Task<Pagination<OrderGroup>> MapperOrder(Pagination<BaseOrderEntity> orders);

        Task<BaseOrderEntity> ConvertToOrderEntity(OrderGroup orderGroup);

        Task<IEnumerable<BaseOrderEntity>> MapperOrderEntity(IEnumerable<OrderGroup> orderGroups);
        
        Task<CartModel> MapperOrderToCart(BaseOrderEntity order);

        Task<IEnumerable<CartModel>> MapperOrderToCart(IEnumerable<BaseOrderEntity> orders);
    }
}
