using System;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseService.Entities.Interfaces;
using GALREVAN.Framework.ApiUtils.Authentication;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Saves and deletes whole orders, running the registered order interceptors around each change.
    /// </summary>
    public interface IOrderService
    {
        Task<OrderGroup> SaveAsync(Guid applicationId, IOrderGroup orderGroup, RequestUser actor);

        Task<BaseOrderEntity> DeleteAsync(Guid applicationId, Guid id, RequestUser actor);
    }
}
