/*
 * Input for partial updates of order addresses. PatchUpdateAsync applies only the members that are
 * set: a null or whitespace string or a null or empty Guid leaves the stored value unchanged. The
 * StringLength attributes cap lengths wherever data-annotation validation runs.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderAddressPatchUpdateModel
    {
        /// <summary>
        /// Required: PatchUpdateAsync throws ArgumentException("OrderIdMissing") when this is null
        /// or Guid.Empty.
        /// </summary>
        public virtual Guid? OrderId { get; set; }

        /// <summary>
        /// When this is null or empty, a new address is created and a fresh Guid is written back
        /// here.
        /// </summary>
        public virtual Guid? OrderAddressId { get; set; }

        public string Name { get; set; }

        [StringLength(50)]
        public string FirstName { set; get; }

        [StringLength(50)]
        public string LastName { set; get; }

        [StringLength(200)]
        public string Line1 { set; get; }

        [StringLength(200)]
        public string Line2 { set; get; }

        [StringLength(100)]
        public string Email { set; get; }

        public string Organization { set; get; }

        /// <summary>
        /// Guid.Empty counts as not set, like null, so it cannot clear a stored country.
        /// </summary>
        public Guid? CountryId { set; get; }

        [StringLength(5)]
        public string CountryCode { set; get; }

        [StringLength(100)]
        public string CountryName { set; get; }

        public Guid? StateId { set; get; }

        [StringLength(50)]
        public string Province { set; get; }

        [StringLength(50)]
        public string ProvinceName { set; get; }

        [StringLength(50)]
        public string District { set; get; }

        [StringLength(100)]
        public string DistrictName { set; get; }

        [StringLength(50)]
        public string Ward { set; get; }

        [StringLength(100)]
        public string WardName { set; get; }

        public string Street { set; get; }
    }
}
