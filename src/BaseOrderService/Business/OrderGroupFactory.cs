/*
 * Converts stored order records into order groups and cart models with AutoMapper, and order
 * groups back into order records. The single-order MapperOrder copies the record's own fields,
 * then optionally loads its forms and addresses through the repositories and hands them to the
 * form and address factories for conversion. The list and page overloads apply the single-order
 * conversions to each item through SelectAsync, and a page keeps the source total, current page
 * and page size. Each mapping call builds a fresh AutoMapper configuration, so no mapper state is
 * shared between calls.
 */
using AutoMapper;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.BaseOrderService.Business
{
    public class OrderGroupFactory : IOrderGroupFactory
    {
        private readonly IOrderFormFactory _orderFormFactory;
        private readonly IOrderAddressFactory _orderAddressFactory;
        private readonly IBaseOrderFormRepository _baseOrderFormRepository;
        private readonly IBaseOrderAddressRepository _baseOrderAddressRepository;
        public OrderGroupFactory(IOrderFormFactory orderFormFactory
            , IOrderAddressFactory orderAddressFactory
            , IBaseOrderFormRepository baseOrderFormRepository
            , IBaseOrderAddressRepository baseOrderAddressRepository)
        {
            this._orderFormFactory = orderFormFactory;
            this._orderAddressFactory = orderAddressFactory;
            this._baseOrderFormRepository = baseOrderFormRepository;
            this._baseOrderAddressRepository = baseOrderAddressRepository;
        }

        public virtual async Task<OrderGroup> MapperOrder(BaseOrderEntity order)
        {
            return await MapperOrder(order, true, true);
        }

        /// <summary>
        /// Forms and addresses are looked up by the source record's ApplicationId and the mapped
        /// group's Id, so Id must carry across in the first mapping step; with both flags false,
        /// only the direct field copy is returned.
        /// </summary>
        public virtual async Task<OrderGroup> MapperOrder(BaseOrderEntity order, bool getFormsDetail, bool getAddressesDetail)
        {
            var mapper = OrderMapper();
            var orderGroup = mapper.Map<BaseOrderEntity, OrderGroup>(order);

            if (getFormsDetail)
            {
                var forms = await _baseOrderFormRepository.GetByOrderAsync(order.ApplicationId, orderGroup.Id);
                orderGroup.OrderFormEntities = await _orderFormFactory.ConvertEntityToOrderForm(forms);
            }
            
            if (getAddressesDetail)
            {
                var addresses = await _baseOrderAddressRepository.GetByOrderAsync(order.ApplicationId, orderGroup.Id);
                orderGroup.AddressEntities = await _orderAddressFactory.MapperOrderAddress(addresses);
            }
            return orderGroup;
        }

        /// <summary>
        /// The method group resolves to the one-argument overload, so every order in the list is
        /// loaded with both its forms and its addresses, costing two repository queries per order.
        /// </summary>
        public virtual async Task<IEnumerable<OrderGroup>> MapperOrder(IEnumerable<BaseOrderEntity> orders)
        {
            return (await orders.SelectAsync(MapperOrder));
        }

        public virtual async Task<Pagination<OrderGroup>> MapperOrder(Pagination<BaseOrderEntity> orderPage)
        {
            Pagination<OrderGroup> res = new Pagination<OrderGroup>(orderPage.TotalRecords, orderPage.CurrentPage, orderPage.PageSize);

            // Items get the same full conversion as above; ToList turns the results into the list
            // that Content holds.
            var orderGroups = await orderPage.Content.SelectAsync(MapperOrder);
            res.Content = orderGroups.ToList();

            return res;
        }

        public virtual async Task<BaseOrderEntity> ConvertToOrderEntity(OrderGroup orderGroup)
        {
            // Task.Delay(0) returns an already completed task, so this method runs synchronously
            // and only keeps the async signature.
            await Task.Delay(0);
            var mapper = OrderMapper();
            return mapper.Map<OrderGroup, BaseOrderEntity>(orderGroup);
        }

        public virtual async Task<IEnumerable<BaseOrderEntity>> MapperOrderEntity(IEnumerable<OrderGroup> orderGroups)
        {
            return (await orderGroups.SelectAsync(ConvertToOrderEntity));
        }

        public virtual async Task<CartModel> MapperOrderToCart(BaseOrderEntity order)
        {
            var mapper = OrderCartMapper();
            await Task.Delay(0);
            return mapper.Map<BaseOrderEntity, CartModel>(order);
        }

        public virtual async Task<IEnumerable<CartModel>> MapperOrderToCart(IEnumerable<BaseOrderEntity> orders)
        {
            return (await orders.SelectAsync(MapperOrderToCart));
        }

        /// <summary>
        /// A new configuration is built on every call, so converting a page of 20 orders builds 20
        /// separate configurations.
        /// </summary>
        private IMapper OrderMapper()
        {
            var configuration = new MapperConfiguration(cfg =>
            {
                /// <summary>
                /// AllowNullCollections and AllowNullDestinationValues must be set before configurations
                /// used for null database Fields 
                /// </summary>
                cfg.AllowNullCollections = true;
                cfg.AllowNullDestinationValues = true;
                // MemberList.None turns off checking for unmapped members, so properties whose
                // names differ between the two types are left unset with no error.
                cfg.CreateMap<BaseOrderEntity, OrderGroup>(MemberList.None);
                cfg.CreateMap<OrderGroup, BaseOrderEntity>(MemberList.None);
            });

            return configuration.CreateMapper();
        }
        private IMapper OrderCartMapper()
        {
            var configuration = new MapperConfiguration(cfg =>
            {
                /// <summary>
                /// AllowNullCollections and AllowNullDestinationValues must be set before configurations
                /// used for null database Fields 
                /// </summary>
                cfg.AllowNullCollections = true;
                cfg.AllowNullDestinationValues = true;
                // The mapping runs one way only; nothing here converts a CartModel back into an
                // order record.
                cfg.CreateMap<BaseOrderEntity, CartModel>(MemberList.None);
            });

            return configuration.CreateMapper();
        }
    }
}
