/*
 * Row shape for one order form, keyed by OrderFormId and tied to its order by OrderId; line items
 * and payments refer to it by these two ids. Its money totals are decimals, whereas line item
 * prices are doubles and payment amounts are floats. Status is an int with an unmapped enum view,
 * and both metadata columns are JSON text with typed views.
 */
namespace GALREVAN.BaseService.Entities
{
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Enums;
    using GALREVAN.Framework.Entities.Metadata;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class BaseOrderFormEntity : BaseApplicationEntity
    {
        [Key]
        public Guid OrderFormId { get; set; }
        public Guid OrderId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string OrderNumber { get; set; }
        public string BillingAddressId { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal SubTotal { get; set; }
        public decimal ShippingTotal { get; set; }
        public decimal HandlingTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal Total { get; set; }
        public decimal AuthorizedPaymentTotal { get; set; }
        public decimal CapturedPaymentTotal { get; set; }
        public int Status { get; set; }
        [NotMapped]
        public StatusEnum StatusObj { get => (StatusEnum)Status; set => Status = (int)value; }
        public string MetaContentType { get; set; }
        public string MetadataContent { get; set; }
        [NotMapped]
        public List<MetadataValue> MetadataContentObjs { get => JsonColumn.Read<List<MetadataValue>>(MetadataContent); set => MetadataContent = JsonColumn.Write(value); }
        public string Metadata { get; set; }
        /// <summary>
        /// Only the setter writes Metadata, so changes to the returned list are stored only when
        /// the list is assigned back.
        /// </summary>
        [NotMapped]
        public List<MetadataValue> MetadataObjs { get => JsonColumn.Read<List<MetadataValue>>(Metadata); set => Metadata = JsonColumn.Write(value); }
    }
}
