// Stand-in for GALREVAN.Framework.Entities (not served): the entity base class, labels, the status
// enum and the metadata shapes, with the members this module calls.
namespace GALREVAN.Framework.Entities
{
    public class BaseApplicationEntity
    {
        public Guid ApplicationId { get; set; }
        public Guid? CreatedByUserId { get; set; }
        public DateTime? CreatedOnDate { get; set; }
        public Guid? LastModifiedByUserId { get; set; }
        public DateTime? LastModifiedOnDate { get; set; }
    }

    public class LabelsObj
    {
    }
}

namespace GALREVAN.Framework.Entities.Enums
{
    public enum StatusEnum
    {
    }
}

namespace GALREVAN.Framework.Entities.Metadata
{
    /// <summary>
    /// One metadata field; stored as JSON objects with FieldName and FieldValues.
    /// </summary>
    public class MetadataValue
    {
        public string FieldName { get; set; }
        public string FieldValues { get; set; }
    }

    public interface IMetadataContentObjs
    {
        string MetaContentType { get; set; }
        List<MetadataValue> MetadataContentObjs { get; set; }
    }
}
