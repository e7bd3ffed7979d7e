/*
 * Declares storage operations for order entities, each scoped by an application id; writes also
 * take an actor id and return the affected entity.
 */
using System;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IBaseOrderRepository
    {
        /// <summary>
        /// Pages order ids only, taking the same query model type that GetAllAsync takes for full
        /// entities.
        /// </summary>
        Task<Pagination<Guid>> GetAllOrderIdsAsync(Guid applicationId, BaseOrderQueryModel queryModel);
        Task<Pagination<BaseOrderEntity>> GetAllAsync(Guid applicationId, BaseOrderQueryModel queryModel);
        Task<BaseOrderEntity> SaveAsync(Guid applicationId, BaseOrderEntity order, Guid actorId);
        Task<BaseOrderEntity> FindAsync(Guid applicationId, Guid id);
        /// <summary>
        /// This overload locates an order by its order number string instead of its Guid.
        /// </summary>
        Task<BaseOrderEntity> FindAsync(Guid applicationId, string orderNumber);
        Task<BaseOrderEntity> PatchUpdateAsync(Guid applicationId, OrderPatchRequestModel order, Guid actorId);
        Task<BaseOrderEntity> DeleteAsync(Guid applicationId, Guid id, Guid actorId);
    }
}
