/*
 * Converts order addresses between the BaseOrderAddressEntity and OrderAddress shapes with
 * AutoMapper, one at a time or as a sequence. The sequence overloads call the single-item overload
 * for each element, and each single-item call builds a fresh mapper from OrderAddressMapper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using GALREVAN.BaseOrderService.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    public class OrderAddressFactory : IOrderAddressFactory
    {
        public virtual async Task<OrderAddress> MapperOrderAddress(BaseOrderAddressEntity orderAddress)
        {
            var mapper = OrderAddressMapper();
            // Task.Delay(0) returns a completed task, so the await continues at once and the
            // mapping runs synchronously.
            await Task.Delay(0);
            return mapper.Map<BaseOrderAddressEntity, OrderAddress>(orderAddress);
        }

        public virtual async Task<IEnumerable<OrderAddress>> MapperOrderAddress(
            IEnumerable<BaseOrderAddressEntity> orderAddresses)
        {
            return await orderAddresses.SelectAsync(async x => await MapperOrderAddress(x));
        }

        public virtual async Task<BaseOrderAddressEntity> MapperOrderAddressEntity(OrderAddress orderAddressModel)
        {
            var mapper = OrderAddressMapper();
            await Task.Delay(0);
            return mapper.Map<OrderAddress, BaseOrderAddressEntity>(orderAddressModel);
        }

        public virtual async Task<IEnumerable<BaseOrderAddressEntity>> MapperOrderAddressEntity(
            IEnumerable<OrderAddress> orderAddresses)
        {
            return await orderAddresses.SelectAsync(async x => await MapperOrderAddressEntity(x));
        }

        private IMapper OrderAddressMapper()
        {
            // MemberList.None turns off the checks for unmapped members in both directions. The
            // two Allow settings keep null collections and null values as null instead of
            // replacing them.
            var config = new MapperConfiguration(cfg =>
            {
                cfg.AllowNullCollections = true;
                cfg.AllowNullDestinationValues = true;
                cfg.CreateMap<BaseOrderAddressEntity, OrderAddress>(MemberList.None);
                cfg.CreateMap<OrderAddress, BaseOrderAddressEntity>(MemberList.None);
            });
            return config.CreateMapper();
        }
    }
}
