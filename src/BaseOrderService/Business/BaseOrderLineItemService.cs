/*
 * Thin service over the line-item repository: each method forwards its arguments and maps the
 * returned entities to OrderLineItem with AutoMap. The single-item SaveAsync and PatchUpdateAsync
 * wrap the item in a one-element array, call the batch version and take its first result. Only the
 * plain batch save is forwarded; the repository's replace-all-by-order overloads are not called
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;


namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderLineItemService : IBaseOrderLineItemService
    {
        private readonly IBaseOrderLineItemRepository _lineItemRepository;

        public BaseOrderLineItemService(IBaseOrderLineItemRepository lineItemRepository)
        {
            _lineItemRepository = lineItemRepository;
        }
        public virtual async Task<OrderLineItem?> FindAsync(Guid applicationId, Guid id)
        {
            return (await _lineItemRepository.FindAsync(applicationId, id)).AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }
        public virtual async Task<Pagination<OrderLineItem>> GetAllAsync(Guid applicationId, BaseOrderLineItemQueryModel queryModel)
        {
            return (await _lineItemRepository.GetAllAsync(applicationId, queryModel)).AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }
        public virtual async Task<IEnumerable<OrderLineItem>> GetByOrderAsync(Guid applicationId, Guid orderId)
        {
            return (await _lineItemRepository.GetByOrderAsync(applicationId, orderId)).ToList().AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }
        public async Task<OrderLineItem> SaveAsync(Guid applicationId, BaseOrderLineItemEntity lineItem, Guid actorId)
        {
            // The repository returns one entity per input line. The result is therefore the stored
            // row that matched, or the newly inserted line.
            return (await SaveAsync(applicationId, new[] { lineItem }, actorId)).FirstOrDefault();
        }
        public async Task<IEnumerable<OrderLineItem>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId)
        {
            // Validation errors from the repository, such as a missing OrderId or OrderFormId,
            // surface here as ArgumentException.
            return (await _lineItemRepository.SaveAsync(applicationId, lineItems, actorId)).ToList().AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }

        public virtual async Task<OrderLineItem?> PatchUpdateAsync(Guid applicationId, BaseOrderLineItemPatchUpdateModel lineItem, Guid actorId)
        {
            // Likewise returns the one patched or inserted line; fields left null in the model
            // stay as stored.
            return (await this.PatchUpdateAsync(applicationId, new[] {lineItem}, actorId)).FirstOrDefault();
        }

        public virtual async Task<IEnumerable<OrderLineItem>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderLineItemPatchUpdateModel> lineItems, Guid actorId)
        {
            return (await _lineItemRepository.PatchUpdateAsync(applicationId, lineItems, actorId)).ToList().AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }

        public virtual async Task<IEnumerable<OrderLineItem>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId)
        {
            // Only lines that existed are returned, mapped; unknown ids produce no entry.
            return (await _lineItemRepository.DeleteAsync(applicationId, ids, actorId)).ToList().AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }
    }
}
