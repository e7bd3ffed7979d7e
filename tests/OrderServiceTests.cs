/*
 * Checks the order module end to end against a real database: component registration, the
 * line-item service, the order-group factory, the form service, and the order service with the
 * events it publishes. Each test builds its own TestHost, so it starts from an empty database and
 * an empty bus. That is what lets the tests assert single results. Data goes in through a service
 * or repository in one scope and is read back in another, so the assertions see what was stored
 * rather than the objects the test still holds.
 */
using GALREVAN.BaseOrder.Business;
using GALREVAN.BaseService.Entities.Interfaces;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Logging.Models.Enums;
using GALREVAN.Framework.Logging.Models.IntegrationEvents;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.BaseOrder.Tests
{
    public class OrderServiceTests
    {
        [Fact]
        public void RegisterBaseOrderComponents_EveryRegisteredServiceResolves()
        {
            // A separate collection is filled only to list what the registration adds; resolution
            // happens in the host, which also supplies the database, cache and bus the components
            // need.
            using var host = new TestHost();
            var registered = new ServiceCollection().RegisterBaseOrderComponents(host.Configuration);

            // Assert.IsType demands the exact implementation type, so a descriptor that resolves
            // to a subclass, or to a later registration for the same service type, fails.
            Assert.All(registered, d => Assert.IsType(d.ImplementationType, host.Resolve(d.ServiceType)));
        }

        [Fact]
        public async Task LineItemService_ReturnsModelsOfWhatTheRepositoryStores()
        {
            using var host = new TestHost();
            var orderId = Guid.NewGuid();
            // The service returns the stored model, whose LineItemId is the key the three reads
            // below look up.
            var saved = await host.Run<IBaseOrderLineItemService, OrderLineItem>(s => s.SaveAsync(host.AppId,
                new BaseOrderLineItemEntity { OrderId = orderId, OrderFormId = Guid.NewGuid(), ItemId = "A", ItemName = "Apple", Quantity = 3 }, host.ActorId));

            var found = await host.Run<IBaseOrderLineItemService, OrderLineItem>(s => s.FindAsync(host.AppId, saved.LineItemId));
            var byOrder = await host.Run<IBaseOrderLineItemService, IEnumerable<OrderLineItem>>(s => s.GetByOrderAsync(host.AppId, orderId));
            // The default query model sets no filters here, and the fresh database holds only this
            // one item, so the page must contain exactly it.
            var page = await host.Run<IBaseOrderLineItemService, Pagination<OrderLineItem>>(s => s.GetAllAsync(host.AppId, new BaseOrderLineItemQueryModel()));

            Assert.Equal(("Apple", 3.0, orderId), (found.ItemName, found.Quantity, found.OrderId));
            Assert.Equal(saved.LineItemId, Assert.Single(byOrder).LineItemId);
            Assert.Equal(saved.LineItemId, Assert.Single(page.Content).LineItemId);
        }

        [Fact]
        public async Task OrderGroupFactory_MapsAStoredOrderWithItsPartsToAGroupACartAndBack()
        {
            using var host = new TestHost();
            // The order is saved first so its Id exists for the parts below. Each part is then
            // saved in its own scope, and none of them is attached to this order object.
            var order = await host.SaveOrder(new BaseOrderEntity
            {
                OrderNumber = "SO-9", Name = "Mapped", MetadataObjs = new List<MetadataValue> { new MetadataValue { FieldName = "Channel", FieldValues = "web" } }
            });
            var form = (await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.SaveAsync(host.AppId,
                new[] { new BaseOrderFormEntity { OrderId = order.Id, Name = "Default", Total = 12 } }, host.ActorId))).Single();
            await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId,
                new[] { new BaseOrderLineItemEntity { OrderId = order.Id, OrderFormId = form.OrderFormId, ItemId = "A" } }, host.ActorId));
            await host.Run<IBaseOrderPaymentRepository, BaseOrderFormPaymentEntity>(r => r.SaveAsync(host.AppId,
                new BaseOrderFormPaymentEntity { OrderId = order.Id, OrderFormId = form.OrderFormId, Amount = 12 }, host.ActorId));
            // The address carries the order id but no form id, so it is expected on the group
            // itself rather than on a form.
            await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.SaveAsync(host.AppId,
                new[] { new BaseOrderAddressEntity { OrderId = order.Id, Name = "Billing" } }, host.ActorId));

            // The order instance carries none of its parts, so the forms, items, payments and
            // addresses asserted below come from the factory's own reads.
            var group = await host.Run<IOrderGroupFactory, OrderGroup>(f => f.MapperOrder(order));
            var cart = await host.Run<IOrderGroupFactory, CartModel>(f => f.MapperOrderToCart(order));
            // Converting the mapped group back checks that Id, order number and Metadata survive
            // the round trip unchanged.
            var entity = await host.Run<IOrderGroupFactory, BaseOrderEntity>(f => f.ConvertToOrderEntity(group));

            var mappedForm = Assert.Single(group.OrderFormEntities);
            Assert.Equal((order.Id, "SO-9", 12m), (group.Id, group.OrderNumber, mappedForm.Total));
            Assert.Equal("A", Assert.Single(mappedForm.LineItemEntities).ItemId);
            Assert.Equal(12, Assert.Single(mappedForm.PaymentEntities).Amount);
            Assert.Equal("Billing", Assert.Single(group.AddressEntities).Name);
            Assert.Equal(("Mapped", "web"), (cart.Name, cart.MetadataObjs.Single().FieldValues));
            Assert.Equal((order.Id, "SO-9", order.Metadata), (entity.Id, entity.OrderNumber, entity.Metadata));
        }

        /// <summary>
        /// Builds a form whose line items and payment have no ids; the form-service test checks
        /// that the save fills in the payment's order id and new form id.
        /// </summary>
        private static OrderForm FormWithParts(Guid orderId) => new OrderForm
        {
            OrderId = orderId,
            Name = "Default",
            LineItemEntities = new[] { new OrderLineItem { ItemId = "A" }, new OrderLineItem { ItemId = "B" } },
            PaymentEntities = new[] { new OrderPayment { Amount = 7 } }
        };

        [Fact]
        public async Task OrderFormService_SavesAFormWithItsLineItemsAndPayments()
        {
            using var host = new TestHost();
            var orderId = Guid.NewGuid();

            // The form service stores the form and its parts in one call, taking the whole Actor
            // where the line-item service took only ActorId.
            var saved = await host.Run<IOrderFormService, IOrderForm>(s => s.SaveAsync(host.AppId, FormWithParts(orderId), host.Actor));

            // The ids are sorted before comparing, so the order in which line items come back does
            // not matter.
            Assert.Equal(new[] { "A", "B" }, ((OrderForm)saved).LineItemEntities.Select(x => x.ItemId).OrderBy(x => x));
            var payment = (OrderPayment)Assert.Single(saved.Payments);
            // Neither id was set on the payment, so both come from the save: the order id from the
            // form, and OrderFormId from the newly stored form.
            Assert.Equal((orderId, saved.OrderFormId, 7f), (payment.OrderId, payment.OrderFormId, payment.Amount));
        }

        [Fact]
        public async Task OrderService_StoresTheWholeTreeAndPublishesTheSaveAndDeleteEvents()
        {
            using var host = new TestHost();
            var group = new OrderGroup
            {
                OrderNumber = "SO-5",
                Type = "Sale",
                OrderFormEntities = new[] { FormWithParts(Guid.Empty) },
                AddressEntities = new[] { new OrderAddress { Name = "Billing" } }
            };

            // Only saved.Id is used from the result; the tree is checked by reloading it through
            // the repository and the factory in fresh scopes.
            var saved = await host.Run<IOrderService, OrderGroup>(s => s.SaveAsync(host.AppId, group, host.Actor));
            var stored = await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(host.AppId, saved.Id));
            var mapped = await host.Run<IOrderGroupFactory, OrderGroup>(f => f.MapperOrder(stored));

            var form = Assert.Single(mapped.OrderFormEntities);
            Assert.Equal(2, form.LineItemEntities.Count());
            Assert.Single(form.PaymentEntities);
            Assert.Equal("Billing", Assert.Single(mapped.AddressEntities).Name);
            // Saving the whole tree publishes exactly one event, and it carries ActionEvent.Update
            // even though the order is new.
            var saveEvent = Assert.IsType<LogTrackingCreateEvent>(Assert.Single(host.Bus.Messages));
            Assert.Equal((ActionEvent.Update, saved.Id.ToString(), host.ActorId), (saveEvent.Action, saveEvent.ObjectId, saveEvent.UserId));

            await host.Run<IOrderService, BaseOrderEntity>(s => s.DeleteAsync(host.AppId, saved.Id, host.Actor));

            Assert.Null(await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(host.AppId, saved.Id)));
            // Deleting an order that is already gone returns null, and the count of two below
            // shows that this second call publishes nothing.
            Assert.Null(await host.Run<IOrderService, BaseOrderEntity>(s => s.DeleteAsync(host.AppId, saved.Id, host.Actor)));
            var deleteEvent = Assert.IsType<LogTrackingCreateEvent>(host.Bus.Messages.Last());
            Assert.Equal((2, ActionEvent.Delete, saved.Id.ToString()), (host.Bus.Messages.Count, deleteEvent.Action, deleteEvent.ObjectId));
        }
    }
}
