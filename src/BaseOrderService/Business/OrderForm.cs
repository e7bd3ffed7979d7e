/*
 * Represents one form inside an order. It holds the form's money totals, its status and metadata,
 * and owns that form's line items and payments. The typed LineItemEntities and PaymentEntities
 * store the data, and LineItems and Payments expose them as ILineItem and IPayment sequences for
 * IOrderForm.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.BaseService.Entities.Interfaces;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Enums;
    using GALREVAN.Framework.Entities.Metadata;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class OrderForm : BaseApplicationEntity, IOrderForm
    {
        public System.Guid OrderId { get; set; }
        public System.Guid OrderFormId { get; set; }
        [StringLength(30)]
        public string Type { get; set; }
        [StringLength(30)]
        public string Name { get; set; }
        /// <summary>
        /// A string, not a Guid like OrderAddress.OrderAddressId.
        /// </summary>
        public string BillingAddressId { get; set; }
        public string OrderNumber { get; set; }
        /// <summary>
        /// Totals are decimal, while OrderLineItem prices are double and OrderPayment.Amount is
        /// float.
        /// </summary>
        public decimal DiscountAmount { get; set; }
        public decimal SubTotal { get; set; }
        public decimal ShippingTotal { get; set; }
        public decimal HandlingTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal Total { get; set; }
        public decimal AuthorizedPaymentTotal { get; set; }
        public decimal CapturedPaymentTotal { get; set; }
        public StatusEnum StatusObj { get; set; }
        public List<MetadataValue> MetadataObjs { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
        public string MetaContentType { get; set; }
        /// <summary>
        /// Returns the same sequence object as LineItemEntities, so it is null whenever that
        /// property is unset. Payments below behaves the same way.
        /// </summary>
        public IEnumerable<ILineItem> LineItems { get { return this.LineItemEntities; } }
        public IEnumerable<IPayment> Payments { get { return this.PaymentEntities; } }
        public IEnumerable<OrderLineItem> LineItemEntities { get; set; }
        public IEnumerable<OrderPayment> PaymentEntities { get; set; }
    }
}
