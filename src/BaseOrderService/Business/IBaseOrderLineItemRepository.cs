/*
 * Declares the storage contract for order line item entities, with every call scoped by an
 * application id. Reads return a paged result for a query model, item lists for an order or an
 * order form, or single items. Writes take the actor's id and return the affected entities as a
 * sequence.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IBaseOrderLineItemRepository
    {
        Task<Pagination<BaseOrderLineItemEntity>> GetAllAsync(Guid applicationId, BaseOrderLineItemQueryModel queryModel);
        Task<IEnumerable<BaseOrderLineItemEntity>> GetByOrderFormAsync(Guid applicationId, Guid orderFormId);
        Task<IEnumerable<BaseOrderLineItemEntity>> GetByOrderAsync(Guid applicationId, Guid orderId);
        Task<BaseOrderLineItemEntity> FindAsync(Guid applicationId, Guid id);
        /// <summary>
        /// Looks up a line item by its own id together with an order id, unlike FindAsync, which
        /// takes the item id alone.
        /// </summary>
        Task<BaseOrderLineItemEntity> FindByOrderAsync(Guid applicationId, Guid id, Guid orderId);
        Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId);
        /// <summary>
        /// These overloads add the strongly typed OrderId, and then also OrderFormId, values to the
        /// same batch save.
        /// </summary>
        Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId);
        Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsync(Guid applicationId, OrderId orderId, OrderFormId orderFormId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId);
        /// <summary>
        /// Takes patch models rather than full entities, but still returns entities.
        /// </summary>
        Task<IEnumerable<BaseOrderLineItemEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderLineItemPatchUpdateModel> lineItems, Guid actorId);
        Task<IEnumerable<BaseOrderLineItemEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId);
    }
}
