// Stand-in for GALREVAN.Framework.Common (not served): paging types, AutoMapper-based mapping and a
// sequential async Select, written from this module's calls.
using AutoMapper;

namespace GALREVAN.Framework.Common
{
    public class Pagination<T>
    {
        public Pagination(int totalRecords, int currentPage, int pageSize)
        {
            TotalRecords = totalRecords;
            CurrentPage = currentPage;
            PageSize = pageSize;
        }

        public int TotalRecords { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public List<T> Content { get; set; } = new List<T>();
    }

    public class PaginationRequest
    {
        public int? PageSize { get; set; }
        public int? CurrentPage { get; set; }
        public string Sort { get; set; }
        public string FullTextSearch { get; set; }
        public List<string> ListTextSearch { get; set; }
    }

    public static class AutoMapperUtils
    {
        private static IMapper Mapper<TSource, TDest>()
        {
            return new MapperConfiguration(cfg => cfg.CreateMap<TSource, TDest>(MemberList.None)).CreateMapper();
        }

        public static TDest AutoMap<TSource, TDest>(this TSource source)
        {
            return source == null ? default : Mapper<TSource, TDest>().Map<TSource, TDest>(source);
        }

        public static List<TDest> AutoMap<TSource, TDest>(this List<TSource> source)
        {
            return Mapper<TSource, TDest>().Map<List<TSource>, List<TDest>>(source);
        }

        public static Pagination<TDest> AutoMap<TSource, TDest>(this Pagination<TSource> source)
        {
            return new Pagination<TDest>(source.TotalRecords, source.CurrentPage, source.PageSize)
            {
                Content = source.Content.AutoMap<TSource, TDest>()
            };
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Awaits each item in turn: the callers share one DbContext, which takes no parallel queries.
        /// </summary>
        public static async Task<IEnumerable<TResult>> SelectAsync<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
        {
            var results = new List<TResult>();
            foreach (var item in source)
            {
                results.Add(await selector(item));
            }
            return results;
        }
    }
}
