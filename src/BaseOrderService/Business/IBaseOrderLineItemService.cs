using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Interface of order line item service
    /// </summary>
    public interface IBaseOrderLineItemService
    {
        /// <summary>
        /// Find order line item by id
        /// </summary>
        /// <param name="id">Order line item id</param>
        Task<OrderLineItem> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Get order line item page
        /// </summary>
        /// <param name="queryModel">Query conditions model</param>
        Task<Pagination<OrderLineItem>> GetAllAsync(Guid applicationId, BaseOrderLineItemQueryModel queryModel);

        /// <summary>
        /// Get order line items by order id
        /// </summary>
        Task<IEnumerable<OrderLineItem>> GetByOrderAsync(Guid applicationId, Guid orderId);

        /// <summary>
        /// Saves one line item entity and returns it as a service model.
        /// </summary>
        Task<OrderLineItem> SaveAsync(Guid applicationId, BaseOrderLineItemEntity lineItem, Guid actorId);

        /// <summary>
        /// Batch form of the save above, returning the service models of the saved items.
        /// </summary>
        Task<IEnumerable<OrderLineItem>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId);

        /// <summary>
        /// Patch update order line item
        /// </summary>
        /// <param name="lineItem">Line item patch update model</param>
        Task<OrderLineItem> PatchUpdateAsync(Guid applicationId, BaseOrderLineItemPatchUpdateModel lineItem, Guid actorId);

        /// <summary>
        /// Batch patch update order line item
        /// </summary>
        /// <param name="lineItems">Line Item patch update models</param>
        Task<IEnumerable<OrderLineItem>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderLineItemPatchUpdateModel> lineItems, Guid actorId);

        /// <summary>
        /// Batch delete order line items
        /// </summary>
        /// <param name="ids">Line item ids</param>
        Task<IEnumerable<OrderLineItem>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId);
    }
}
