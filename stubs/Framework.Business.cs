// Stand-in for GALREVAN.Framework.Business (not served): turns "-Name,Type" sort input into the
// sort string GetPagedAsync applies ("Name desc, Type asc").
namespace GALREVAN.Framework.Business
{
    public static class QueryUtils
    {
        public static string FormatSortInput(string sort)
        {
            var fields = sort.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(x => x.StartsWith("-") ? $"{x.Substring(1)} desc" : $"{x} asc");
            return string.Join(", ", fields);
        }
    }
}
