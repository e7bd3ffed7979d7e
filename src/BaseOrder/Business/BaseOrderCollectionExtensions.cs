/*
 * Adds the order module's factories, repositories, services and two logging interceptors to the
 * dependency container. Every registration is transient, so each resolution builds a new instance.
 */
using GALREVAN.BaseOrder.Business.BaseOrder.Interceptors;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseOrderService.Business;

namespace GALREVAN.BaseOrder.Business
{
    /// <summary>
    /// BaseOrder Collection
    /// </summary>
    public static class BaseOrderCollectionExtensions
    {
        /// <summary>
        /// BaseOrder Components and Infrastructures are available
        /// </summary>
        public static IServiceCollection RegisterBaseOrderComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddTransient<IOrderGroupFactory, OrderGroupFactory>();
            services.AddTransient<IOrderFormFactory, OrderFormFactory>();
            services.AddTransient<IOrderAddressFactory, OrderAddressFactory>();
            services.AddTransient<IOrderLineItemFactory, OrderLineItemFactory>();
            services.AddTransient<IOrderPaymentFactory, OrderPaymentFactory>();

            // BaseOrderAddressRepository takes BaseServiceDbContext and ICacheService, which are
            // not added here, so they must already be in the collection.
            services.AddTransient<IBaseOrderAddressRepository, BaseOrderAddressRepository>();
            services.AddTransient<IBaseOrderFormRepository, BaseOrderFormRepository>();
            services.AddTransient<IBaseOrderLineItemRepository, BaseOrderLineItemRepository>();
            services.AddTransient<IBaseOrderPaymentRepository, BaseOrderPaymentRepository>();
            services.AddTransient<IBaseOrderRepository, BaseOrderRepository>();

            services.AddTransient<IBaseOrderLineItemService, BaseOrderLineItemService>();
            services.AddTransient<IOrderService, OrderService>();
            services.AddTransient<IPaymentService, PaymentService>();
            services.AddTransient<IOrderFormService, OrderFormService>();

            // Both interceptors need an IBusPublisher, which must also come from an existing
            // registration.
            services.AddTransient<IBaseOrderAfterSavedInterceptor, LogBaseOrderAfterSavedInterceptor>();
            services.AddTransient<IBaseOrderAfterDeletedInterceptor, LogBaseOrderAfterDeletedInterceptor>();

            // Returning the same collection lets callers chain further registrations.
            return services;
        }
    }
}
