using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{ 
    public interface IBaseOrderFormRepository
    {
        Task<IEnumerable<BaseOrderFormEntity>> GetByOrderAsync(Guid applicationId, Guid orderId);

        Task<BaseOrderFormEntity> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Needs both the form id and the order id, so the form can be matched within one order.
        /// </summary>
        Task<BaseOrderFormEntity> FindByOrderAsync(Guid applicationId, Guid id, Guid orderId);

        Task<Pagination<BaseOrderFormEntity>> GetAllAsync(Guid applicationId, BaseOrderFormQueryModel queryModel);

        Task<IEnumerable<BaseOrderFormEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderFormEntity> orderForms, Guid actorId);

        /// <summary>
        /// This overload takes the OrderId type rather than a Guid, alongside the forms to save.
        /// </summary>
        Task<IEnumerable<BaseOrderFormEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderFormEntity> orderForms, Guid actorId);

        Task<IEnumerable<BaseOrderFormEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderFormPatchUpdateModel> orderForms, Guid actorId);

        /// <summary>
        /// Deletes by a batch of ids and returns entities rather than a count.
        /// </summary>
        Task<IEnumerable<BaseOrderFormEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId);

    }
}
