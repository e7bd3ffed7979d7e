// Stand-in for GALREVAN.Metadata.Models (not served): the metadata filter query the order search takes.
namespace GALREVAN.Metadata.Models
{
    public class MetadataFilterQuery
    {
        public List<MetadataFilter> Filters { get; set; }
        public string LinkCombineOperators { get; set; }
    }

    public class MetadataFilter
    {
        public string FieldName { get; set; }
        public string LinkCombineOperators { get; set; }
        public List<MetadataFilterCompare> Compare { get; set; }
    }

    public class MetadataFilterCompare
    {
        public string DataType { get; set; }
        public string FieldOperator { get; set; }
        public string FieldValues { get; set; }
    }
}
