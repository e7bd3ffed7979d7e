/*
 * Row shape for one order line item, keyed by LineItemId and tied to its order and form by OrderId
 * and OrderFormId, which OrderLineItemFactory stamps before saving. Quantities and prices are
 * doubles. Status is an int with an unmapped OrderStatusEnum view, and metadata is JSON text with
 * a typed view.
 */
namespace GALREVAN.BaseService.Entities
{
    using GALREVAN.BaseService.Entities.Enums;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Metadata;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class BaseOrderLineItemEntity : BaseApplicationEntity
    {
        [Key]
        public Guid LineItemId { get; set; }
        public Guid OrderId { get; set; }
        public Guid OrderFormId { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string Description { get; set; }
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// Quantity is a double, so fractional amounts such as 1.5 are stored as given.
        /// </summary>
        public double Quantity { get; set; }
        public string Unit { get; set; }
        public double PlacedPrice { get; set; }
        public double ListPrice { get; set; }
        public double LineItemDiscountAmount { get; set; }
        public double OrderLevelDiscountAmount { get; set; }
        /// <summary>
        /// ExtendPrice and the discount amounts are plain stored values; this class derives none of
        /// them from Quantity and PlacedPrice, so 2 × 10 is not filled in here.
        /// </summary>
        public double ExtendPrice { get; set; }
        public string ReturnReason { get; set; }
        public Guid? OrigLineItemId { get; set; }
        public double ReturnQuantity { get; set; }
        public double SaleTax { get; set; }
        public Guid? TaxCategoryId { get; set; }
        public int Status { get; set; }
        [NotMapped]
        public OrderStatusEnum StatusEnumObj { get => (OrderStatusEnum)Status; set => Status = (int)value; }
        public string MetaContentType { get; set; }
        public string MetadataContent { get; set; }
        /// <summary>
        /// The getter never writes MetadataContent; only assigning a list stores it.
        /// </summary>
        [NotMapped]
        public List<MetadataValue> MetadataContentObjs { get => JsonColumn.Read<List<MetadataValue>>(MetadataContent); set => MetadataContent = JsonColumn.Write(value); }
    }
}
