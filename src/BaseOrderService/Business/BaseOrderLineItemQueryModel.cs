/*
 * Paging request for line items, adding an optional customer filter and an optional status filter.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Enums;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderLineItemQueryModel : PaginationRequest
    {
        public virtual string CustomerId { get; set; }
        public virtual StatusEnum? StatusObj { get; set; }
    }
}
