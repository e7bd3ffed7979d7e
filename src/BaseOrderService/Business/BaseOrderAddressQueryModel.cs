/*
 * Carries the page size, current page and sort that GetAllAsync reads, all inherited from
 * PaginationRequest.
 */
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    public class BaseOrderAddressQueryModel : PaginationRequest
    {
    }
}
