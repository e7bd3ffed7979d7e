/*
 * Carries the filters for a paged order search: type, status, workflow states, customer, a
 * creation-date range and metadata queries, on top of the paging fields inherited from
 * PaginationRequest.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.BaseService.Entities.Enums;
    using GALREVAN.Framework.Common;
    using GALREVAN.Metadata.Models;
    using System;
    using System.Collections.Generic;

    public class BaseOrderQueryModel : PaginationRequest
    {
        public string Type { get; set; }

        /// <summary>
        /// Nullable, so an unset status stays distinct from every OrderStatusEnum value.
        /// </summary>
        public OrderStatusEnum? StatusObj { get; set; }

        public List<string> WorkflowStates { get; set; }

        public string CustomerId { get; set; }

        public DateTime? CreateOnDateFrom { get; set; }
        public DateTime? CreateOnDateTo { get; set; }

        public List<MetadataFilterQuery> MetaDataQueries { get; set; }

    }
}
