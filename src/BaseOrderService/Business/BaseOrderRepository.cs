/*
 * Builds and runs Entity Framework queries over base orders, always scoped to one application id.
 * Metadata filters become raw SQL: BuildMetaDataQueryItem turns one filter group into an OPENJSON
 * count test, BuildMetaDataQuery joins the groups with AND, and BuildSearchQuery wraps them in a
 * SELECT. BuildQuery passes that SELECT to FromSqlRaw, then adds LINQ filters for dates, text,
 * status, workflow state, customer and type. GetAllAsync and GetAllOrderIdsAsync fill paging
 * defaults, choose the ordering and page that query. SaveAsync and PatchUpdateAsync upsert through
 * the FindAsync lookups, and DeleteAsync removes an order by id.
 */
using GALREVAN.BaseService.DB;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinqKit;
using GALREVAN.BaseOrderService.Business;
using GALREVAN.Framework.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.Metadata.Models;
using GALREVAN.Framework.DB.Extensions;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderRepository : IBaseOrderRepository
    {
        private const string CachePrefix = "BaseOrder-";
        private readonly BaseServiceDbContext _dataContext;
        private readonly ICacheService _cacheService;

        public BaseOrderRepository(BaseServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
            _cacheService = cacheService;
        }
        public RawSQLModel BuildMetaDataQueryItem(MetadataFilterQuery queryModel, int index)
        {
            var sqlParameters = new List<SqlParameter>();

           string whereClause = "";
           var i = 0;
           foreach (var item in queryModel.Filters)
           {
               // From the second filter on, everything built so far is wrapped in parentheses and
               // followed by OR. Example with index 0 and one compare each, a TEXT filter then a
               // NUMBER filter with operator EQ: the first pass gives the @FieldName_0_0_0 test;
               // the second gives ( that test ) OR ( FieldName = @FieldName_0_1_0 and
               // TRY_CONVERT(int,FieldValues) = @FieldValue_0_1_0 ).
               if (i > 0)
                   whereClause = " ( " + whereClause + " ) OR ";

               for (int z = 0; z < item.Compare.Count; z++)
               {
                   // DataType picks how the stored text is compared. Only an operator from
                   // GetFieldOperator's fixed set is written into the SQL text, while names and
                   // values go in as parameters. Any type other than DATE, NUMBER or LIST compares
                   // text the way TEXT does.
                   switch (item.Compare[z].DataType.ToUpper())
                   {
                   case "DATE":
                       sqlParameters.Add(new SqlParameter($"@FieldName_{index}_{i}_{z}", item.FieldName));
                       // Convert.ToDateTime throws on a value it cannot parse, so a bad date fails
                       // before any SQL runs. In SQL, TRY_CONVERT yields NULL for stored values
                       // that are not dates, and such entries do not match the comparison.
                       sqlParameters.Add(new SqlParameter($"@FieldValue_{index}_{i}_{z}", Convert.ToDateTime(item.Compare[z].FieldValues)));    
                       whereClause +=
                           $" ( FieldName = @FieldName_{index}_{i}_{z} and TRY_CONVERT(datetime,FieldValues) {GetFieldOperator(item.Compare[z].FieldOperator)} @FieldValue_{index}_{i}_{z} ) ";
           break;
                   case "NUMBER":
                       sqlParameters.Add(new SqlParameter($"@FieldName_{index}_{i}_{z}", item.FieldName));
                       // Convert.ToInt32 likewise throws for input that is not a whole number,
                       // such as a decimal.
                       sqlParameters.Add(new SqlParameter($"@FieldValue_{index}_{i}_{z}", Convert.ToInt32(item.Compare[z].FieldValues)));
                       whereClause +=$" ( FieldName = @FieldName_{index}_{i}_{z} and TRY_CONVERT(int,FieldValues) {GetFieldOperator(item.Compare[z].FieldOperator)} @FieldValue_{index}_{i}_{z} ) ";
           break;
                   case "TEXT":
                       sqlParameters.Add(new SqlParameter($"@FieldName_{index}_{i}_{z}", item.FieldName));
                       sqlParameters.Add(new SqlParameter($"@FieldValue_{index}_{i}_{z}", item.Compare[z].FieldValues));
                       whereClause +=
                           $" ( FieldName = @FieldName_{index}_{i}_{z} and FieldValues {GetFieldOperator(item.Compare[z].FieldOperator)} @FieldValue_{index}_{i}_{z} ) ";
                       break;
                   case "LIST":
                       // LIST ignores FieldOperator and always uses LIKE.
                       sqlParameters.Add(new SqlParameter($"@FieldName{index}{i}{z}", item.FieldName));
                       // The value is wrapped in % signs, so the LIKE operator matches it anywhere
                       // in the stored text.
                       sqlParameters.Add(new SqlParameter($"@FieldValue{index}{i}{z}", $"%{item.Compare[z].FieldValues}%"));
                       whereClause +=
                           $" ( FieldName = @FieldName{index}{i}{z} and FieldValues LIKE @FieldValue{index}{i}{z} ) ";
                       break;
                   default:
                       sqlParameters.Add(new SqlParameter($"@FieldName_{index}_{i}_{z}", item.FieldName));
                       sqlParameters.Add(new SqlParameter($"@FieldValue_{index}_{i}_{z}", item.Compare[z].FieldValues));
                       whereClause +=
                           $"(FieldName = @FieldName_{index}_{i}_{z} and FieldValues {GetFieldOperator(item.Compare[z].FieldOperator)} @FieldValue_{index}_{i}_{z} ) ";
                       break;
                   }

                   // The joining word goes between the compares of one filter, never after the
                   // last one; any value other than OR, in any letter case, gives AND.
                   if (z + 1 < item.Compare.Count)
                       whereClause = whereClause + " " + (string.Equals(item.LinkCombineOperators, "OR", StringComparison.OrdinalIgnoreCase) ? "OR" : "AND") + " ";
               }

               i++;
           }

           // When the group's operator is exactly "AND" (this test is case-sensitive), at least as
           // many metadata entries as there are filters must match; for example, 3 filters need a
           // count of 3. Any other value needs just one match.
           sqlParameters.Add(new SqlParameter($"@GroupCheck_{index}",
               queryModel.LinkCombineOperators == "AND" ? queryModel.Filters.Count.ToString() : "1"));


           // OPENJSON reads the row's Metadata column as objects with FieldName and FieldValues,
           // each read as nvarchar(100). The subquery counts the entries that meet the WHERE
           // clause.
           var sql = $@"
                (SELECT COUNT(*) from OPENJSON(Metadata) WITH (
                    FieldName nvarchar(100) '$.FieldName',
                    FieldValues nvarchar(100) '$.FieldValues'
                ) WHERE {whereClause}
                ) >= @GroupCheck_{index}";

           return new RawSQLModel() { SqlClause = sql, Parameters = sqlParameters };
        }
        /// <summary>
        /// The index passed to each item keeps parameter names unique across queries. The clauses
        /// are joined with AND, so every query's own threshold check must hold.
        /// </summary>
        public RawSQLModel BuildMetaDataQuery(List<MetadataFilterQuery> metadataFilter)
        {
            var sqlParameters = new List<SqlParameter>();

            string sqlClause = "";
            var i = 0;
            foreach (var item in metadataFilter)
            {
                var itemQuery = BuildMetaDataQueryItem(item,i);
                if (i > 0)
                    sqlClause += " AND ";
                sqlClause+= itemQuery.SqlClause;
                sqlParameters.AddRange(itemQuery.Parameters);
                i++;
            }

            return new RawSQLModel() { SqlClause = sqlClause, Parameters = sqlParameters };
        }
        
        /// <summary>
        /// The Metadata column in the subqueries belongs to each dbo.BaseOrders row, so the test
        /// runs per order. BuildQuery calls this only when MetaDataQueries has items.
        /// </summary>
        public RawSQLModel BuildSearchQuery(BaseOrderQueryModel queryModel)
        {
            var metadataRaw = BuildMetaDataQuery(queryModel.MetaDataQueries);

            var sql = $@"SELECT * from dbo.BaseOrders bo
                            where " + metadataRaw.SqlClause;

            return new RawSQLModel() { SqlClause = sql, Parameters = metadataRaw.Parameters};            
        }   
        
        /// <summary>
        /// Returns only the order ids for one page, with the same filters and ordering rules as
        /// GetAllAsync. Missing paging values are written back onto queryModel as page size 20 and
        /// page 1.
        /// </summary>
        public async Task<Pagination<Guid>> GetAllOrderIdsAsync(Guid applicationId, BaseOrderQueryModel queryModel)
        {
            queryModel.PageSize = (queryModel.PageSize == null)
                ? 20
                : queryModel.PageSize;
            queryModel.CurrentPage = (queryModel.CurrentPage == null)
                ? 1
                : queryModel.CurrentPage;

            var query = BuildQuery(applicationId,queryModel);

            var sort = String.Empty;
            
            // An empty sort and "-LastModifiedOnDate" both sort by LastModifiedOnDate descending,
            // newest first. Any other sort text is formatted and given to the paging helper
            // instead.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                query = query.OrderByDescending(x => x.LastModifiedOnDate);
            }
            else
            {
               sort = QueryUtils.FormatSortInput(queryModel.Sort);
            }
                
            // When the ordering is applied here, sort stays empty, so the helper gets either an
            // ordered query or a sort string, never both.
            return await query.GetIdsPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sort);            
        }
        
        /// <summary>
        /// Follows the same paging and ordering steps as GetAllOrderIdsAsync but returns whole
        /// entities.
        /// </summary>
        public async Task<Pagination<BaseOrderEntity>> GetAllAsync(Guid applicationId, BaseOrderQueryModel queryModel)
        {
            queryModel.PageSize = (queryModel.PageSize == null)
                ? 20
                : queryModel.PageSize;
            queryModel.CurrentPage = (queryModel.CurrentPage == null)
                ? 1
                : queryModel.CurrentPage;

            var query = BuildQuery(applicationId,queryModel);

            var sort = String.Empty;
            
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                query = query.OrderByDescending(x => x.LastModifiedOnDate);
            }
            else
            {
               sort = QueryUtils.FormatSortInput(queryModel.Sort);
            }
                
            return await query.GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sort);            
        }
        
        /// <summary>
        /// Each filter is optional and is added only when its value is present, and all of them are
        /// ANDed onto the application scope. The date bounds are rewritten in place on queryModel.
        /// </summary>
        private IQueryable<BaseOrderEntity> BuildQuery(Guid applicationId, BaseOrderQueryModel queryModel)
        {
            IQueryable<BaseOrderEntity> q;
            
            if (queryModel.MetaDataQueries != null && queryModel.MetaDataQueries.Any())
            {
                var qRaw = BuildSearchQuery(queryModel);
                
                // The raw SQL is the base query, and EF Core composes the application filter and
                // the later filters on top of it.
                q = _dataContext.BaseOrders.FromSqlRaw(qRaw.SqlClause??"", qRaw.Parameters.ToArray()).Where(x => x.ApplicationId == applicationId);
            }
            else
            {
                q = _dataContext.BaseOrders.Where(x => x.ApplicationId == applicationId);
            }

            if (queryModel.CreateOnDateFrom != null)
            {
                // The lower bound moves to midnight of its day, so a time of 14:30 becomes 00:00
                // of the same date.
                queryModel.CreateOnDateFrom = new DateTime(queryModel.CreateOnDateFrom.Value.Year,
                    queryModel.CreateOnDateFrom.Value.Month, queryModel.CreateOnDateFrom.Value.Day, 0, 0, 0);

                q = q.Where(x => x.CreatedOnDate >= queryModel.CreateOnDateFrom);
            }
            
            if (queryModel.CreateOnDateTo != null)
            {
                // The upper bound becomes the last tick of that day, so its whole last second is
                // included.
                queryModel.CreateOnDateTo = new DateTime(queryModel.CreateOnDateTo.Value.Year,
                    queryModel.CreateOnDateTo.Value.Month, queryModel.CreateOnDateTo.Value.Day, 23, 59, 59).AddTicks(TimeSpan.TicksPerSecond - 1);
                
                q = q.Where(x => x.CreatedOnDate <= queryModel.CreateOnDateTo);
            }
            
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                // Each search term adds an OR branch, so an order matches if any term appears in
                // its order number, name or customer name.
                var filter = PredicateBuilder.New<BaseOrderEntity>();
                foreach (var text in queryModel.ListTextSearch)
                {
                    filter = filter.Or(q => q.OrderNumber.Contains(text) || q.Name.Contains(text) ||q.CustomerName.Contains(text));
                }
                
                q = q.Where(filter);
            }

            if (queryModel.StatusObj != null)
            {
                // The status enum is compared through its integer value, which is the form Status
                // holds.
                q = q.Where(x => x.Status == (int)queryModel.StatusObj.Value);
            }
            
            if (queryModel.WorkflowStates != null && queryModel.WorkflowStates.Any())
            {
                q= q.Where(x => queryModel.WorkflowStates.Contains(x.WorkflowState));
            }
            
            if (!string.IsNullOrWhiteSpace(queryModel.CustomerId))
            {
                // Both sides are lowered, so the customer id match ignores case, whereas Type
                // below must match exactly.
                q= q.Where(x => x.CustomerId.ToLower() == queryModel.CustomerId.ToLower());
            }            
            
            if (!string.IsNullOrWhiteSpace(queryModel.Type))
            {
                q= q.Where(x => x.Type == queryModel.Type);
            }

            return q;
        }     
        
        /// <summary>
        /// AsNoTracking leaves the returned entity untracked, which is why SaveAsync and
        /// PatchUpdateAsync call Update to attach it before saving.
        /// </summary>
        public async Task<BaseOrderEntity?> FindAsync(Guid applicationId, Guid id)
        {
            return await _dataContext.BaseOrders.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }
        
        public async Task<BaseOrderEntity?> FindAsync(Guid applicationId, string orderNumber)
        {
            return await _dataContext.BaseOrders.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.OrderNumber == orderNumber);
        }

        /// <summary>
        /// Looks up an existing order by order number first and by id second, then updates or
        /// inserts it and returns the stored entity. When the number matches, the existing row's Id
        /// is kept, whatever order.Id holds.
        /// </summary>
        public async Task<BaseOrderEntity> SaveAsync(Guid applicationId, BaseOrderEntity order, Guid actorId)
        {
            BaseOrderEntity? exist = null;
            if (!string.IsNullOrWhiteSpace(order.OrderNumber))
            {
                exist = await FindAsync(applicationId, order.OrderNumber);
            }
            
            if (exist == null && order.Id != Guid.Empty)
            {
                exist = await FindAsync(applicationId, order.Id);
            }
            
            // A new order without an Id gets a fresh one, while a given Id that matches nothing is
            // kept for the insert.
            if (exist == null && order.Id == Guid.Empty)
            {
                order.Id = Guid.NewGuid();
            }

            if (exist != null)
            {
                // Only these fields are copied, so the stored order's ApplicationId and creation
                // fields stay as they are.
                exist.Name = order.Name;
                exist.Type = order.Type;
                exist.CustomerId = order.CustomerId;
                exist.CustomerName = order.CustomerName;
                exist.Description = order.Description;
                exist.OrderNumber = order.OrderNumber;
                exist.DisplayName = order.DisplayName;
                exist.AddressId = order.AddressId;
                exist.SupplierAddressId = order.SupplierAddressId;
                exist.CustomerAddressId = order.CustomerAddressId;
                exist.BillingCurrency = order.BillingCurrency;
                exist.StatusEnumObj = order.StatusEnumObj;
                exist.MetaContentType = order.MetaContentType;
                exist.MetadataContentObjs = order.MetadataContentObjs;
                exist.MetadataObjs = order.MetadataObjs;
                exist.LabelsObjs = order.LabelsObjs;
                exist.WorkflowState = order.WorkflowState;
                
                exist.LastModifiedOnDate = DateTime.UtcNow;
                exist.LastModifiedByUserId = actorId;
                _dataContext.BaseOrders.Update(exist);
            }
            else
            {
                exist = order;
                
                exist.ApplicationId = applicationId;
                // A creation date supplied by the caller is kept; only a null one is filled in.
                exist.CreatedOnDate ??= DateTime.UtcNow;
                exist.CreatedByUserId = actorId;
                exist.LastModifiedOnDate = DateTime.UtcNow;
                exist.LastModifiedByUserId = actorId;
                
                _dataContext.BaseOrders.Add(exist);                
            }
            
            await _dataContext.SaveChangesAsync();            
            return exist;
        }
        
        public async Task<BaseOrderEntity> DeleteAsync(Guid applicationId, Guid id, Guid actorId)
        {
            // If no order matches, nothing is removed and null reports it not found.
            var res = await _dataContext.BaseOrders.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
            if (res == null)
            {
                return null;
            }
            // The entity came from a tracked query, so Remove can delete it directly.
            _dataContext.BaseOrders.Remove(res);
            await _dataContext.SaveChangesAsync();
            return res;
        }
        
        /// <summary>
        /// Applies only the non-null fields of the request. An empty Id gets a fresh one on the
        /// request before mapping, and when no order is found, a new one is built from the request
        /// by AutoMap.
        /// </summary>
        public async Task<BaseOrderEntity> PatchUpdateAsync(Guid applicationId, OrderPatchRequestModel order, Guid actorId)
        {           
            var isNew = false;
            BaseOrderEntity? res = null;
            if (order.Id != Guid.Empty)
            {
                res = await FindAsync(applicationId, order.Id);                
            }
            else
            {
                order.Id = Guid.NewGuid();
            }
          
            if (res == null)
            {
                res = order.AutoMap<OrderPatchRequestModel, BaseOrderEntity>();
                // These times use UTC, as SaveAsync does.
                res.CreatedOnDate = DateTime.UtcNow;
                res.CreatedByUserId = actorId;                
                isNew = true;
            }
            
            res.LastModifiedOnDate = DateTime.UtcNow;
            res.LastModifiedByUserId = actorId;
            // ApplicationId is set on new and existing orders alike.
            res.ApplicationId = applicationId;
            
            if (order.Name != null)
            {
                res.Name =  order.Name;
            }
            
            if (order.DisplayName != null)
            {
                res.DisplayName =  order.DisplayName;
            }
            
            if (order.Description != null)
            {
                res.Description =  order.Description;
            }

            if (order.StatusObj != null)
            {
                res.Status = (int)order.StatusObj;
            }

            if (order.WorkflowState != null)
            {
                res.WorkflowState = order.WorkflowState;
            }
            
            if (order.MetadataContentObjs != null)
            {
                res.MetadataContentObjs = order.MetadataContentObjs;
            }

            if (order.MetadataObjs != null)
            {
                res.MetadataObjs = order.MetadataObjs;
            }

            // New orders are added, while found ones are untracked and are attached with Update.
            if (isNew)
            {
                _dataContext.BaseOrders.Add(res);
            }
            else
            {
               _dataContext.BaseOrders.Update(res);                
            }           

            await _dataContext.SaveChangesAsync();

            return res;
        }  

        /// <summary>
        /// Turns a short operator code into a SQL comparison, ignoring case. Unknown codes fall
        /// back to equality, and a null code throws on ToUpper.
        /// </summary>
        private string GetFieldOperator(string fieldOperator)
        {
            switch (fieldOperator.ToUpper())
            {
                case "GE":
                    return ">=";
                case "LE":
                    return "<=";
                case "EQ":
                    return "=";
                case "NQE":
                    return "<>";
                case "LT":
                    return "<";
                case "GT":
                    return ">";
                default:
                    return "=";
            }
        }
    }
}
