/*
 * Partial-update payload for an order line item that implements IMetadataContentObjs. Nullable
 * members can stay unset, and virtual members can be overridden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GALREVAN.BaseService.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;
namespace GALREVAN.BaseOrderService.Business.Models
{
	public class BaseOrderLineItemPatchUpdateModel : IMetadataContentObjs
	{
		public virtual Guid? OrderId { get; set; }
		public virtual Guid? OrderFormId { get; set; }
		public virtual string CustomerId { get; set; }
		public virtual string CustomerName { get; set; }
		/// <summary>
		/// Not nullable, so this field always holds a Guid.
		/// </summary>
		public virtual Guid LineItemId { get; set; }
		public virtual string Description { get; set; }
		/// <summary>
		/// The MaxLength limits (50, 255 and 500) cap the three item text fields for validation.
		/// </summary>
		[MaxLength(50)]
		public virtual string ItemId { get; set; }
		[MaxLength(255)]
		public virtual string ItemName { get; set; }
		[MaxLength(500)]
		public virtual string ItemDescription { get; set; }
		/// <summary>
		/// A double, so fractional quantities are allowed, and null means no value was supplied.
		/// </summary>
		public virtual double? Quantity { get; set; }
		/// <summary>
		/// NotMapped tells Entity Framework to leave this property out of column mapping.
		/// </summary>
		[NotMapped]
		public virtual OrderStatusEnum? StatusObj { get; set; }
		public string MetaContentType { get; set; }
		[NotMapped]
		public List<MetadataValue> MetadataContentObjs { get; set; }

	}
}
