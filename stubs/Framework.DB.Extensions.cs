// Stand-in for GALREVAN.Framework.DB.Extensions (not served): paging over IQueryable with an optional
// dynamic sort string, and the created / last-modified tracking stamps.
using System.Linq.Dynamic.Core;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.Framework.DB.Extensions
{
    public static class QueryableExtensions
    {
        public static async Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            var result = new Pagination<T>(await query.CountAsync(), currentPage, pageSize);
            result.Content = await Page(query, currentPage, pageSize, sort).ToListAsync();
            return result;
        }

        /// <summary>
        /// Pages the Id column of the query's rows.
        /// </summary>
        public static async Task<Pagination<Guid>> GetIdsPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            var result = new Pagination<Guid>(await query.CountAsync(), currentPage, pageSize);
            result.Content = await Page(query, currentPage, pageSize, sort).Select(x => EF.Property<Guid>(x, "Id")).ToListAsync();
            return result;
        }

        private static IQueryable<T> Page<T>(IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            if (!string.IsNullOrWhiteSpace(sort))
            {
                query = query.OrderBy(sort);
            }
            return query.Skip((currentPage - 1) * pageSize).Take(pageSize);
        }

        public static void CreateTracking(this BaseApplicationEntity entity, Guid actorId)
        {
            entity.CreatedByUserId = actorId;
            entity.CreatedOnDate = DateTime.UtcNow;
        }

        public static void UpdateTracking(this BaseApplicationEntity entity, Guid actorId)
        {
            entity.LastModifiedByUserId = actorId;
            entity.LastModifiedOnDate = DateTime.UtcNow;
        }
    }
}
