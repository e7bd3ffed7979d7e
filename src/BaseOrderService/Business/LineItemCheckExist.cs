/*
 * Id pair of a stored line, kept on the checklist that decides which lines are deleted.
 */
using System;

namespace GALREVAN.BaseOrderService.Business
{
    public class LineItemCheckExist
    {
        public Guid LineItemId { get; set; }
        public string ItemId { get; set; }
    }
}
