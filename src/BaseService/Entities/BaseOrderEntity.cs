/*
 * Row shape for an order header keyed by Id; forms, line items, payments and addresses live in
 * their own tables and refer back to it by order id. Status is stored as an int and has an
 * unmapped enum view. Metadata, metadata content and labels are stored as JSON text, each with an
 * unmapped typed view that converts through JsonColumn on every access.
 */
namespace GALREVAN.BaseService.Entities
{
    using GALREVAN.BaseService.Entities.Enums;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Metadata;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class BaseOrderEntity : BaseApplicationEntity
    {
        [Key]
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string OrderNumber { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string AddressId { get; set; }
        public string SupplierAddressId { get; set; }
        public string CustomerAddressId { get; set; }
        public string BillingCurrency { get; set; }
        public int Status { get; set; }
        [NotMapped]
        public OrderStatusEnum StatusEnumObj { get => (OrderStatusEnum)Status; set => Status = (int)value; }
        public string WorkflowState { get; set; }
        public string MetaContentType { get; set; }
        public string MetadataContent { get; set; }
        [NotMapped]
        public List<MetadataValue> MetadataContentObjs { get => JsonColumn.Read<List<MetadataValue>>(MetadataContent); set => MetadataContent = JsonColumn.Write(value); }
        public string Metadata { get; set; }
        [NotMapped]
        public List<MetadataValue> MetadataObjs { get => JsonColumn.Read<List<MetadataValue>>(Metadata); set => Metadata = JsonColumn.Write(value); }
        public string Labels { get; set; }
        /// <summary>
        /// Labels works the same way: only assigning a list rewrites the stored text.
        /// </summary>
        [NotMapped]
        public List<LabelsObj> LabelsObjs { get => JsonColumn.Read<List<LabelsObj>>(Labels); set => Labels = JsonColumn.Write(value); }
    }
}
