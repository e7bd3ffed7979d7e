/*
 * Query input for the paged order-form list: inherited paging and search fields plus an optional
 * status filter.
 */
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Enums;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderFormQueryModel : PaginationRequest
    {
        public virtual StatusEnum? StatusObj { get; set; }

        public BaseOrderFormQueryModel() : base()
        {
        }

    }
}
