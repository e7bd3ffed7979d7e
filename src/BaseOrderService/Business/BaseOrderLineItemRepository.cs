/*
 * Reads and writes order line items through the EF Core context, with every query filtered by
 * applicationId. GetAllAsync stacks optional filters, a sort and paging onto one query. The batch
 * SaveAsync upserts each line and saves once at the end. It matches a stored row first by order,
 * order form and ItemId, then by LineItemId. The order and order-form overloads load the current
 * lines and drop from a checklist those whose ItemId is sent again. SaveAsyncByOrder then deletes
 * what is left and upserts the input in one transaction. PatchUpdateAsync copies only the non-null
 * fields of each model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using GALREVAN.BaseOrderService.Business;
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Enums;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderLineItemRepository : IBaseOrderLineItemRepository
    {
        /// <summary>
        /// Shared by every method here. Each write method queues its adds, updates and removals on
        /// it and flushes them with one SaveChangesAsync. SaveAsyncByOrder opens its transaction on
        /// this same context, so both of its flushes fall inside that transaction.
        /// </summary>
        private readonly BaseServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;

        private const string CachePrefix = "BaseOrderLineItem-";
        
        public BaseOrderLineItemRepository(BaseServiceDbContext dataContext, ICacheService cacheService)
        {
            this._dataContext = dataContext;
            this._cacheService = cacheService;
        }

        /// <summary>
        /// The optional filters are ANDed together. Within ListTextSearch the terms are ORed, and
        /// each text filter checks ItemName, ItemDescription, Description and MetadataContent.
        /// </summary>
        public virtual async Task<Pagination<BaseOrderLineItemEntity>> GetAllAsync(Guid applicationId, BaseOrderLineItemQueryModel queryModel)
        {
            // Missing paging values are written back to the caller's model as 20 and 1. This lets
            // the final call read .Value on both without a null check.
            queryModel.PageSize = queryModel.PageSize.HasValue ? queryModel.PageSize.Value : 20;
            queryModel.CurrentPage = queryModel.CurrentPage.HasValue ? queryModel.CurrentPage.Value : 1;
            
            var customQuery = _dataContext.BaseOrderLineItems.Where(x => x.ApplicationId == applicationId);
            
            // A blank or whitespace-only CustomerId means no customer filter, not a match on empty
            // ids.
            if (!string.IsNullOrWhiteSpace(queryModel.CustomerId))
            {
                customQuery = customQuery.Where(x => x.CustomerId == queryModel.CustomerId);
            }
            if (queryModel.StatusObj.HasValue)
            {
                // Status is stored as an int, so the enum is compared by its numeric value.
                customQuery = customQuery.Where(x => x.Status == (int) queryModel.StatusObj.Value);
            }
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Each term adds one OR branch. With the terms "bolt" and "nut", a row passes if
                // any of the four columns contains either word.
                ExpressionStarter<BaseOrderLineItemEntity> predicate = PredicateBuilder.New<BaseOrderLineItemEntity>();
                // The foreach variable is a fresh variable on each iteration, so each lambda
                // captures its own term rather than the last one.
                foreach (string ts in queryModel.ListTextSearch)
                {
                    predicate = predicate.Or(q => q.ItemName.Contains(ts) || q.ItemDescription.Contains(ts) || q.Description.Contains(ts) || q.MetadataContent.Contains(ts));
                }
                customQuery = customQuery.Where(predicate);
            }
            if (!string.IsNullOrWhiteSpace(queryModel.FullTextSearch))
            {
                // This is applied as a further AND. With both searches set, a row must match one
                // list term and must also contain this text.
                string ts = queryModel.FullTextSearch;
                customQuery = customQuery.Where(q => q.ItemName.Contains(ts)
                                                     || q.ItemDescription.Contains(ts)
                                                     || q.Description.Contains(ts)
                                                     || q.MetadataContent.Contains(ts)
                );
            }
            string orderByString = string.Empty;
            // An empty Sort, or exactly "-LastModifiedOnDate" (case-sensitive), sorts by OrderId
            // then OrderFormId and leaves orderByString empty. Any other value is formatted by
            // QueryUtils and passed to GetPagedAsync instead.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                customQuery = customQuery.OrderBy(x => x.OrderId).ThenBy(x => x.OrderFormId);
            }
            else
            {
                orderByString = QueryUtils.FormatSortInput(queryModel.Sort);
            }

            return await customQuery.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, orderByString);

        }
        /// <summary>
        /// Filters on OrderFormId alone, not OrderId. Results are untracked, so changing them does
        /// nothing until they are handed back to the context.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> GetByOrderFormAsync(Guid applicationId, Guid orderFormId)
        {
            return await _dataContext.BaseOrderLineItems.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.OrderFormId == orderFormId)
                .ToListAsync();
        }
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> GetByOrderAsync(Guid applicationId, Guid orderId)
        {
            return await _dataContext.BaseOrderLineItems.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.OrderId == orderId)
                .ToListAsync();
        }
        /// <summary>
        /// Returns an untracked entity. SaveAsync and PatchUpdateAsync later pass it to Update,
        /// which attaches it and marks every column modified.
        /// </summary>
        public virtual async Task<BaseOrderLineItemEntity?> FindAsync(Guid applicationId, Guid id)
        {
            return await _dataContext.BaseOrderLineItems.AsNoTracking()
                .FirstOrDefaultAsync(x =>
                    x.ApplicationId == applicationId && x.LineItemId == id);
        }
        /// <summary>
        /// Works like FindAsync but also requires the line to belong to orderId. It returns null
        /// when the line sits on another order.
        /// </summary>
        public virtual async Task<BaseOrderLineItemEntity?> FindByOrderAsync(Guid applicationId, Guid id, Guid orderId)
        {
            return await _dataContext.BaseOrderLineItems.AsNoTracking()
                .FirstOrDefaultAsync(x =>
                    x.ApplicationId == applicationId && x.LineItemId == id && x.OrderId == orderId);
        }
        /// <summary>
        /// Input lines are checked one by one. An ArgumentException for an empty OrderId or
        /// OrderFormId stops the loop before SaveChangesAsync, so nothing from the batch is saved
        /// by this call. The method returns one entity per input line: the matched stored row when
        /// one is found, otherwise the input object itself.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId)
        {

            List<BaseOrderLineItemEntity> updated = new List<BaseOrderLineItemEntity>();

            foreach (BaseOrderLineItemEntity lineItem in lineItems)
            {
                if (lineItem.OrderId == Guid.Empty)
                {
                    throw new ArgumentException("OrderIdMissing");
                }
                if (lineItem.OrderFormId == Guid.Empty)
                {
                    throw new ArgumentException("OrderFormIdMissing");
                }
                
                BaseOrderLineItemEntity? o = null;
                // A stored row with the same order, order form and ItemId wins over the
                // LineItemId. For example, take an input with LineItemId X and ItemId "SKU1",
                // where row Y already holds SKU1 on that form: the call updates Y and returns it
                // with id Y, not X.
                if (!string.IsNullOrEmpty(lineItem.ItemId))
                {
                    // These lookups query the database, not lines queued earlier in the same
                    // batch. So two new inputs that share one ItemId are both inserted.
                    o = await _dataContext.BaseOrderLineItems.AsNoTracking()
                        .FirstOrDefaultAsync(x =>
                            x.ApplicationId == applicationId && x.OrderId == lineItem.OrderId && x.OrderFormId == lineItem.OrderFormId && x.ItemId == lineItem.ItemId);
                }
                // The fallback lookup by id ignores order and form. The copy below then overwrites
                // the row's OrderId and OrderFormId with the input's values.
                if (o == null && lineItem.LineItemId != Guid.Empty)
                {
                    o = await FindAsync(applicationId, lineItem.LineItemId);
                }
                // The generated id only matters on the insert path. A matched row keeps its stored
                // LineItemId because the copy below does not touch it.
                if (lineItem.LineItemId == Guid.Empty)
                {
                    lineItem.LineItemId = Guid.NewGuid();
                }
                lineItem.ApplicationId = applicationId;
                
                // The copy leaves LineItemId, ApplicationId and the creation stamps as stored.
                // Every listed column takes the input's value, nulls included.
                if (o != null)
                {
                    o.OrderId = lineItem.OrderId;
                    o.OrderFormId = lineItem.OrderFormId;
                    o.CustomerId = lineItem.CustomerId;
                    o.CustomerName = lineItem.CustomerName;
                    o.Description = lineItem.Description;
                    o.ItemId = lineItem.ItemId;
                    o.ItemName = lineItem.ItemName;
                    o.ItemDescription = lineItem.ItemDescription;
                    o.Quantity = lineItem.Quantity;
                    o.Unit = lineItem.Unit;
                    o.PlacedPrice = lineItem.PlacedPrice;
                    o.ListPrice = lineItem.ListPrice;
                    o.LineItemDiscountAmount = lineItem.LineItemDiscountAmount;
                    o.OrderLevelDiscountAmount = lineItem.OrderLevelDiscountAmount;
                    o.ExtendPrice = lineItem.ExtendPrice;
                    o.ReturnReason = lineItem.ReturnReason;
                    o.OrigLineItemId = lineItem.OrigLineItemId;
                    o.ReturnQuantity = lineItem.ReturnQuantity;
                    o.SaleTax = lineItem.SaleTax;
                    o.TaxCategoryId = lineItem.TaxCategoryId;
                    o.StatusEnumObj = lineItem.StatusEnumObj;
                    o.MetaContentType = lineItem.MetaContentType;
                    o.MetadataContentObjs = lineItem.MetadataContentObjs;
                    
                    o.UpdateTracking(actorId);
                    _dataContext.BaseOrderLineItems.Update(o);
                    updated.Add(o);
                }
                else
                {
                    // On insert, the caller's own object is added and returned, so the caller sees
                    // the generated LineItemId on it.
                    o = lineItem;
                    o.ApplicationId = applicationId;
                    o.CreateTracking(actorId);
                    o.UpdateTracking(actorId);
                    _dataContext.BaseOrderLineItems.Add(o);
                    updated.Add(lineItem);
                }
            }
            // One flush covers the whole batch; if it fails, none of the batch's changes are
            // written.
            await _dataContext.SaveChangesAsync();
            return updated;
        }
        /// <summary>
        /// Makes the input the full set of lines for the order: current lines whose ItemId is not
        /// sent are deleted. For example, with current lines A (SKU1) and B (SKU2) and input SKU2
        /// and SKU3, A is deleted and both inputs go to the upsert. The ItemId check here ignores
        /// the order form, unlike the match inside SaveAsync.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId)
        {
            IEnumerable<BaseOrderLineItemEntity> currentLineItemsOnOrder = await this.GetByOrderAsync(applicationId, (Guid)orderId);
            var lineItemsCheckExist = currentLineItemsOnOrder.Select(x => new LineItemCheckExist()
                {LineItemId = x.LineItemId, ItemId = x.ItemId}).ToList();
            // With null or empty input every current line is deleted and no line is saved.
            if(lineItems != null && lineItems.Any())
            {
                lineItems.ForEach(o =>
                {
                    // Each input removes at most one entry, compared on ItemId alone, and two null
                    // ItemIds count as equal. With two current SKU1 lines and one SKU1 input, the
                    // other SKU1 line is still deleted.
                    var applied = lineItemsCheckExist.FirstOrDefault(x => x.ItemId == o.ItemId);
                    if (applied != null)
                    {
                        lineItemsCheckExist.Remove(applied);
                    }
                    // Puts every input onto this order before SaveAsync validates OrderId.
                    // OrderFormId must already be set on each line.
                    o.OrderId = (Guid)orderId;
                });
            }

            return await SaveAsyncByOrder(applicationId, lineItemsCheckExist, lineItems, actorId);
        }
        /// <summary>
        /// Same replace-all flow, scoped to one order form. Current lines are loaded by OrderFormId
        /// only, and each input is stamped with both ids.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsync(Guid applicationId, OrderId orderId, OrderFormId orderFormId, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId)
        {
            IEnumerable<BaseOrderLineItemEntity> currentLineItemsOnOrder = await this.GetByOrderFormAsync(applicationId, (Guid)orderFormId);
            var lineItemsCheckExist = currentLineItemsOnOrder.Select(x => new LineItemCheckExist()
                {LineItemId = x.LineItemId, ItemId = x.ItemId}).ToList();
            if(lineItems != null && lineItems.Any())
            {
                lineItems.ForEach(o =>
                {
                    var applied = lineItemsCheckExist.FirstOrDefault(x => x.ItemId == o.ItemId);
                    if (applied != null)
                    {
                        lineItemsCheckExist.Remove(applied);
                    }
                    o.OrderId = (Guid)orderId;
                    o.OrderFormId = (Guid)orderFormId;
                });
            }

            return await SaveAsyncByOrder(applicationId, lineItemsCheckExist, lineItems, actorId);
        }

        /// <summary>
        /// Partial upsert, where a null field in the model leaves the stored value alone. Rows are
        /// found by LineItemId only, without the ItemId match that SaveAsync uses. An id that finds
        /// no row becomes an insert rather than an error.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> PatchUpdateAsync(Guid applicationId, IEnumerable<BaseOrderLineItemPatchUpdateModel> lineItems, Guid actorId)
        {
            var updated = new List<BaseOrderLineItemEntity>();
            foreach (var lineItem in lineItems)
            {
                var isNew = false;
                BaseOrderLineItemEntity? item = null;
                // Throws before any save, so lines handled earlier in the batch are not flushed by
                // this call.
                if (lineItem.OrderId == null || lineItem.OrderId == Guid.Empty)
                {
                    throw new ArgumentException("OrderIdMissing");
                }

                if (lineItem.LineItemId != Guid.Empty)
                {
                    item = await this.FindAsync(applicationId, lineItem.LineItemId);
                    isNew = false;
                }
                else
                {
                    // The new id is written onto the caller's model, which is what gets mapped
                    // below.
                    lineItem.LineItemId = Guid.NewGuid();
                    isNew = true;
                }

                if (item == null)
                {
                    isNew = true;
                    // A new row starts from a mapping of the whole model, and then gets the same
                    // non-null fields applied below.
                    item = lineItem.AutoMap<BaseOrderLineItemPatchUpdateModel, BaseOrderLineItemEntity>();
                }

                // Only these fields are patchable. Unit, price, discount, tax and return fields
                // are not patched here, so an existing row keeps them.
                if (lineItem.OrderId != null)
                {
                    item.OrderId = lineItem.OrderId.Value;
                }
                if (lineItem.OrderFormId != null)
                {
                    item.OrderFormId = lineItem.OrderFormId.Value;
                }
                if (lineItem.CustomerId != null)
                {
                    item.CustomerId = lineItem.CustomerId;
                }
                if (lineItem.CustomerName != null)
                {
                    item.CustomerName = lineItem.CustomerName;
                }
                if (lineItem.Description != null)
                {
                    item.Description = lineItem.Description;
                }
                if (lineItem.ItemId != null)
                {
                    item.ItemId = lineItem.ItemId;
                }
                if (lineItem.ItemName != null)
                {
                    item.ItemName = lineItem.ItemName;
                }
                if (lineItem.ItemDescription != null)
                {
                    item.ItemDescription = lineItem.ItemDescription;
                }
                if (lineItem.Quantity != null)
                {
                    item.Quantity = lineItem.Quantity.Value;
                }
                if (lineItem.StatusObj.HasValue)
                {
                    item.StatusEnumObj = lineItem.StatusObj.Value;
                }
                if (lineItem.MetaContentType != null)
                {
                    item.MetaContentType = lineItem.MetaContentType;
                }
                if (lineItem.MetadataContentObjs != null)
                {
                    item.MetadataContentObjs = lineItem.MetadataContentObjs;
                }

                item.ApplicationId = applicationId;

                // Timestamps are UTC, like those of the tracking helpers used by SaveAsync, but
                // stamped directly.
                if (isNew)
                {
                    item.CreatedOnDate = DateTime.UtcNow;
                    item.CreatedByUserId = actorId;

                    item.LastModifiedOnDate = DateTime.UtcNow;
                    item.LastModifiedByUserId = actorId;

                    this._dataContext.BaseOrderLineItems.Add(item);
                }
                else
                {
                    item.LastModifiedOnDate = DateTime.UtcNow;
                    item.LastModifiedByUserId = actorId;

                    // item came from an untracked FindAsync, so Update attaches it with every
                    // column marked modified.
                    this._dataContext.BaseOrderLineItems.Update(item);
                }

                updated.Add(item);
            }

            await _dataContext.SaveChangesAsync();
            return updated;
        }
        /// <summary>
        /// Ids with no row in this application are skipped, and the returned list holds only the
        /// lines actually removed. The query is tracked, unlike the readers above, so RemoveRange
        /// acts on the loaded entities.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderLineItemEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId)
        {
            List<BaseOrderLineItemEntity> res = await _dataContext.BaseOrderLineItems
                .Where(x => x.ApplicationId == applicationId && ids.Contains(x.LineItemId)).ToListAsync();
            _dataContext.BaseOrderLineItems.RemoveRange(res);
            await _dataContext.SaveChangesAsync();
            return res;
        }
        /// <summary>
        /// The delete runs its own SaveChangesAsync before the upsert, in one transaction with it,
        /// so if the upsert fails, the removed lines are restored.
        /// </summary>
        protected virtual async Task<IEnumerable<BaseOrderLineItemEntity>> SaveAsyncByOrder(Guid applicationId, IEnumerable<LineItemCheckExist> lineItemsCheckExist, IEnumerable<BaseOrderLineItemEntity> lineItems, Guid actorId)
        {
            await using var transaction = await _dataContext.Database.BeginTransactionAsync();
            // When nothing is left on the checklist, no delete runs.
            if (lineItemsCheckExist.Any())
            {
                await DeleteAsync(applicationId, lineItemsCheckExist.Select(x => x.LineItemId), actorId);
            }
            // A null input becomes an empty batch, so the call then only deletes.
            var saved = await this.SaveAsync(applicationId, lineItems ?? Enumerable.Empty<BaseOrderLineItemEntity>(), actorId);
            await transaction.CommitAsync();
            return saved;
        }
    }
}
