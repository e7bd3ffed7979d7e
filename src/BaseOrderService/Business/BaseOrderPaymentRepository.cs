/*
 * Stores, updates and queries the payment records of orders through an Entity Framework Core
 * context, and every query is limited to one applicationId. Reads run without change tracking.
 * Writes go through the batch SaveAsync, which either copies incoming fields onto the stored row
 * or inserts a new one, then writes everything with a single SaveChangesAsync. The two overloads
 * that replace a payment set work out which existing payment ids to drop and pass them to
 * SaveAsyncByOrder, which deletes those and then saves the incoming list. PatchUpdateAsync
 * overwrites only the fields a caller supplies, and the model classes at the end carry patch input
 * and list filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseService.Entities.Enums;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Every method here scopes reads and writes to the applicationId it is given, so rows of other
    /// applications are neither returned nor touched.
    /// </summary>
    public class BaseOrderPaymentRepository : IBaseOrderPaymentRepository
    {
        private const string CachePrefix = "BaseOrderPayment-";

        /// <summary>
        /// Each write method queues its changes on this shared context and writes them with one
        /// SaveChangesAsync at its end.
        /// </summary>
        private readonly BaseServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;

        public BaseOrderPaymentRepository(BaseServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        #region [ BaseOrderPayment ]
        /// <summary>
        /// Builds one query by adding filters in turn, each joined with AND, then pages it. The
        /// defaults are written back into the caller's queryModel, so after the call it holds 20
        /// and 1 when those were unset.
        /// </summary>
        public virtual async Task<Pagination<BaseOrderFormPaymentEntity>> GetAllAsync(Guid applicationId, BaseOrderPaymentQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;

            var query = _dataContext.BaseOrderFormPayments.Where(x => x.ApplicationId == applicationId);
            if (queryModel.StatusObj != null)
            {
                // The enum is cast to int because the stored Status column is an int.
                query = query.Where(x => x.Status == (int)queryModel.StatusObj.Value);
            }

            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Within this block the terms are joined with OR, so a row matches when its
                // MetadataContent contains any one of them. For example, terms "visa" and "cash"
                // match a row containing either word. The block as a whole is still ANDed with the
                // other filters.
                var predicate = PredicateBuilder.New<BaseOrderFormPaymentEntity>();
                foreach (var ts in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(q => q.MetadataContent.Contains(ts));
                }

                query = query.Where(predicate);
            }

            // This is a further AND condition, so a row must also contain this whole string.
            if (!string.IsNullOrEmpty(queryModel.FullTextSearch))
            {
                var ts = queryModel.FullTextSearch;
                query = query.Where(q => q.MetadataContent.Contains(ts));
            }

            if (!string.IsNullOrEmpty(queryModel.CustomerId))
            {
                // Both sides are lowered, so "ABC" and "abc" match the same customer.
                query = query.Where(x => x.CustomerId.ToLower() == queryModel.CustomerId.ToLower());
            }

            var sortQueryStr = string.Empty;
            // With no sort, or with "-LastModifiedOnDate", the order is fixed to OrderId then
            // OrderFormId and an empty sort string goes to the pager. Any other value is formatted
            // and the ordering is left to GetPagedAsync.
            if (string.IsNullOrEmpty(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                query = query.OrderBy(x => x.OrderId).ThenBy(x => x.OrderFormId);
            }
            else
            {
                sortQueryStr = QueryUtils.FormatSortInput(queryModel.Sort);
            }

            // CurrentPage and PageSize are sure to have values here because of the defaults set
            // above.
            return await query.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortQueryStr);
        }

        /// <summary>
        /// Returns the detached payments of one order, or an empty list when it has none. The
        /// SaveAsync overload that takes an OrderId uses it to find current rows.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> GetByOrderAsync(Guid applicationId, OrderId orderId)
        {
            return await _dataContext.BaseOrderFormPayments.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId
                            && x.OrderId == orderId.AsPrimitive())
                .ToListAsync();
        }

        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> GetByOrderFormAsync(Guid applicationId, OrderFormId orderFormId)
        {
            return await _dataContext.BaseOrderFormPayments.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId
                            && x.OrderFormId == orderFormId.AsPrimitive())
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when no payment of this application has the id. The entity is detached
        /// because of AsNoTracking, so any change to it is only written after Update attaches it
        /// again.
        /// </summary>
        public virtual async Task<BaseOrderFormPaymentEntity> FindAsync(Guid applicationId, Guid id)
        {
            return await _dataContext.BaseOrderFormPayments.AsNoTracking()
                .FirstOrDefaultAsync(x => x.ApplicationId == applicationId
                        && x.PaymentId == id);
        }

        /// <summary>
        /// Wraps one payment in an array for the batch overload and returns the single saved
        /// entity.
        /// </summary>
        public virtual async Task<BaseOrderFormPaymentEntity> SaveAsync(Guid applicationId, BaseOrderFormPaymentEntity orderPayment, Guid actorId)
        {
            return (await SaveAsync(applicationId, new[] { orderPayment }, actorId)).FirstOrDefault();
        }

        /// <summary>
        /// Upserts each payment. The result holds the stored entities that were changed or the new
        /// ones added, in input order.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderFormPaymentEntity> orderPayments, Guid actorId)
        {
            var updated = new List<BaseOrderFormPaymentEntity>();
            foreach (var orderPayment in orderPayments)
            {
                BaseOrderFormPaymentEntity o = null;
                // Throwing here skips SaveChangesAsync, so this call writes nothing. Entities
                // handled earlier in the loop stay attached to the context.
                if (orderPayment.OrderId == Guid.Empty)
                {
                    throw new ArgumentException("OrderIdMissing");
                }

                // A PaymentId that is set but not found leaves o null, so the payment is inserted
                // under the id it already carries.
                if (orderPayment.PaymentId != Guid.Empty)
                {
                    o = await FindAsync(applicationId, orderPayment.PaymentId);
                }
                else
                {
                    // A new id is generated only when none was given, so callers get it back on
                    // the returned entity.
                    orderPayment.PaymentId = Guid.NewGuid();
                }

                // Set before the branch so that the insert path stores the caller's application.
                orderPayment.ApplicationId = applicationId;
                if (o != null)
                {
                    o.OrderId = orderPayment.OrderId;
                    o.OrderFormId = orderPayment.OrderFormId;
                    o.Description = orderPayment.Description;
                    o.BillingAddressId = orderPayment.BillingAddressId;
                    o.PaymentMethodId = orderPayment.PaymentMethodId;
                    o.PaymentMethodName = orderPayment.PaymentMethodName;
                    o.CustomerName = orderPayment.CustomerName;
                    o.ValidationCode = orderPayment.ValidationCode;
                    o.AuthorizationCode = orderPayment.AuthorizationCode;
                    o.TransactionType = orderPayment.TransactionType;
                    o.TransactionId = orderPayment.TransactionId;
                    o.ProviderTransactionId = orderPayment.ProviderTransactionId;

                    o.SubmittedTime = orderPayment.SubmittedTime;
                    o.SubmittedUserId = orderPayment.SubmittedUserId;
                    o.PaymentType = orderPayment.PaymentType;
                    o.StatusEnumObj = orderPayment.StatusEnumObj;

                    o.MetaContentType = orderPayment.MetaContentType;
                    o.MetadataContentObjs = orderPayment.MetadataContentObjs;

                    o.UpdateTracking(actorId);
                    // o was read without tracking, so Update attaches it and marks all its
                    // properties as modified. Every copied field is written, including null
                    // values.
                    _dataContext.BaseOrderFormPayments.Update(o);
                    updated.Add(o);
                }
                else
                {
                    // The incoming object itself is added, so the caller's instance becomes the
                    // tracked entity and gets the tracking values.
                    o = orderPayment;
                    o.CreateTracking(actorId);
                    o.UpdateTracking(actorId);

                    _dataContext.BaseOrderFormPayments.Add(o);
                    updated.Add(o);
                }
            }

            await _dataContext.SaveChangesAsync();

            return updated;
        }

        /// <summary>
        /// Makes the incoming list the full payment set of the order. Existing payments whose ids
        /// are absent from the list are deleted, and the rest are saved. A null or empty list
        /// deletes every payment of the order.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderFormPaymentEntity> orderPayments, Guid actorId)
        {
            var orderPaymentsExist = await GetByOrderAsync(applicationId, orderId);
            // Starts with every existing id as a delete candidate. Ids that appear in the incoming
            // list are struck off below.
            var orderPaymentsExistIds = orderPaymentsExist.Select(x => x.PaymentId).ToList();

            if (orderPayments != null && orderPayments.Any())
            {
                orderPayments.ForEach(o =>
                {
                    if (orderPaymentsExistIds.Contains(o.PaymentId))
                    {
                        orderPaymentsExistIds.Remove(o.PaymentId);
                    }

                    // Forces each incoming payment onto this order, whatever OrderId it had.
                    o.OrderId = orderId.AsPrimitive();
                });
            }

            return await SaveAsyncByOrder(applicationId, orderPaymentsExistIds, orderPayments, actorId);
        }

        /// <summary>
        /// Same flow as the OrderId overload, but candidates come from one order form and a wider
        /// rule keeps rows. With a null or empty list nothing is struck off, so every payment of
        /// the form is deleted.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsync(Guid applicationId, OrderId orderId, OrderFormId orderFormId, IEnumerable<BaseOrderFormPaymentEntity> orderPayments, Guid actorId)
        {
            var orderPaymentsExist = await GetByOrderFormAsync(applicationId, orderFormId);
            var orderPaymentsExistIds = orderPaymentsExist.Select(x => x.PaymentId).ToList();

            if (orderPayments != null && orderPayments.Any())
            {
                foreach (var payment in orderPayments)
                {
                    // An existing payment is kept when it has this incoming PaymentId, when its
                    // status is not Void, or when it shares this payment's non-empty
                    // InvoiceNumber. So once any payment comes in, only Void rows that match no
                    // incoming entry stay marked for deletion.
                    foreach (var kept in orderPaymentsExist.Where(x =>
                            x.PaymentId == payment.PaymentId
                            || x.StatusEnumObj != PaymentStatusEnum.Void
                            || (!string.IsNullOrEmpty(payment.InvoiceNumber) && x.InvoiceNumber == payment.InvoiceNumber)))
                    {
                        orderPaymentsExistIds.Remove(kept.PaymentId);
                    }

                    // Each incoming payment is forced onto this order and order form.
                    payment.OrderId = orderId.AsPrimitive();
                    payment.OrderFormId = orderFormId.AsPrimitive();
                }
            }

            // Deletion and save then run together in one transaction.
            return await SaveAsyncByOrder(applicationId, orderPaymentsExistIds, orderPayments, actorId);
        }

        /// <summary>
        /// Applies a partial update. A null or empty value in the model leaves the stored field
        /// unchanged, so a field cannot be cleared to empty through this method.
        /// </summary>
        public async Task<IEnumerable<BaseOrderFormPaymentEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderPaymentPatchUpdateModel> orderPayments, Guid actorId)
        {
            var updated = new List<BaseOrderFormPaymentEntity>();
            foreach (var orderPayment in orderPayments)
            {
                var isCreate = false;
                BaseOrderFormPaymentEntity o = null;
                if (orderPayment.OrderId == Guid.Empty)
                {
                    throw new ArgumentException("OrderIdMissing");
                }

                // Both null and an empty Guid count as no id, and a new one is generated.
                if (orderPayment.PaymentId != null && orderPayment.PaymentId != Guid.Empty)
                {
                    o = await FindAsync(applicationId, orderPayment.PaymentId.Value);
                    isCreate = false;
                }
                else
                {
                    // Assigned on the model before the AutoMap call below, which builds the new
                    // entity from this model.
                    orderPayment.PaymentId = Guid.NewGuid();
                    isCreate = true;
                }

                // Also covers an id that was given but not found, which turns the patch into an
                // insert built from the model.
                if (o == null)
                {
                    isCreate = true;
                    o = AutoMapperUtils.AutoMap<BaseOrderPaymentPatchUpdateModel, BaseOrderFormPaymentEntity>(
                        orderPayment);
                }

                // The checks below copy supplied values only. They do not copy OrderId,
                // CustomerId, Amount or InvoiceNumber, so an existing payment keeps its stored
                // values for those.
                if (!string.IsNullOrEmpty(orderPayment.Description))
                {
                    o.Description = orderPayment.Description;
                }

                if (!string.IsNullOrEmpty(orderPayment.BillingAddressId))
                {
                    o.BillingAddressId = orderPayment.BillingAddressId;
                }

                if (orderPayment.PaymentMethodId != null)
                {
                    o.PaymentMethodId = orderPayment.PaymentMethodId.Value;
                }

                if (!string.IsNullOrEmpty(orderPayment.PaymentMethodName))
                {
                    o.PaymentMethodName = orderPayment.PaymentMethodName;
                }

                if (!string.IsNullOrEmpty(orderPayment.CustomerName))
                {
                    o.CustomerName = orderPayment.CustomerName;
                }

                if (!string.IsNullOrEmpty(orderPayment.ValidationCode))
                {
                    o.ValidationCode = orderPayment.ValidationCode;
                }

                if (!string.IsNullOrEmpty(orderPayment.AuthorizationCode))
                {
                    o.AuthorizationCode = orderPayment.AuthorizationCode;
                }

                if (!string.IsNullOrEmpty(orderPayment.TransactionType))
                {
                    o.TransactionType = orderPayment.TransactionType;
                }

                if (!string.IsNullOrEmpty(orderPayment.ProviderTransactionId))
                {
                    o.ProviderTransactionId = orderPayment.ProviderTransactionId;
                }

                if (!string.IsNullOrEmpty(orderPayment.TransactionId))
                {
                    o.TransactionId = orderPayment.TransactionId;
                }

                if (orderPayment.PaymentType != null)
                {
                    o.PaymentType = orderPayment.PaymentType.Value;
                }

                if (orderPayment.StatusObj != null)
                {
                    o.StatusEnumObj = orderPayment.StatusObj.Value;
                }

                if (orderPayment.MetaContentType != null)
                {
                    o.MetaContentType = orderPayment.MetaContentType;
                }

                if (orderPayment.MetadataContentObjs != null)
                {
                    o.MetadataContentObjs = orderPayment.MetadataContentObjs;
                }

                // This overwrites any ApplicationId that came through the mapping, so the row
                // stays in the caller's application.
                o.ApplicationId = applicationId;
                // Both new and existing rows get UpdateTracking. Only new rows also get
                // CreateTracking.
                if (isCreate)
                {
                    o.CreateTracking(actorId);
                    o.UpdateTracking(actorId);
                    _dataContext.BaseOrderFormPayments.Add(o);
                }
                else
                {
                    o.UpdateTracking(actorId);
                    _dataContext.BaseOrderFormPayments.Update(o);
                }

                updated.Add(o);
            }

            await _dataContext.SaveChangesAsync();
            return updated;
        }

        /// <summary>
        /// Removes rows from the database and returns the entities that were removed. Ids with no
        /// matching row in this application are ignored.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId)
        {
            // ids.Contains is translated into a set test in SQL, so every row is fetched in one
            // query.
            var res = await _dataContext.BaseOrderFormPayments.Where(x => x.ApplicationId == applicationId && ids.Contains(x.PaymentId)).ToListAsync();
            _dataContext.BaseOrderFormPayments.RemoveRange(res);
            await _dataContext.SaveChangesAsync();
            return res;
        }

        /// <summary>
        /// Replaces an order's payment set in two steps. Existing payments whose ids are passed in
        /// are deleted first, then the incoming list is saved. Each step calls SaveChangesAsync on
        /// its own, in one transaction, so the delete is undone if the save later throws.
        /// </summary>
        protected virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> SaveAsyncByOrder(
            Guid applicationId,
            IEnumerable<Guid> paymentsCheckExist,
            IEnumerable<BaseOrderFormPaymentEntity> orderPayments,
            Guid actorId)
        {
            await using var transaction = await _dataContext.Database.BeginTransactionAsync();
            // The delete step runs only when there are candidate ids.
            if (paymentsCheckExist.Any())
            {
                await DeleteAsync(applicationId, paymentsCheckExist, actorId);
            }

            // A null list is saved as an empty one, so a call that only deletes still works.
            var saved = await SaveAsync(applicationId, orderPayments ?? Enumerable.Empty<BaseOrderFormPaymentEntity>(), actorId);
            await transaction.CommitAsync();
            return saved;
        }
        #endregion
    }

    /// <summary>
    /// Patch input where null, or an empty string, means "leave this field unchanged". The
    /// MaxLength attributes bound the lengths the model accepts.
    /// </summary>
    public class BaseOrderPaymentPatchUpdateModel : IMetadataContentObjs
    {
        public Guid OrderId { get; set; }

        /// <summary>
        /// Nullable so a patch can leave it out. PatchUpdateAsync then creates a new payment.
        /// </summary>
        public Guid? PaymentId { get; set; }

        public string Description { get; set; }

        public string BillingAddressId { get; set; }

        public Guid? PaymentMethodId { get; set; }

        [MaxLength(200)]
        public string PaymentMethodName { get; set; }

        [MaxLength(100)]
        public string CustomerId { get; set; }

        [MaxLength(200)]
        public string CustomerName { get; set; }

        public float? Amount { get; set; }

        [MaxLength(64)]
        public string ValidationCode { get; set; }

        [MaxLength(255)]
        public string AuthorizationCode { get; set; }

        [MaxLength(255)]
        public string TransactionType { get; set; }

        [MaxLength(255)]
        public string TransactionId { get; set; }

        [MaxLength(255)]
        public string ProviderTransactionId { get; set; }

        [MaxLength(512)]
        public string InvoiceNumber { get; set; }

        public int? PaymentType { get; set; }

        /// <summary>
        /// Not mapped to a column. PatchUpdateAsync copies it onto StatusEnumObj when it has a
        /// value.
        /// </summary>
        [NotMapped]
        public PaymentStatusEnum? StatusObj { get; set; }

        public string MetaContentType { get; set; }

        [NotMapped]
        public List<MetadataValue> MetadataContentObjs { get; set; }
    }

    /// <summary>
    /// Adds a customer and status filter to the paging, sorting and text-search fields used by
    /// GetAllAsync.
    /// </summary>
    public class BaseOrderPaymentQueryModel : PaginationRequest
    {
        public string CustomerId { get; set; }

        /// <summary>
        /// When set, this is compared to the stored int Status of each payment.
        /// </summary>
        public StatusEnum? StatusObj { get; set; }
    }

    /// <summary>
    /// Carries a payment method id and a name of at most 200 characters.
    /// </summary>
    public class OrderPaymentProcessModel
    {
        public Guid? PaymentMethodId { get; set; }

        [MaxLength(200)]
        public string PaymentMethodName { get; set; }
    }
}
