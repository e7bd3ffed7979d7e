/*
 * Declares asynchronous mapping between order line item entities and OrderLineItem models. It also
 * builds patch update models from OrderLineItem models, for single items and for sequences.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using GALREVAN.Framework.Common;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseOrderService.Business.Models;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IOrderLineItemFactory
    {
        Task<OrderLineItem> MapperOrderLineItem(BaseOrderLineItemEntity orderLineItem);

        Task<IEnumerable<OrderLineItem>> MapperOrderLineItem(IEnumerable<BaseOrderLineItemEntity> orderLineItems);

        Task<BaseOrderLineItemEntity> MapperOrderLineItemEntity(OrderLineItem orderLineItemModel);

        /// <summary>
        /// This overload takes an order id and an order form id together with the models, alongside
        /// the overload that takes the models alone.
        /// </summary>
        Task<IEnumerable<BaseOrderLineItemEntity>> MapperOrderLineItemEntity(Guid orderId, Guid orderFormId, IEnumerable<OrderLineItem> orderLineItems);

        Task<IEnumerable<BaseOrderLineItemEntity>> MapperOrderLineItemEntity(IEnumerable<OrderLineItem> orderLineItems);

        /// <summary>
        /// Produces the patch update model type that IBaseOrderLineItemRepository.PatchUpdateAsync
        /// accepts, instead of a full entity.
        /// </summary>
        Task<BaseOrderLineItemPatchUpdateModel> MapperOrderLineItemPatchUpdateModel(OrderLineItem orderLineItemModel);

        Task<IEnumerable<BaseOrderLineItemPatchUpdateModel>> MapperOrderLineItemPatchUpdateModel(IEnumerable<OrderLineItem> orderLineItems);
    }
}
