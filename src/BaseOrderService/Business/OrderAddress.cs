/*
 * Holds one address attached to an order and implements IOrderAddress, which lets
 * OrderGroup.Addresses return it. Location is kept as paired value and name strings
 * (Province/ProvinceName, District/DistrictName, Ward/WardName, CountryCode/CountryName), plus
 * optional CountryId and StateId.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.Framework.Entities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using GALREVAN.Framework.Entities.Metadata;
    using GALREVAN.BaseService.Entities.Interfaces;

    public class OrderAddress : BaseApplicationEntity, IOrderAddress
    {
        /// <summary>
        /// OrderId links the address to its order, and OrderAddressId identifies this address.
        /// OrderGroup holds a sequence of these, so one order can carry several.
        /// </summary>
        public virtual Guid OrderId { get; set; }
        public virtual Guid OrderAddressId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// StringLength caps apply wherever data annotations are validated. Name above has no cap.
        /// </summary>
        [StringLength(50)]
        public string FirstName { get; set; }
        [StringLength(50)]
        public string LastName { get; set; }
        [StringLength(200)]
        public string Line1 { get; set; }
        [StringLength(200)]
        public string Line2 { get; set; }
        [StringLength(100)]
        public string Email { get; set; }
        [StringLength(100)]
        public string Organization { get; set; }
        /// <summary>
        /// Nullable. CountryCode and CountryName are separate strings and are not derived from this
        /// id here.
        /// </summary>
        public Guid? CountryId { get; set; }
        [StringLength(5)]
        public string CountryCode { get; set; }
        [StringLength(100)]
        public string CountryName { get; set; }
        public Guid? StateId { get; set; }
        [StringLength(50)]
        public string Province { get; set; }
        [StringLength(50)]
        public string ProvinceName { get; set; }
        [StringLength(50)]
        public string District { get; set; }
        [StringLength(100)]
        public string DistrictName { get; set; }
        [StringLength(50)]
        public string Ward { get; set; }
        [StringLength(100)]
        public string WardName { get; set; }
        [StringLength(200)]
        public string Street { get; set; }

        /// <summary>
        /// Metadata values attached to this address.
        /// </summary>
        public List<MetadataValue> MetadataContentObjs { get; set; }
    }
}
