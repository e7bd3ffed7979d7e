/*
 * Declares asynchronous, two-way mapping between stored order address entities and OrderAddress
 * models, with a single-item overload and a sequence overload for each direction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IOrderAddressFactory
    {
        Task<OrderAddress> MapperOrderAddress(BaseOrderAddressEntity orderAddress);

        Task<IEnumerable<OrderAddress>> MapperOrderAddress(IEnumerable<BaseOrderAddressEntity> orderAddresses);
        
        Task<BaseOrderAddressEntity> MapperOrderAddressEntity(OrderAddress orderAddress);
        
        Task<IEnumerable<BaseOrderAddressEntity>> MapperOrderAddressEntity(IEnumerable<OrderAddress> orderAddresses);
    }
}
