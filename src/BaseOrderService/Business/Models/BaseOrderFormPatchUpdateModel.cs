/*
 * Partial-update payload for an order form that implements IMetadataContentObjs through its
 * metadata type and value list. Nullable totals and status can stay unset, which is not the same
 * as zero.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;
namespace GALREVAN.BaseOrderService.Business.Models
{
	public class BaseOrderFormPatchUpdateModel: IMetadataContentObjs
	{
		public System.Guid? OrderId { get; set; }
		/// <summary>
		/// Not nullable, so this field always holds a Guid, unlike OrderId.
		/// </summary>
		public System.Guid OrderFormId { get; set; }
		/// <summary>
		/// StringLength(64) makes DataAnnotations validation reject strings over 64 characters.
		/// </summary>
		[StringLength(64)]
		public string OrderNumber { get; set; }
		[StringLength(64)]
		public string Name { get; set; }
		[StringLength(64)]
		public string BillingAddressId { get; set; }
		/// <summary>
		/// A null amount differs from 0m, so callers can tell an omitted value from a cleared one.
		/// </summary>
		public decimal? DiscountAmount { get; set; }
		public decimal? SubTotal { get; set; }
		public decimal? ShippingTotal { get; set; }
		public decimal? HandlingTotal { get; set; }
		public decimal? TaxTotal { get; set; }
		public decimal? Total { get; set; }
		public decimal? AuthorizedPaymentTotal { get; set; }
		public decimal? CapturedPaymentTotal { get; set; }
		public virtual StatusEnum? StatusObj { get; set; }
		public string MetaContentType { get; set; }
		/// <summary>
		/// The list may be null when the payload carries no metadata.
		/// </summary>
		public List<MetadataValue> MetadataContentObjs { get; set; }

	}
}
