/*
 * Asynchronous data-access contract for order address entities, with every operation scoped by an
 * application id. Reads fetch one address by id, all addresses of an order, or a paged result
 * driven by a query model. Writes take an actor id and return the affected entities.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Common;

using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IBaseOrderAddressRepository
    {
        Task<Pagination<BaseOrderAddressEntity>> GetAllAsync(Guid applicationId, BaseOrderAddressQueryModel queryModel);

        Task<IEnumerable<BaseOrderAddressEntity>> GetByOrderAsync(Guid applicationId, Guid orderId);

        Task<BaseOrderAddressEntity> FindAsync(Guid applicationId, Guid id);

        /// <summary>
        /// Takes both the address id and the order id, so a lookup can be tied to one order.
        /// </summary>
        Task<BaseOrderAddressEntity> FindByOrderAsync(Guid applicationId, Guid id, Guid orderId);

        Task<IEnumerable<BaseOrderAddressEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderAddressEntity> addresses, Guid actorId);

        /// <summary>
        /// This overload takes the OrderId type rather than a Guid, alongside the addresses to
        /// save.
        /// </summary>
        Task<IEnumerable<BaseOrderAddressEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderAddressEntity> addresses, Guid actorId);

        /// <summary>
        /// Takes patch models rather than full entities, yet still returns entities.
        /// </summary>
        Task<IEnumerable<BaseOrderAddressEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderAddressPatchUpdateModel> addresses, Guid actorId);

        Task<IEnumerable<BaseOrderAddressEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId);

    }
}
