/*
 * Converts order line items between stored entities, service models and patch update models with
 * AutoMapper, each in a single-item and a list form. Every call builds its own mapper
 * configuration. Each list overload maps its elements through the matching single-item method. The
 * overload that takes an order id and a form id also stamps those ids on every entity, which is
 * how OrderFormService ties saved line items to their form.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Converts order line items between entity, service model and patch model.
    /// </summary>
    public class OrderLineItemFactory : IOrderLineItemFactory
    {
        public virtual async Task<OrderLineItem> MapperOrderLineItem(BaseOrderLineItemEntity orderLineItem)
        {
            var mapper = OrderLineItemMapper();
            // Task.Delay(0) has already completed, so mapping runs synchronously.
            await Task.Delay(0);
            return mapper.Map<BaseOrderLineItemEntity, OrderLineItem>(orderLineItem);
        }

        public virtual async Task<IEnumerable<OrderLineItem>> MapperOrderLineItem(IEnumerable<BaseOrderLineItemEntity> orderLineItems)
        {
            return await orderLineItems.SelectAsync(async x => await MapperOrderLineItem(x));
        }

        public virtual async Task<BaseOrderLineItemEntity> MapperOrderLineItemEntity(OrderLineItem orderLineItemModel)
        {
            var mapper = OrderLineItemMapper();
            await Task.Delay(0);
            return mapper.Map<OrderLineItem, BaseOrderLineItemEntity>(orderLineItemModel);
        }

        /// <summary>
        /// Called by OrderFormService with the ids of the form it has just saved.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> MapperOrderLineItemEntity(Guid orderId, Guid orderFormId, IEnumerable<OrderLineItem> orderLineItems)
        {
            return await orderLineItems.SelectAsync(async x =>
            {
                var entity = await MapperOrderLineItemEntity(x);
                // Both ids are assigned after mapping, so these arguments win over any ids copied
                // from the model.
                entity.OrderId = orderId;
                entity.OrderFormId = orderFormId;
                return entity;
            });
        }

        /// <summary>
        /// Without ids, each entity keeps whatever OrderId and OrderFormId the mapping copied.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> MapperOrderLineItemEntity(IEnumerable<OrderLineItem> orderLineItems)
        {
            return await orderLineItems.SelectAsync(async x => await MapperOrderLineItemEntity(x));
        }

        public virtual async Task<BaseOrderLineItemPatchUpdateModel> MapperOrderLineItemPatchUpdateModel(OrderLineItem orderLineItemModel)
        {
            var mapper = OrderLineItemMapper();
            await Task.Delay(0);
            return mapper.Map<OrderLineItem, BaseOrderLineItemPatchUpdateModel>(orderLineItemModel);
        }

        public virtual async Task<IEnumerable<BaseOrderLineItemPatchUpdateModel>> MapperOrderLineItemPatchUpdateModel(IEnumerable<OrderLineItem> orderLineItems)
        {
            return await orderLineItems.SelectAsync(async x => await MapperOrderLineItemPatchUpdateModel(x));
        }

        /// <summary>
        /// Only these three directions are configured, so asking the mapper for any other pair
        /// fails at Map.
        /// </summary>
        private IMapper OrderLineItemMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // With AllowNullCollections a null source collection maps to null, and with
                // AllowNullDestinationValues a null source value maps to null.
                cfg.AllowNullCollections = true;
                cfg.AllowNullDestinationValues = true;
                cfg.CreateMap<BaseOrderLineItemEntity, OrderLineItem>(MemberList.None);
                cfg.CreateMap<OrderLineItem, BaseOrderLineItemEntity>(MemberList.None);
                cfg.CreateMap<OrderLineItem, BaseOrderLineItemPatchUpdateModel>(MemberList.None);
            });
            return config.CreateMapper();
        }
    }
}
