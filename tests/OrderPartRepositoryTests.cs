/*
 * Runs each order-part repository (forms, line items, addresses, payments) through a TestHost and
 * checks its save, sync, patch, paging and delete behaviour. Plain SaveAsync upserts the given
 * parts, matching existing rows by business keys before ids. The overloads that take an OrderId,
 * and for line items and payments an OrderFormId, sync, so rows of that order or form left out of
 * the list are removed. Patch models leave the fields they hold null unchanged, a form patch with
 * no form id adds a form, and a null list passed to a sync returns nothing.
 */
using GALREVAN.BaseOrderService.Business.Models;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrder.Tests
{
    public class OrderPartRepositoryTests
    {
        /// <summary>
        /// Static, so all tests in this class save their parts under this one order id; each test
        /// opens its own TestHost.
        /// </summary>
        private static readonly Guid OrderGuid = Guid.NewGuid();

        [Fact]
        public async Task Forms_Upsert_SyncKeepsTheResentForm_Patch_Page_Delete()
        {
            using var host = new TestHost();
            var saved = (await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.SaveAsync(host.AppId, new[]
            {
                new BaseOrderFormEntity { OrderId = OrderGuid, Name = "Default", Type = "Main" },
                new BaseOrderFormEntity { OrderId = OrderGuid, Name = "Gift", Type = "Gift" }
            }, host.ActorId))).ToList();

            // Per-order sync with one form and no id: it matches the first saved form through its
            // Type "Main", updates it, and removes the Gift form the list leaves out.
            var synced = await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid),
                new[] { new BaseOrderFormEntity { Name = "Main", Type = "Main", SubTotal = 4, Total = 7 } }, host.ActorId));
            // The first patch sets only Total on the synced form; the second names no form id, so
            // it adds a new form "Extra" to the order.
            var patched = await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.PatchUpdateAsync(host.AppId, new[]
            {
                new BaseOrderFormPatchUpdateModel { OrderId = OrderGuid, OrderFormId = saved[0].OrderFormId, Total = 9 },
                new BaseOrderFormPatchUpdateModel { OrderId = OrderGuid, Name = "Extra" }
            }, host.ActorId));
            // Taken after the patch, when the order holds Main and Extra: TotalRecords counts both
            // while a page size of 1 returns one row.
            var page = await host.Run<IBaseOrderFormRepository, Pagination<BaseOrderFormEntity>>(r => r.GetAllAsync(host.AppId, new BaseOrderFormQueryModel { PageSize = 1 }));

            Assert.Equal(saved[0].OrderFormId, Assert.Single(synced).OrderFormId);
            var stored = await host.Run<IBaseOrderFormRepository, BaseOrderFormEntity>(r => r.FindAsync(host.AppId, saved[0].OrderFormId));
            // Total comes from the patch, while SubTotal and Name, which the patch left null, keep
            // the values the sync wrote.
            Assert.Equal(9, stored.Total);
            Assert.Equal(4, stored.SubTotal);
            Assert.Equal("Main", stored.Name);
            // The Gift form, left out of the sync list, is gone.
            Assert.Null(await host.Run<IBaseOrderFormRepository, BaseOrderFormEntity>(r => r.FindAsync(host.AppId, saved[1].OrderFormId)));
            Assert.Equal(2, page.TotalRecords);
            Assert.Single(page.Content);

            var deleted = await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.DeleteAsync(host.AppId, new[] { saved[0].OrderFormId }, host.ActorId));
            Assert.Single(deleted);
            // With Main deleted, only the form the patch created is left on the order.
            Assert.Equal("Extra", Assert.Single(await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.GetByOrderAsync(host.AppId, OrderGuid))).Name);
            // FindByOrderAsync finds the form when given both its id and the order id it belongs
            // to.
            Assert.Equal(patched.Last().OrderFormId, (await host.Run<IBaseOrderFormRepository, BaseOrderFormEntity>(r => r.FindByOrderAsync(host.AppId, patched.Last().OrderFormId, OrderGuid))).OrderFormId);
        }

        [Fact]
        public async Task Forms_UpsertLooksUpByNumberThenTypeThenNameThenId()
        {
            using var host = new TestHost();
            // Three forms whose OrderNumber, Type and Name all differ, so each key points at one
            // form.
            var stored = (await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.SaveAsync(host.AppId, new[]
            {
                new BaseOrderFormEntity { OrderId = OrderGuid, OrderNumber = "N1", Type = "T1", Name = "A" },
                new BaseOrderFormEntity { OrderId = OrderGuid, OrderNumber = "N2", Type = "T2", Name = "B" },
                new BaseOrderFormEntity { OrderId = OrderGuid, OrderNumber = "N3", Type = "T3", Name = "C" }
            }, host.ActorId))).Select(x => x.OrderFormId).ToList();

            // Saves one form on the shared order through the plain upsert and returns the id of
            // the row it landed on.
            async Task<Guid> Upsert(BaseOrderFormEntity form)
            {
                form.OrderId = OrderGuid;
                return (await host.Run<IBaseOrderFormRepository, IEnumerable<BaseOrderFormEntity>>(r => r.SaveAsync(host.AppId, new[] { form }, host.ActorId))).Single().OrderFormId;
            }

            // The number N1 wins over the Type and Name of the second form and over the id of the
            // third.
            Assert.Equal(stored[0], await Upsert(new BaseOrderFormEntity { OrderNumber = "N1", Type = "T2", Name = "B", OrderFormId = stored[2] }));
            // With no number, Type T2 picks the second form ahead of the third form's id, and the
            // save gives it the name X, which the next step relies on.
            Assert.Equal(stored[1], await Upsert(new BaseOrderFormEntity { Type = "T2", Name = "X", OrderFormId = stored[2] }));
            // Name X now belongs to the second form, so the name lookup beats the third form's id.
            Assert.Equal(stored[1], await Upsert(new BaseOrderFormEntity { Name = "X", OrderFormId = stored[2] }));
            // Nothing matches Y by number, type or name, so the id decides.
            Assert.Equal(stored[2], await Upsert(new BaseOrderFormEntity { Name = "Y", OrderFormId = stored[2] }));
        }

        [Fact]
        public async Task LineItems_UpsertByItemId_SyncPerFormAndPerOrder_Patch_Page_Delete()
        {
            using var host = new TestHost();
            // No form is saved under this id; the line items only carry it.
            var formId = Guid.NewGuid();
            var saved = (await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId, new[]
            {
                new BaseOrderLineItemEntity { OrderId = OrderGuid, OrderFormId = formId, ItemId = "A", Quantity = 1 },
                new BaseOrderLineItemEntity { OrderId = OrderGuid, OrderFormId = formId, ItemId = "B", Quantity = 1 }
            }, host.ActorId))).ToList();

            // A line item with a fresh LineItemId but ItemId A updates the saved A row: the item
            // id match wins over the unknown id.
            var upserted = await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId, new[]
            {
                new BaseOrderLineItemEntity { OrderId = OrderGuid, OrderFormId = formId, LineItemId = Guid.NewGuid(), ItemId = "A", Quantity = 5 }
            }, host.ActorId));
            Assert.Equal(saved[0].LineItemId, Assert.Single(upserted).LineItemId);

            // Per-form sync keeps A under its old id and removes B, which the list leaves out.
            var perForm = await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid), new OrderFormId(formId),
                new[] { new BaseOrderLineItemEntity { ItemId = "A", Quantity = 6 } }, host.ActorId));
            Assert.Equal(saved[0].LineItemId, Assert.Single(perForm).LineItemId);
            Assert.Null(await host.Run<IBaseOrderLineItemRepository, BaseOrderLineItemEntity>(r => r.FindAsync(host.AppId, saved[1].LineItemId)));

            // Per-order sync with a line item that names no form is refused, and the check below
            // shows A was not removed.
            await Assert.ThrowsAsync<ArgumentException>(() => host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid),
                new[] { new BaseOrderLineItemEntity { ItemId = "Z" } }, host.ActorId)));
            Assert.NotNull(await host.Run<IBaseOrderLineItemRepository, BaseOrderLineItemEntity>(r => r.FindAsync(host.AppId, saved[0].LineItemId)));

            // Per-order sync with only C, so A, the last earlier row of the order, is removed.
            var perOrder = (await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid),
                new[] { new BaseOrderLineItemEntity { OrderFormId = formId, ItemId = "C", ItemName = "Cup", Quantity = 2 } }, host.ActorId))).Single();
            Assert.Equal("C", Assert.Single(await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.GetByOrderAsync(host.AppId, OrderGuid))).ItemId);

            var patched = await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.PatchUpdateAsync(host.AppId, new[]
            {
                new BaseOrderLineItemPatchUpdateModel { OrderId = OrderGuid, LineItemId = perOrder.LineItemId, ItemName = "Mug" }
            }, host.ActorId));
            // The patch stamps LastModifiedOnDate in UTC.
            Assert.Equal(DateTimeKind.Utc, Assert.Single(patched).LastModifiedOnDate.Value.Kind);
            // Full-text search finds the row by its patched ItemName, and Quantity 2 shows the
            // patch left the quantity alone.
            var page = await host.Run<IBaseOrderLineItemRepository, Pagination<BaseOrderLineItemEntity>>(r => r.GetAllAsync(host.AppId, new BaseOrderLineItemQueryModel { FullTextSearch = "Mug" }));
            Assert.Equal(2, Assert.Single(page.Content).Quantity);

            await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.DeleteAsync(host.AppId, new[] { perOrder.LineItemId }, host.ActorId));
            // After deleting C, the form has no line items left.
            Assert.Empty(await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.GetByOrderFormAsync(host.AppId, formId)));
            // A null list given to the per-order sync returns an empty result rather than
            // throwing.
            Assert.Empty(await host.Run<IBaseOrderLineItemRepository, IEnumerable<BaseOrderLineItemEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid), null, host.ActorId)));
        }

        [Fact]
        public async Task Addresses_Upsert_SyncPerOrder_Patch_Page_Delete()
        {
            using var host = new TestHost();
            var saved = (await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.SaveAsync(host.AppId, new[]
            {
                new BaseOrderAddressEntity { OrderId = OrderGuid, Name = "Billing" },
                new BaseOrderAddressEntity { OrderId = OrderGuid, Name = "Shipping" }
            }, host.ActorId))).ToList();

            // Per-order sync resends Billing by its id with Line1 set; Shipping, left out, is
            // removed.
            var upserted = await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid),
                new[] { new BaseOrderAddressEntity { OrderAddressId = saved[0].OrderAddressId, Name = "Billing", Line1 = "1 Main St" } }, host.ActorId));
            // The patch sets only Line2; Line1, left null here, keeps the value the sync wrote.
            await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.PatchUpdateAsync(host.AppId, new[]
            {
                new BaseOrderAddressPatchUpdateModel { OrderId = OrderGuid, OrderAddressId = saved[0].OrderAddressId, Line2 = "Flat 2" }
            }, host.ActorId));
            // A default query, so the single row shows that Shipping is gone from the whole
            // application.
            var page = await host.Run<IBaseOrderAddressRepository, Pagination<BaseOrderAddressEntity>>(r => r.GetAllAsync(host.AppId, new BaseOrderAddressQueryModel()));

            Assert.Equal(saved[0].OrderAddressId, Assert.Single(upserted).OrderAddressId);
            var stored = Assert.Single(page.Content);
            Assert.Equal(("1 Main St", "Flat 2"), (stored.Line1, stored.Line2));

            await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.DeleteAsync(host.AppId, new[] { stored.OrderAddressId }, host.ActorId));
            Assert.Empty(await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.GetByOrderAsync(host.AppId, OrderGuid)));
            // A null sync list returns an empty result.
            Assert.Empty(await host.Run<IBaseOrderAddressRepository, IEnumerable<BaseOrderAddressEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid), null, host.ActorId)));
        }

        [Fact]
        public async Task Payments_Upsert_SyncPerOrderAndPerForm_Patch_Page_Delete()
        {
            using var host = new TestHost();
            // Two forms that get payments at first, and a third that gets one only through the
            // per-form sync.
            Guid firstForm = Guid.NewGuid(), secondForm = Guid.NewGuid(), emptyForm = Guid.NewGuid();
            var saved = (await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.SaveAsync(host.AppId, new[]
            {
                new BaseOrderFormPaymentEntity { OrderId = OrderGuid, OrderFormId = firstForm, Amount = 10 },
                new BaseOrderFormPaymentEntity { OrderId = OrderGuid, OrderFormId = secondForm, Amount = 20 }
            }, host.ActorId))).ToList();

            // The single-entity overload updates the payment it is given by PaymentId and returns
            // it.
            var upserted = await host.Run<IBaseOrderPaymentRepository, BaseOrderFormPaymentEntity>(r => r.SaveAsync(host.AppId,
                new BaseOrderFormPaymentEntity { PaymentId = saved[0].PaymentId, OrderId = OrderGuid, OrderFormId = firstForm, Amount = 15, PaymentMethodName = "Cash" }, host.ActorId));
            Assert.Equal(saved[0].PaymentId, upserted.PaymentId);

            // Per-order sync keeps the first payment and removes the one on the second form,
            // though the list never names that form.
            await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid),
                new[] { new BaseOrderFormPaymentEntity { PaymentId = saved[0].PaymentId, OrderFormId = firstForm, PaymentMethodName = "Card" } }, host.ActorId));
            Assert.Null(await host.Run<IBaseOrderPaymentRepository, BaseOrderFormPaymentEntity>(r => r.FindAsync(host.AppId, saved[1].PaymentId)));

            // Per-form sync with a payment holding no ids: it is saved under the order and form
            // ids from the call.
            var onEmptyForm = await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid), new OrderFormId(emptyForm),
                new[] { new BaseOrderFormPaymentEntity { Amount = 5 } }, host.ActorId));
            Assert.Equal((OrderGuid, emptyForm), (Assert.Single(onEmptyForm).OrderId, onEmptyForm.Single().OrderFormId));
            // Resending that payment by id updates it in place, so its CreatedOnDate stays as
            // first stamped.
            var resent = await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid), new OrderFormId(emptyForm),
                new[] { new BaseOrderFormPaymentEntity { PaymentId = onEmptyForm.Single().PaymentId, Amount = 5 } }, host.ActorId));
            Assert.Equal(onEmptyForm.Single().CreatedOnDate, Assert.Single(resent).CreatedOnDate);

            // The patch sets only TransactionId; PaymentMethodName keeps "Card" from the sync.
            await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.PatchUpdateAsync(host.AppId, new[]
            {
                new BaseOrderPaymentPatchUpdateModel { OrderId = OrderGuid, PaymentId = saved[0].PaymentId, TransactionId = "T-1" }
            }, host.ActorId));
            // Two payments are left: the patched one and the one on the third form. The minus in
            // "-Amount" asks for descending order, which the test does not check.
            var page = await host.Run<IBaseOrderPaymentRepository, Pagination<BaseOrderFormPaymentEntity>>(r => r.GetAllAsync(host.AppId, new BaseOrderPaymentQueryModel { Sort = "-Amount" }));
            Assert.Equal(2, page.TotalRecords);
            var patched = page.Content.Single(x => x.PaymentId == saved[0].PaymentId);
            Assert.Equal(("Card", "T-1"), (patched.PaymentMethodName, patched.TransactionId));

            await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.DeleteAsync(host.AppId, new[] { saved[0].PaymentId }, host.ActorId));
            // After deleting the first payment, only the third form's payment remains on the
            // order, and the first form has none.
            Assert.Single(await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.GetByOrderAsync(host.AppId, new OrderId(OrderGuid))));
            Assert.Empty(await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.GetByOrderFormAsync(host.AppId, new OrderFormId(firstForm))));
            // Unlike the earlier null syncs, the order still has a payment here, and a null list
            // removes it: the check after shows none left.
            Assert.Empty(await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.SaveAsync(host.AppId, new OrderId(OrderGuid), null, host.ActorId)));
            Assert.Empty(await host.Run<IBaseOrderPaymentRepository, IEnumerable<BaseOrderFormPaymentEntity>>(r => r.GetByOrderAsync(host.AppId, new OrderId(OrderGuid))));
        }
    }
}
