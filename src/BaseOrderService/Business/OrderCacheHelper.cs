/*
 * Builds string cache keys for one order within an application.
 */
using System;

namespace GALREVAN.BaseOrderService.Business
{
    public static class OrderCacheHelper
    {
        public const string OrderCachePrefix = "GALREVAN-Order";
        public static string BuildCacheKey(Guid applicationId, OrderId orderId)
        {
            // No separator follows the prefix, so the key reads "GALREVAN-Order3f2a…-" plus the
            // orderId text.
            return $"{OrderCachePrefix}{applicationId.ToString()}-{orderId}";
        }

    }
}
