/*
 * Declares the storage operations for order form payments, each scoped by an applicationId: a
 * paged query, lookups by order, by form or by payment id, several save overloads, patch updates
 * and bulk delete. The OrderId and OrderFormId wrappers keep order and form ids apart from plain
 * Guids in the lookup and save signatures. Every write takes the acting user's id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IBaseOrderPaymentRepository
    {
        Task<Pagination<BaseOrderFormPaymentEntity>> GetAllAsync(Guid applicationId, BaseOrderPaymentQueryModel queryModel);

        Task<IEnumerable<BaseOrderFormPaymentEntity>> GetByOrderAsync(Guid applicationId, OrderId orderId);

        /// <summary>
        /// OrderFormFactory loads a form's payments through this lookup.
        /// </summary>
        Task<IEnumerable<BaseOrderFormPaymentEntity>> GetByOrderFormAsync(Guid applicationId, OrderFormId orderFormId);

        Task<BaseOrderFormPaymentEntity> FindAsync(Guid applicationId, Guid id);

        Task<BaseOrderFormPaymentEntity> SaveAsync(Guid applicationId, BaseOrderFormPaymentEntity orderPayment, Guid actorId);

        Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderFormPaymentEntity> orderPayments, Guid actorId);

        Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderFormPaymentEntity> orderPayments, Guid actorId);

        /// <summary>
        /// OrderFormService calls this overload with the ids of the form it has just saved, because
        /// the payment entities it passes carry no ids of their own.
        /// </summary>
        Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsync(Guid applicationId, OrderId orderId, OrderFormId orderFormId, IEnumerable<BaseOrderFormPaymentEntity> orderPayments, Guid actorId);

        Task<IEnumerable<BaseOrderFormPaymentEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderPaymentPatchUpdateModel> orderPayments, Guid actorId);

        Task<IEnumerable<BaseOrderFormPaymentEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId);
    }
}
