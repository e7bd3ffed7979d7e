/*
 * Row shape for one order address, keyed by OrderAddressId and linked to its order by OrderId. The
 * metadata list is stored as JSON text in MetadataContent, and the unmapped MetadataContentObjs
 * property converts it through JsonColumn on every access.
 */
namespace GALREVAN.BaseService.Entities
{
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Metadata;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class BaseOrderAddressEntity : BaseApplicationEntity
    {
        [Key]
        public Guid OrderAddressId { get; set; }
        /// <summary>
        /// A plain Guid with no navigation property or foreign key attribute in this class.
        /// </summary>
        public Guid OrderId { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
        public Guid? CountryId { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public Guid? StateId { get; set; }
        public string Province { get; set; }
        public string ProvinceName { get; set; }
        public string District { get; set; }
        public string DistrictName { get; set; }
        public string Ward { get; set; }
        public string WardName { get; set; }
        public string Street { get; set; }
        public string MetadataContent { get; set; }
        /// <summary>
        /// The getter never writes MetadataContent, so edits to the returned list are stored only
        /// when a list is assigned back through the setter.
        /// </summary>
        [NotMapped]
        public List<MetadataValue> MetadataContentObjs { get => JsonColumn.Read<List<MetadataValue>>(MetadataContent); set => MetadataContent = JsonColumn.Write(value); }
    }
}
