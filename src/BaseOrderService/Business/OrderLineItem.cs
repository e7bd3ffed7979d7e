/*
 * Describes one priced item on an order form. It implements ILineItem, which lets
 * OrderForm.LineItems return it. The item records prices, line-level and order-level discounts,
 * quantity, extended price, sales tax, status and metadata, all as virtual properties.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.BaseService.Entities.Interfaces;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Enums;
    using GALREVAN.Framework.Entities.Metadata;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class OrderLineItem : BaseApplicationEntity, ILineItem
    {
        public virtual System.Guid OrderId { get; set; }
        public virtual System.Guid OrderFormId { get; set; }
        /// <summary>
        /// Uses the same 100 and 200 character caps as the customer fields on OrderGroup.
        /// </summary>
        [StringLength(100)]
        public virtual string CustomerId { get; set; }
        [StringLength(200)]
        public virtual string CustomerName { get; set; }
        public virtual System.Guid LineItemId { get; set; }
        public virtual string Description { get; set; }
        [MaxLength(50)]
        public virtual string ItemId { get; set; }
        [MaxLength(255)]
        public virtual string ItemName { get; set; }
        [MaxLength(500)]
        public virtual string ItemDescription { get; set; }
        /// <summary>
        /// Prices and amounts here are double, not decimal.
        /// </summary>
        public virtual double PlacedPrice { get; set; }
        public virtual double ListPrice { get; set; }
        public virtual double LineItemDiscountAmount { get; set; }
        public virtual double OrderLevelDiscountAmount { get; set; }
        /// <summary>
        /// Defaults to 1 on construction, so an item created without setting Quantity counts once.
        /// ExtendPrice is stored as given and is not computed from Quantity or price in this class.
        /// </summary>
        public virtual double Quantity { get; set; } = 1;
        public virtual double ExtendPrice { get; set; }
        public virtual double SaleTax { get; set; }
        public virtual StatusEnum StatusObj { get; set; }
        public virtual string MetaContentType { get; set; }
        public virtual List<MetadataValue> MetadataContentObjs { get; set; }
    }
}
