/*
 * Checks the order-group helpers on a group built in memory, the cache key format, and the
 * messages of three refused inputs: a form with no order id, a line item with no form id and a
 * group with no default form.
 */
using GALREVAN.BaseOrder.Business;

namespace GALREVAN.BaseOrder.Tests
{
    public class OrderHelperTests
    {
        [Fact]
        public void OrderHelpers_FindTheDefaultFormBesideAnUnnamedOne_AndCreateItsFirstPaymentOnce()
        {
            var lineItem = new OrderLineItem { ItemId = "A" };
            var unnamed = new OrderForm { OrderFormId = Guid.NewGuid(), PaymentEntities = new List<OrderPayment>() };
            var form = new OrderForm { OrderFormId = Guid.NewGuid(), Name = "default", LineItemEntities = new[] { lineItem } };
            var group = new OrderGroup { Id = Guid.NewGuid(), ApplicationId = Guid.NewGuid(), CustomerId = "C-1", OrderFormEntities = new[] { unnamed, form } };

            // GetFirstForm skips the unnamed form listed first and returns the one named
            // "default".
            Assert.Same(form, group.GetFirstForm());
            Assert.Same(lineItem, Assert.Single(group.GetFirstFormLineItems()));

            var payment = group.GetOrCreateFirstPayment();
            // The second call returns the payment the first call added.
            Assert.Same(payment, group.GetOrCreateFirstPayment());
            Assert.Same(payment, Assert.Single(form.Payments));
            // The new payment takes the group's Id as OrderId, the chosen form's id and the
            // group's CustomerId.
            Assert.Equal((group.Id, form.OrderFormId, "C-1"), (((OrderPayment)payment).OrderId, payment.OrderFormId, ((OrderPayment)payment).CustomerId));

            // Given a payment, the form is found by its OrderFormId, or, when that is empty, by a
            // PaymentId already on the form.
            Assert.Same(form, group.GetFirstForm(new OrderPayment { OrderFormId = form.OrderFormId }));
            Assert.Same(form, group.GetFirstForm(new OrderPayment { PaymentId = payment.PaymentId }));

            var second = group.CreatePayment();
            Assert.Equal(new[] { payment, second }, form.Payments);
        }

        [Fact]
        public void BuildCacheKey_JoinsPrefixApplicationAndOrder()
        {
            Guid applicationId = Guid.NewGuid(), orderId = Guid.NewGuid();

            // The prefix runs straight into the application id, with a dash only before the order
            // id.
            Assert.Equal($"GALREVAN-Order{applicationId}-{orderId}", OrderCacheHelper.BuildCacheKey(applicationId, new OrderId(orderId)));
        }

        [Fact]
        public async Task MissingOrderFormOrFormIdIsRefused()
        {
            using var host = new TestHost();

            var noOrder = await Assert.ThrowsAsync<ArgumentException>(() => host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r =>
                r.SaveAsync(host.AppId, new[] { new BaseOrderFormEntity { Name = "Default" } }, host.ActorId)));
            var noForm = await Assert.ThrowsAsync<ArgumentException>(() => host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r =>
                r.SaveAsync(host.AppId, new[] { new BaseOrderLineItemEntity { OrderId = Guid.NewGuid() } }, host.ActorId)));
            // A group whose only form has no name has no default form, so creating the first
            // payment throws.
            var noDefault = Assert.Throws<ArgumentException>(() => new OrderGroup { OrderFormEntities = new[] { new OrderForm() } }.GetOrCreateFirstPayment());

            Assert.Equal(("OrderIdMissing", "OrderFormIdMissing", "OrderFormNotFound"), (noOrder.Message, noForm.Message, noDefault.Message));
        }
    }
}
