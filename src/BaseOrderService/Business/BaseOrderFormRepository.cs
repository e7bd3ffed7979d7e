/*
 * Reads and writes order-form rows through the EF Core context, and every query is scoped to one
 * application id. The list method builds a filtered, sorted query and hands paging to
 * GetPagedAsync. The plain save matches each incoming form to a stored row by order number, then
 * type, then name, then id. It either overwrites that row or inserts the form. The order-level
 * save deletes the order's unmatched forms and then calls the plain save, both inside one
 * transaction. Patch updates copy only the fields a model supplies, and delete removes rows
 * outright.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using static GALREVAN.Framework.Business.QueryUtils;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderFormRepository : IBaseOrderFormRepository
    {
        private const string CachePrefix = "BaseOrderForm-";
        /// <summary>
        /// Shared by every method; the batch write methods each end with a single SaveChangesAsync,
        /// so a batch reaches the database in one call.
        /// </summary>
        private readonly BaseServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;

        public BaseOrderFormRepository(
            BaseServiceDbContext dataContext,
            ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Missing page values default to page 1 with 20 rows. They are written back into the query
        /// model, which the final call reads through .Value.
        /// </summary>
        public virtual async Task<Pagination<BaseOrderFormEntity>> GetAllAsync(Guid applicationId, BaseOrderFormQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize.HasValue ? queryModel.PageSize.Value : 20;
            queryModel.CurrentPage = queryModel.CurrentPage.HasValue ? queryModel.CurrentPage.Value : 1;

            var queryable = _dataContext.BaseOrderForms.Where(x => x.ApplicationId == applicationId);

            if (queryModel.StatusObj != null)
            {
                // Status is stored as an int, so the enum is cast for the comparison.
                queryable = queryable.Where(x => x.Status == (int)queryModel.StatusObj);
            }

            // The terms in ListTextSearch are OR-ed: a row passes when its metadata content
            // contains any one of them. For example, the terms "red" and "blue" keep rows that
            // contain either word.
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var predicate = PredicateBuilder.New<BaseOrderFormEntity>();
                foreach (var textSearch in queryModel.ListTextSearch)
                {
                    // Each iteration captures its own textSearch, so every OR branch tests a
                    // different term.
                    predicate = predicate.Or(q => q.MetadataContent.Contains(textSearch));
                }
                queryable = queryable.Where(predicate);
            }

            // FullTextSearch is AND-ed on top of the list filter, so a row must also contain this
            // whole string.
            if (!string.IsNullOrWhiteSpace(queryModel.FullTextSearch))
            {
                var textSearch = queryModel.FullTextSearch;
                queryable = queryable.Where(q => q.MetadataContent.Contains(textSearch));
            }

            var sortInput = string.Empty;
            // An empty sort, or exactly "-LastModifiedOnDate", gets a fixed order by order id,
            // then form id, and an empty sort string is passed on. Any other value is formatted
            // and left for GetPagedAsync to apply.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                queryable = queryable.OrderBy(x => x.OrderId).ThenBy(x => x.OrderFormId);
            }
            else
            {
                sortInput = FormatSortInput(queryModel.Sort);
            }

            return await queryable.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortInput);
        }

        public virtual async Task<IEnumerable<BaseOrderFormEntity>> GetByOrderAsync(Guid applicationId, Guid orderId)
        {
            // No-tracking read of all forms of one order in the application; an unknown order
            // gives an empty list.
            return await _dataContext.BaseOrderForms.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.OrderId == orderId).ToListAsync();
        }

        public virtual async Task<BaseOrderFormEntity> FindAsync(Guid applicationId, Guid id)
        {
            // Looks a form up by id within the application only, not within an order, and returns
            // null when none matches. The result is untracked, so a caller that changes it must
            // attach it, as SaveAsync does with Update.
            return await _dataContext.BaseOrderForms.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.OrderFormId == id).FirstOrDefaultAsync();
        }

        public virtual async Task<BaseOrderFormEntity> FindByOrderAsync(Guid applicationId, Guid id, Guid orderId)
        {
            // Same as FindAsync, but the form must also belong to the given order.
            return await _dataContext.BaseOrderForms.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.OrderFormId == id && x.OrderId == orderId).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Upserts a batch. Incoming entities can be changed here (new id, application id), and for
        /// new rows they are the very objects added and returned.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderFormEntity> orderForms, Guid actorId)
        {
            var updated = new List<BaseOrderFormEntity>();
            foreach (var orderForm in orderForms)
            {
                BaseOrderFormEntity o = null;
                // An empty order id rejects the whole batch; SaveChangesAsync runs only after the
                // loop, so nothing from earlier forms has been written yet.
                if (orderForm.OrderId == System.Guid.Empty)
                {
                    throw new ArgumentException("OrderIdMissing");
                }

                // Matching goes by order number, type and name within the same order, then by bare
                // id across the application. Each step runs only when the previous one found
                // nothing and its own key is non-empty. These lookups read the database, so they
                // don't see forms added earlier in this same call.
                if (!string.IsNullOrEmpty(orderForm.OrderNumber))
                {
                    o = await _dataContext.BaseOrderForms.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.OrderId == orderForm.OrderId && x.OrderNumber == orderForm.OrderNumber).FirstOrDefaultAsync();
                }

                if (o == null && !string.IsNullOrEmpty(orderForm.Type))
                {
                    o = await _dataContext.BaseOrderForms.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.OrderId == orderForm.OrderId && x.Type == orderForm.Type).FirstOrDefaultAsync();
                }

                if (o == null && !string.IsNullOrEmpty(orderForm.Name))
                {
                    o = await _dataContext.BaseOrderForms.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.OrderId == orderForm.OrderId && x.Name == orderForm.Name).FirstOrDefaultAsync();
                }

                if (o == null && orderForm.OrderFormId != System.Guid.Empty)
                {
                    o = await this.FindAsync(applicationId, orderForm.OrderFormId);
                }

                // A fresh id is assigned even when a stored row matched; that row keeps its own
                // id, and the incoming object is not saved.
                if (orderForm.OrderFormId == System.Guid.Empty)
                {
                    orderForm.OrderFormId = Guid.NewGuid();
                }
                orderForm.ApplicationId = applicationId;

                // The matched row is untracked, so its fields are overwritten and Update attaches
                // it with every property marked modified. Type and ApplicationId are not copied,
                // so the row keeps its own.
                if (o != null)
                {
                    o.OrderId = orderForm.OrderId;
                    o.Name = orderForm.Name;
                    o.OrderNumber = orderForm.OrderNumber;
                    o.BillingAddressId = orderForm.BillingAddressId;
                    o.DiscountAmount = orderForm.DiscountAmount;
                    o.SubTotal = orderForm.SubTotal;
                    o.ShippingTotal = orderForm.ShippingTotal;
                    o.HandlingTotal = orderForm.HandlingTotal;
                    o.TaxTotal = orderForm.TaxTotal;
                    o.Total = orderForm.Total;
                    o.AuthorizedPaymentTotal = orderForm.AuthorizedPaymentTotal;
                    o.CapturedPaymentTotal = orderForm.CapturedPaymentTotal;
                    o.StatusObj = orderForm.StatusObj;
                    o.MetadataObjs = orderForm.MetadataObjs;
                    o.MetaContentType = orderForm.MetaContentType;
                    o.MetadataContentObjs = orderForm.MetadataContentObjs;
                    o.UpdateTracking(actorId);
                    _dataContext.BaseOrderForms.Update(o);
                    updated.Add(o);
                }
                else
                {
                    // With no match, the incoming object itself is inserted, stamped by the actor
                    // as both created and updated.
                    o = orderForm;
                    o.CreateTracking(actorId);
                    o.UpdateTracking(actorId);
                    _dataContext.BaseOrderForms.Add(o);
                    updated.Add(o);
                }
            }
            // One commit for the whole batch; the returned list holds updated rows and inserted
            // forms in input order.
            await _dataContext.SaveChangesAsync();
            return updated;
        }

        /// <summary>
        /// Replaces the forms of one order: incoming forms are upserted and old forms that no
        /// incoming form matches are deleted. Example, with no order numbers or names: old forms of
        /// type "A" and "B" and one incoming form of type "A"; form "A" is updated and form "B" is
        /// deleted.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderFormEntity> orderForms, Guid actorId)
        {
            // Read before the transaction opens and without tracking; this list serves only to
            // match incoming forms and to pick the ids to delete.
            var oldOrderForms = (await this.GetByOrderAsync(applicationId, (Guid)orderId)).ToList();
            // The deletion and the save below commit together, or not at all.
            await using var transaction = await _dataContext.Database.BeginTransactionAsync();
            // With a null or empty list nothing is deleted and the existing forms stay. The call
            // below then saves no form.
            if (orderForms != null && orderForms.Any())
            {
                // Every old form starts out marked for deletion; matched ones are taken off below.
                var deleteIds = oldOrderForms.Select(x => x.OrderFormId).ToList();
                foreach (var form in orderForms)
                {
                    // An old form is kept when the save below will match it: by order number, then
                    // type, then name, then id, as SaveAsync looks it up. Its own id leaves the
                    // delete list.
                    var kept = oldOrderForms.FirstOrDefault(x => !string.IsNullOrEmpty(form.OrderNumber) && x.OrderNumber == form.OrderNumber)
                        ?? oldOrderForms.FirstOrDefault(x => !string.IsNullOrEmpty(form.Type) && x.Type == form.Type)
                        ?? oldOrderForms.FirstOrDefault(x => !string.IsNullOrEmpty(form.Name) && x.Name == form.Name)
                        ?? oldOrderForms.FirstOrDefault(x => x.OrderFormId == form.OrderFormId);
                    if (kept != null)
                    {
                        deleteIds.Remove(kept.OrderFormId);
                    }
                    // Each incoming form is bound to this order, whatever order id it carried,
                    // which also sets the key the inner save requires and matches on.
                    form.OrderId = (Guid)orderId;
                }

                // Deletion runs its own SaveChangesAsync before the inner save, inside the
                // transaction above.
                if (deleteIds.Any())
                {
                    await DeleteAsync(applicationId, deleteIds, actorId);
                }
            }
            
            // Runs on the same context, so its SaveChangesAsync falls inside the open transaction;
            // a null list is passed on as empty.
            var saved = await this.SaveAsync(applicationId, orderForms ?? Enumerable.Empty<BaseOrderFormEntity>(), actorId);
            await transaction.CommitAsync();
            return saved;
        }

        /// <summary>
        /// Applies partial changes to a batch: a form found by id in the application gets only the
        /// fields its model supplies, and an unknown or empty id becomes a new row. Example: a
        /// patch with a stored id and only Total = 50 changes Total, the order id and the update
        /// stamp.
        /// </summary>
        public async Task<IEnumerable<BaseOrderFormEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderFormPatchUpdateModel> orderForms, Guid actorId)
        {
            var updated = new List<BaseOrderFormEntity>();
            foreach (BaseOrderFormPatchUpdateModel orderForm in orderForms)
            {
                bool isNew = false;
                BaseOrderFormEntity entity = null;
                // A null or empty order id rejects the whole batch before anything is saved.
                if (orderForm.OrderId == default || orderForm.OrderId == System.Guid.Empty)
                {
                    throw new ArgumentException("OrderIdMissing");
                }

                // A given id that matches no row leaves entity null and falls through to the
                // new-entity branch below.
                if (orderForm.OrderFormId != System.Guid.Empty)
                {
                    entity = await this.FindAsync(applicationId, orderForm.OrderFormId);
                    isNew = false;
                }
                else
                {
                    // The id is written onto the patch model itself, ahead of the mapping below.
                    orderForm.OrderFormId = Guid.NewGuid();
                    isNew = true;
                }

                if (entity == null)
                {
                    isNew = true;
                    // A new entity starts as a full mapping of the patch model, named "Default"
                    // when the patch gives no name. The conditional copies below only matter for
                    // existing rows.
                    entity = AutoMapperUtils.AutoMap<BaseOrderFormPatchUpdateModel, BaseOrderFormEntity>(orderForm);
                    entity.Name ??= "Default";
                }

                if (orderForm.OrderId != default)
                {
                    entity.OrderId = orderForm.OrderId.Value;
                }
                // Blank strings and null values here leave the stored value as it is, so a patch
                // cannot clear a field to empty or null.
                if (!string.IsNullOrWhiteSpace(orderForm.Name))
                {
                    entity.Name = orderForm.Name;
                }
                if (!string.IsNullOrWhiteSpace(orderForm.OrderNumber))
                {
                    entity.OrderNumber = orderForm.OrderNumber;
                }
                if (!string.IsNullOrWhiteSpace(orderForm.BillingAddressId))
                {
                    entity.BillingAddressId = orderForm.BillingAddressId;
                }
                if (orderForm.DiscountAmount.HasValue)
                {
                    entity.DiscountAmount = orderForm.DiscountAmount.Value;
                }
                if (orderForm.SubTotal.HasValue)
                {
                    entity.SubTotal = orderForm.SubTotal.Value;
                }
                if (orderForm.ShippingTotal.HasValue)
                {
                    entity.ShippingTotal = orderForm.ShippingTotal.Value;
                }
                if (orderForm.HandlingTotal.HasValue)
                {
                    entity.HandlingTotal = orderForm.HandlingTotal.Value;
                }
                if (orderForm.TaxTotal.HasValue)
                {
                    entity.TaxTotal = orderForm.TaxTotal.Value;
                }
                if (orderForm.Total.HasValue)
                {
                    entity.Total = orderForm.Total.Value;
                }
                if (orderForm.AuthorizedPaymentTotal.HasValue)
                {
                    entity.AuthorizedPaymentTotal = orderForm.AuthorizedPaymentTotal.Value;
                }
                if (orderForm.CapturedPaymentTotal.HasValue)
                {
                    entity.CapturedPaymentTotal = orderForm.CapturedPaymentTotal.Value;
                }
                if (orderForm.StatusObj.HasValue)
                {
                    entity.StatusObj = orderForm.StatusObj.Value;
                }
                if (orderForm.MetaContentType != null){
                    entity.MetaContentType = orderForm.MetaContentType;
                }
                if (orderForm.MetadataContentObjs != null){
                    entity.MetadataContentObjs = orderForm.MetadataContentObjs;
                }
                // The application id always comes from the caller, never from the model.
                entity.ApplicationId = applicationId;
                // New rows get creation and update stamps, existing ones only the update stamp. A
                // found entity is untracked, so Update attaches it with all properties marked
                // modified, changed or not.
                if(isNew) {
                    entity.CreateTracking(actorId);
                    entity.UpdateTracking(actorId);
                    _dataContext.BaseOrderForms.Add(entity);
                } else {
                    entity.UpdateTracking(actorId);
                    _dataContext.BaseOrderForms.Update(entity);
                }
                updated.Add(entity);
            }
            // One commit for the batch; returned entities follow the input order.
            await _dataContext.SaveChangesAsync();
            return updated;
        }

        /// <summary>
        /// Hard delete of the listed forms within the application. Ids that match no row, or that
        /// belong to another application, are ignored. Returns the removed rows, or an empty list
        /// when nothing matched.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderFormEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId)
        {
            // The id list becomes part of the SQL filter; the matching rows are loaded and tracked
            // so RemoveRange can mark them.
            var res = await _dataContext.BaseOrderForms.Where(x => x.ApplicationId == applicationId && ids.Contains(x.OrderFormId)).ToListAsync();

            _dataContext.BaseOrderForms.RemoveRange(res);
            await _dataContext.SaveChangesAsync();
            return res;
        }
    }
}
