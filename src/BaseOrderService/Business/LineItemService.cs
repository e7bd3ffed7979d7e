/*
 * Gets, lists, patches and deletes order line items for one application. Each method awaits the
 * repository call with the same name and arguments, then maps the returned BaseOrderLineItemEntity
 * values to OrderLineItem with AutoMap. The injected repository is the only state.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    public class LineItemService : ILineItemService
    {
        private readonly IBaseOrderLineItemRepository _lineItemRepository;

        public LineItemService(IBaseOrderLineItemRepository lineItemRepository)
        {
            _lineItemRepository = lineItemRepository;
        }

        public async Task<OrderLineItem> FindAsync(Guid applicationId, Guid id)
        {
            var entity = await _lineItemRepository.FindAsync(applicationId, id);
            return entity.AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }

        public async Task<Pagination<OrderLineItem>> GetAllAsync(Guid applicationId, BaseOrderLineItemQueryModel queryModel)
        {
            var entities = await _lineItemRepository.GetAllAsync(applicationId, queryModel);
            // Unlike the list methods, the paged result is mapped as a whole rather than through
            // ToList.
            return entities.AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }

        public async Task<IEnumerable<OrderLineItem>> GetByOrderAsync(Guid applicationId, Guid orderId)
        {
            var entities = await _lineItemRepository.GetByOrderAsync(applicationId, orderId);
            // ToList runs the repository's sequence once, before mapping.
            return entities.ToList().AutoMap<BaseOrderLineItemEntity, OrderLineItem>();
        }


        /// <summary>
        /// 根据IDs对订单项数据进行修改
        /// </summary>
        public async Task<IEnumerable<OrderLineItem>> PatchUpdateAsync(Guid applicationId, IEnumerable<Models.BaseOrderLineItemPatchUpdateModel> lineItems, Guid actorId)
        {
            // The patch models and actorId go to the repository unchanged; the entities it returns
            // are mapped back.
            var entities = await _lineItemRepository.PatchUpdateAsync(applicationId, lineItems, actorId);
            return entities.ToList().AutoMap<BaseOrderLineItemEntity,OrderLineItem>();
        }

        /// <summary>
        /// 单个或多个订单项删除
        /// </summary>
        public async Task<IEnumerable<OrderLineItem>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId)
        {
            // The items the repository returns for the deleted ids are mapped and returned.
            var entities = await _lineItemRepository.DeleteAsync(applicationId, ids, actorId);
            return entities.ToList().AutoMap<BaseOrderLineItemEntity,OrderLineItem>();
        }
    }
}
