/*
 * Models an order header: identity, customer, address ids, billing currency, status, workflow
 * state, labels and metadata, with its addresses and order forms attached. CartModel derives from
 * it unchanged. Addresses and OrderForms are read-only interface views that return AddressEntities
 * and OrderFormEntities as they are, including null.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.BaseService.Entities.Enums;
    using GALREVAN.BaseService.Entities.Interfaces;
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Metadata;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class OrderGroup : BaseApplicationEntity, IOrderGroup
    {
        public Guid Id { get; set; }
        [StringLength(255)]
        public string Name { get; set; }
        [StringLength(30)]
        public string Type { get; set; }
        [StringLength(20)]
        public string OrderNumber { get; set; }
        [StringLength(100)]
        public string DisplayName { get; set; }
        public string Description { get; set; }
        [StringLength(100)]
        public string CustomerId { get; set; }
        [StringLength(200)]
        public string CustomerName { get; set; }
        /// <summary>
        /// Of the three address ids, only AddressId has a length cap (64). SupplierAddressId and
        /// CustomerAddressId have none.
        /// </summary>
        [StringLength(64)]
        public virtual string AddressId { get; set; }
        public virtual string SupplierAddressId { get; set; }
        public virtual string CustomerAddressId { get; set; }
        [StringLength(10)]
        public string BillingCurrency { get; set; }
        /// <summary>
        /// Not nullable, so a new instance holds the enum's default value until it is set. This
        /// differs from the nullable filter in BaseOrderQueryModel.
        /// </summary>
        public OrderStatusEnum StatusEnumObj { get; set; }
        public List<MetadataValue> MetadataObjs { get; set; }
        public List<MetadataValue> MetadataContentObjs { get; set; }
        public string MetaContentType { get; set; }
        public List<LabelsObj> LabelsObjs { get; set; }
        /// <summary>
        /// Capped at 30 characters, the same cap as OrderPatchRequestModel.WorkflowState.
        /// </summary>
        [StringLength(30)]
        public string WorkflowState { get; set; }
        /// <summary>
        /// Nullable, so an order can have no creation date recorded.
        /// </summary>
        public DateTime? CreatedOnDate { get; set; }
        public IEnumerable<IOrderAddress> Addresses { get { return this.AddressEntities; } }
        public IEnumerable<IOrderForm> OrderForms { get { return this.OrderFormEntities; } }
        public IEnumerable<OrderAddress> AddressEntities { get; set; }
        public IEnumerable<OrderForm> OrderFormEntities { get; set; }
    }
}
