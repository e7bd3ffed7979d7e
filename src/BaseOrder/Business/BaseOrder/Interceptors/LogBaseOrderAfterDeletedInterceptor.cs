/*
 * Publishes one tracking event to the message bus after an order is deleted. The event carries the
 * order's application id, a new Guid, the acting user, the module name, the order id and a text
 * naming the order's type and name.
 */
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.ApiUtils.Authentication;
using Convey.MessageBrokers;
using GALREVAN.Framework.Logging.Models.Enums;
using GALREVAN.Framework.Logging.Models.IntegrationEvents;
using System;
using System.Threading.Tasks;

namespace GALREVAN.BaseOrder.Business.BaseOrder.Interceptors
{
    public class LogBaseOrderAfterDeletedInterceptor : IBaseOrderAfterDeletedInterceptor
    {
        private readonly IBusPublisher _publisher;

        public int Order { get; } = 99;

        public LogBaseOrderAfterDeletedInterceptor(IBusPublisher publisher)
        {
            _publisher = publisher;
        }

        public async Task Intercept(BaseOrderEntity order, RequestUser actor)
        {
            // The timestamp is the order's last-modified date, falling back to the current UTC
            // time when that is null.
            await _publisher.PublishAsync(new LogTrackingCreateEvent(order.ApplicationId, Guid.NewGuid(), "BaseOrder",
                actor.UserId, BaseOrderConstants.BaseOrderModuleName, ActionEvent.Delete, "OrderGroup", order.Id.ToString(),
                $"DeleteBaseOrder[type:{order.Type}][{order.Name}]",
                order.LastModifiedOnDate ?? DateTime.UtcNow));
        }
    }
}
