/*
 * Records one payment on an order form. It implements IPayment, which lets OrderForm.Payments
 * return it. The record holds the payment method, submission time and user, customer, amount, the
 * transaction's codes and identifiers, an invoice number and metadata.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.BaseService.Entities.Enums;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Metadata;
    using GALREVAN.BaseService.Entities.Interfaces;

    public class OrderPayment : BaseApplicationEntity, IPayment
    {
        public Guid OrderId { get; set; }
        public Guid OrderFormId { get; set; }
        public Guid PaymentId { get; set; }
        public string Description { get; set; }
        public string BillingAddressId { get; set; }
        /// <summary>
        /// Status and transaction type are stored as enums here. TransactionType below is a
        /// separate free string and PaymentType is a plain int, and nothing in this class keeps
        /// them in step.
        /// </summary>
        public PaymentStatusEnum StatusEnumObj { get; set; }
        public TransactionTypeEnum TransactionTypeObj { get; set; }
        public Guid PaymentMethodId { get; set; }
        [MaxLength(200)]
        public string PaymentMethodName { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime SubmittedTime { get; set; }
        public string SubmittedUserId { get; set; }
        [StringLength(100)]
        public string CustomerId { get; set; }
        [StringLength(200)]
        public string CustomerName { get; set; }
        /// <summary>
        /// A float, unlike the decimal totals on OrderForm.
        /// </summary>
        public float Amount { get; set; }
        /// <summary>
        /// Length caps run from 64 for ValidationCode up to 512 for InvoiceNumber.
        /// </summary>
        [MaxLength(64)]
        public string ValidationCode { get; set; }
        [MaxLength(255)]
        public string AuthorizationCode { get; set; }
        [MaxLength(255)]
        public string TransactionType { get; set; }
        [MaxLength(255)]
        public string TransactionId { get; set; }
        [MaxLength(255)]
        public string ProviderTransactionId { get; set; }
        [MaxLength(512)]
        public string InvoiceNumber { get; set; }
        public int PaymentType { get; set; }
        public string MetaContentType { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
    }
}
