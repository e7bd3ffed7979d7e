/*
 * Reads and writes order addresses in the database context, and every query is limited to one
 * application id. Writes come in three kinds: a full upsert keyed by OrderAddressId, a
 * replace-for-order that deletes addresses missing from the new list inside a transaction, and a
 * patch that copies only non-blank fields. Each write method stages its changes in a loop and
 * saves them with a single SaveChangesAsync. Lookups use AsNoTracking, so entities found for
 * updating are attached again through Update.
 */
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB.Extensions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.Framework.Business;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderAddressRepository : IBaseOrderAddressRepository
    {
        private readonly BaseServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;
        private const string CachePrefix = "BaseOrderAddress-";

        public BaseOrderAddressRepository(BaseServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Missing paging values default to 20 items on page 1, and they are written back into the
        /// caller's query model.
        /// </summary>
        public virtual async Task<Pagination<BaseOrderAddressEntity>> GetAllAsync(Guid applicationId,
            BaseOrderAddressQueryModel queryModel)
        {
            queryModel.PageSize = queryModel.PageSize ?? 20;
            queryModel.CurrentPage = queryModel.CurrentPage ?? 1;

            var query = _dataContext.BaseOrderAddresses.Where(x => x.ApplicationId == applicationId);

            var sort = string.Empty;

            // An empty sort or exactly "-LastModifiedOnDate" orders by OrderId and passes an empty
            // sort string. The match is case-sensitive, so "-lastmodifiedondate" goes to
            // FormatSortInput instead.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                query = query.OrderBy(x => x.OrderId);
            }
            else
            {
                sort = QueryUtils.FormatSortInput(queryModel.Sort);
            }

            return await query.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sort);
        }

        /// <summary>
        /// Returns an empty list when the order has no addresses.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderAddressEntity>> GetByOrderAsync(Guid applicationId, Guid orderId)
        {
            return await _dataContext.BaseOrderAddresses.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.OrderId == orderId)
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when the id is unknown or belongs to another application. The order is not
        /// checked.
        /// </summary>
        public virtual async Task<BaseOrderAddressEntity> FindAsync(Guid applicationId, Guid id)
        {
            return await _dataContext.BaseOrderAddresses.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.OrderAddressId == id);
        }

        public virtual async Task<BaseOrderAddressEntity> FindByOrderAsync(Guid applicationId, Guid id, Guid orderId)
        {
            return await _dataContext.BaseOrderAddresses.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.OrderAddressId == id && x.OrderId == orderId);
        }

        /// <summary>
        /// Full upsert: on update every field is overwritten from the input, so null values clear
        /// stored data, unlike PatchUpdateAsync.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderAddressEntity>> SaveAsync(Guid applicationId, IEnumerable<BaseOrderAddressEntity> addresses, Guid actorId)
        {
            var updated = new List<BaseOrderAddressEntity>();

            foreach (var address in addresses)
            {
                BaseOrderAddressEntity m = null;

                // Throwing here skips SaveChangesAsync, but entries from earlier iterations remain
                // staged in the context.
                if (address.OrderId == Guid.Empty) throw new ArgumentException("OrderIdMissing");

                // An id that is not found in this application falls through to the insert branch
                // and keeps the caller's id.
                if (address.OrderAddressId != Guid.Empty)
                {
                    m = await FindAsync(applicationId, address.OrderAddressId);
                }
                else
                {
                    // Writing the new id onto the caller's entity means the returned item carries
                    // it.
                    address.OrderAddressId = Guid.NewGuid();
                }

                if (m != null)
                {
                    // ApplicationId and the creation tracking of the stored row are kept; only the
                    // content fields and OrderId change.
                    m.OrderId = address.OrderId;
                    m.Name = address.Name;
                    m.FirstName = address.FirstName;
                    m.LastName = address.LastName;
                    m.Line1 = address.Line1;
                    m.Line2 = address.Line2;
                    m.Email = address.Email;
                    m.Organization = address.Organization;
                    m.CountryId = address.CountryId;
                    m.CountryCode = address.CountryCode;
                    m.CountryName = address.CountryName;
                    m.StateId = address.StateId;
                    m.Province = address.Province;
                    m.ProvinceName = address.ProvinceName;
                    m.District = address.District;
                    m.DistrictName = address.DistrictName;
                    m.Ward = address.Ward;
                    m.WardName = address.WardName;
                    m.Street = address.Street;
                    m.UpdateTracking(actorId);

                    // Needed because FindAsync returns an untracked entity.
                    _dataContext.BaseOrderAddresses.Update(m);

                    updated.Add(m);
                }
                else
                {
                    // The caller's object itself is inserted, with its ApplicationId replaced by
                    // the given application id.
                    m = address;
                    m.ApplicationId = applicationId;
                    m.CreateTracking(actorId);
                    m.UpdateTracking(actorId);

                    _dataContext.BaseOrderAddresses.Add(m);

                    updated.Add(address);
                }
            }
            // An empty input still returns an empty list.
            await _dataContext.SaveChangesAsync();
            return updated;
        }

        /// <summary>
        /// Makes the given list the order's complete address set. Example: the order has A, B and
        /// C, and the input holds B and one address with an empty id. A and C are deleted, B is
        /// overwritten and the new one is inserted.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderAddressEntity>> SaveAsync(Guid applicationId, OrderId orderId, IEnumerable<BaseOrderAddressEntity> addresses, Guid actorId)
        {
            var orderAddresses = await GetByOrderAsync(applicationId, (Guid)orderId);
            // Ids that remain in this list after the loop below are the ones to delete.
            var orderAddressesExistIds = orderAddresses.Select(x => x.OrderAddressId).ToList();
            // The deletions and the upsert below commit together, or not at all.
            await using var transaction = await _dataContext.Database.BeginTransactionAsync();

            if (addresses != null && addresses.Any())
            {
                addresses.ForEach(o =>
                {
                    if (orderAddressesExistIds.Contains(o.OrderAddressId))
                    {
                        orderAddressesExistIds.Remove(o.OrderAddressId);
                    }
                    // Every input address is forced onto this order. An address id that exists
                    // under another order in the same application is found by FindAsync and moved
                    // to this one.
                    o.OrderId = (Guid)orderId;
                });
            }

            if (orderAddressesExistIds.Any())
            {
                // DeleteAsync saves its own changes, but inside the open transaction.
                await DeleteAsync(applicationId, orderAddressesExistIds, actorId);
            }

            // A null list deletes every address, as an empty one does, and saves none.
            var saved = await SaveAsync(applicationId, addresses ?? Enumerable.Empty<BaseOrderAddressEntity>(), actorId);
            await transaction.CommitAsync();
            return saved;
        }

        /// <summary>
        /// Patch upsert: blank strings and null or empty Guids keep stored values, so this method
        /// cannot clear a field. Example: a Line2 of "" leaves the old Line2 in place.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderAddressEntity>> PatchUpdateAsync(Guid applicationId,
            IEnumerable<BaseOrderAddressPatchUpdateModel> addresses, Guid actorId)
        {
            var updated = new List<BaseOrderAddressEntity>();

            foreach (var address in addresses)
            {
                var isNew = false;

                BaseOrderAddressEntity item = null;

                if (!address.OrderId.HasValue || address.OrderId == Guid.Empty) throw new ArgumentException("OrderIdMissing");

                // A given id that matches no row is treated as new, as is a missing id.
                if (address.OrderAddressId.HasValue && address.OrderAddressId.Value != Guid.Empty)
                {
                    item = await FindAsync(applicationId, address.OrderAddressId.Value);
                    isNew = false;
                }
                else
                {
                    address.OrderAddressId = Guid.NewGuid();
                    isNew = true;
                }

                if (item == null)
                {
                    isNew = true;
                    // A new item starts as a mapping of the model, and the non-blank fields are
                    // then applied again by the checks below.
                    item = address.AutoMap<BaseOrderAddressPatchUpdateModel, BaseOrderAddressEntity>();
                }

                if (address.OrderId.HasValue && address.OrderId.Value != Guid.Empty)
                {
                    item.OrderId = address.OrderId.Value;
                }

                if (!string.IsNullOrWhiteSpace(address.Name))
                {
                    item.Name = address.Name;
                }

                if (!string.IsNullOrWhiteSpace(address.FirstName))
                {
                    item.FirstName = address.FirstName;
                }

                if (!string.IsNullOrWhiteSpace(address.LastName))
                {
                    item.LastName = address.LastName;
                }

                if (!string.IsNullOrWhiteSpace(address.Line1))
                {
                    item.Line1 = address.Line1;
                }

                if (!string.IsNullOrWhiteSpace(address.Line2))
                {
                    item.Line2 = address.Line2;
                }

                if (!string.IsNullOrWhiteSpace(address.Email))
                {
                    item.Email = address.Email;
                }

                if (!string.IsNullOrWhiteSpace(address.Organization))
                {
                    item.Organization = address.Organization;
                }

                if (address.CountryId.HasValue && address.CountryId.Value != Guid.Empty)
                {
                    item.CountryId = address.CountryId.Value;
                }

                if (!string.IsNullOrWhiteSpace(address.CountryCode))
                {
                    item.CountryCode = address.CountryCode;
                }

                if (!string.IsNullOrWhiteSpace(address.CountryName))
                {
                    item.CountryName = address.CountryName;
                }

                if (address.StateId.HasValue && address.StateId.Value != Guid.Empty)
                {
                    item.StateId = address.StateId.Value;
                }

                if (!string.IsNullOrWhiteSpace(address.Province))
                {
                    item.Province = address.Province;
                }

                if (!string.IsNullOrWhiteSpace(address.ProvinceName))
                {
                    item.ProvinceName = address.ProvinceName;
                }

                if (!string.IsNullOrWhiteSpace(address.District))
                {
                    item.District = address.District;
                }

                if (!string.IsNullOrWhiteSpace(address.DistrictName))
                {
                    item.DistrictName = address.DistrictName;
                }

                if (!string.IsNullOrWhiteSpace(address.Ward))
                {
                    item.Ward = address.Ward;
                }

                if (!string.IsNullOrWhiteSpace(address.WardName))
                {
                    item.WardName = address.WardName;
                }

                if (!string.IsNullOrWhiteSpace(address.Street))
                {
                    item.Street = address.Street;
                }

                // Set on both paths, so an inserted item always belongs to the given application.
                item.ApplicationId = applicationId;

                if (isNew)
                {
                    item.CreateTracking(actorId);
                    item.UpdateTracking(actorId);
                    _dataContext.BaseOrderAddresses.Add(item);
                }
                else
                {
                    item.UpdateTracking(actorId);
                    // Attaches the untracked entity from FindAsync and marks it modified.
                    _dataContext.BaseOrderAddresses.Update(item);
                }
                updated.Add(item);
            }
            // All staged inserts and updates are written in one save.
            await _dataContext.SaveChangesAsync();
            return updated;
        }

        /// <summary>
        /// Ids not found in this application are ignored. Returns the removed entities, or an empty
        /// list if none matched.
        /// </summary>
        public virtual async Task<IEnumerable<BaseOrderAddressEntity>> DeleteAsync(Guid applicationId, IEnumerable<Guid> ids, Guid actorId)
        {
            var res = await _dataContext.BaseOrderAddresses.Where(x => x.ApplicationId == applicationId && ids.Contains(x.OrderAddressId)).ToListAsync();
            _dataContext.BaseOrderAddresses.RemoveRange(res);
            await _dataContext.SaveChangesAsync();
            return res;
        }
    }
}
