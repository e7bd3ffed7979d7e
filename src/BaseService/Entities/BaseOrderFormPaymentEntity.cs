/*
 * Row shape for one payment on an order form, keyed by PaymentId. It carries both OrderId and
 * OrderFormId, so payments can be read per order or per form. Status is an int with an unmapped
 * enum view, and metadata is JSON text with a typed view.
 */
namespace GALREVAN.BaseService.Entities
{
    using GALREVAN.BaseService.Entities.Enums;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Metadata;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class BaseOrderFormPaymentEntity : BaseApplicationEntity
    {
        [Key]
        public Guid PaymentId { get; set; }
        public Guid OrderId { get; set; }
        public Guid OrderFormId { get; set; }
        public string Description { get; set; }
        public string BillingAddressId { get; set; }
        public Guid PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        /// <summary>
        /// A plain DateTime that is DateTime.MinValue when never set.
        /// </summary>
        public DateTime SubmittedTime { get; set; }
        public string SubmittedUserId { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// The amount is a float, holding about seven significant digits, while form totals are
        /// decimals; 35m stores exactly, but cent values may not.
        /// </summary>
        public float Amount { get; set; }
        public string ValidationCode { get; set; }
        public string AuthorizationCode { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// Unlike StatusEnumObj, this property has no NotMapped, so it is stored as a column of its
        /// own and is separate from the TransactionType string.
        /// </summary>
        public TransactionTypeEnum TransactionTypeObj { get; set; }
        public string TransactionId { get; set; }
        public string ProviderTransactionId { get; set; }
        public string InvoiceNumber { get; set; }
        public int PaymentType { get; set; }
        public int Status { get; set; }
        [NotMapped]
        public PaymentStatusEnum StatusEnumObj { get => (PaymentStatusEnum)Status; set => Status = (int)value; }
        public string MetaContentType { get; set; }
        public string MetadataContent { get; set; }
        /// <summary>
        /// Only the setter writes MetadataContent, so edits to the returned list must be assigned
        /// back.
        /// </summary>
        [NotMapped]
        public List<MetadataValue> MetadataContentObjs { get => JsonColumn.Read<List<MetadataValue>>(MetadataContent); set => MetadataContent = JsonColumn.Write(value); }
    }
}
