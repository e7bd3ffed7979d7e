using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    ///订单项服务接口
    /// </summary>
    public interface ILineItemService
    {
        /// <summary>
        /// 查找订单项
        /// </summary>
        /// <param name="applicationId">应用ID</param>
        /// <param name="id">订单项ID</param>
        Task<OrderLineItem> FindAsync(Guid applicationId, Guid id);
        /// <summary>
        /// 分页查询订单项
        /// </summary>
        /// <param name="applicationId">应用ID</param>
        /// <param name="queryModel">资源查询模型</param>
        Task<Pagination<OrderLineItem>> GetAllAsync(Guid applicationId, BaseOrderLineItemQueryModel queryModel);
        /// <summary>
        /// 根据订单查询订单项
        /// </summary>
        /// <param name="applicationId">应用ID</param>
        /// <param name="orderId">订单ID</param>
        Task<IEnumerable<OrderLineItem>> GetByOrderAsync(Guid applicationId, Guid orderId);
        /// <summary>
        /// 删除订单项
        /// </summary>
        /// <param name="applicationId">应用ID</param>
        /// <param name="ids">主键集</param>
        /// <param name="actorId">操作人标识</param>
        Task<IEnumerable<OrderLineItem>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId);
        /// <summary>
        /// 更新订单项
        /// </summary>
        /// <param name="applicationId">应用ID</param>
        /// <param name="lineItems">订单项</param>
        /// <param name="actorId">操作人标识</param>
        Task<IEnumerable<OrderLineItem>> PatchUpdateAsync(Guid applicationId, IEnumerable<GALREVAN.BaseOrderService.Business.Models.BaseOrderLineItemPatchUpdateModel> lineItems, Guid actorId);
    }
}
