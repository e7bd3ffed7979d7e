/*
 * Publishes one tracking event to the message bus after an order is saved. It matches the delete
 * interceptor except that it uses ActionEvent.Update and a "ModifyBaseOrder" text.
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
    public class LogBaseOrderAfterSavedInterceptor : IBaseOrderAfterSavedInterceptor
    {
        private readonly IBusPublisher _publisher;

        public int Order { get; } = 99;

        public LogBaseOrderAfterSavedInterceptor(IBusPublisher publisher)
        {
            _publisher = publisher;
        }

        public async Task Intercept(BaseOrderEntity order, RequestUser actor)
        {
            // The timestamp is the order's last-modified date, or the current UTC time when that
            // is null, so each published event carries a time.
            await _publisher.PublishAsync(new LogTrackingCreateEvent(order.ApplicationId, Guid.NewGuid(), "BaseOrder",
                actor.UserId, BaseOrderConstants.BaseOrderModuleName, ActionEvent.Update, "OrderGroup", order.Id.ToString(),
                $"ModifyBaseOrder[type:{order.Type}][{order.Name}]",
                order.LastModifiedOnDate ?? DateTime.UtcNow));
        }
    }
}
