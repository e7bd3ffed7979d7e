/*
 * Persists one order form in order: it converts the form to an entity, saves it, then saves the
 * line items and payments under the ids the save returned. Finally it reloads the form and
 * converts it back with its children. The children are keyed by the saved entity's OrderId and
 * OrderFormId, so the form row must be written first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities.Interfaces;
using GALREVAN.Framework.ApiUtils.Authentication;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Saves an order form with its line items and payments, then reads the stored form back.
    /// </summary>
    public class OrderFormService : IOrderFormService
    {
        private readonly IOrderFormFactory _orderFormFactory;
        private readonly IOrderLineItemFactory _orderLineItemFactory;
        private readonly IOrderPaymentFactory _orderPaymentFactory;
        private readonly IBaseOrderFormRepository _baseOrderFormRepository;
        private readonly IBaseOrderLineItemRepository _baseOrderLineItemRepository;
        private readonly IBaseOrderPaymentRepository _baseOrderPaymentRepository;

        public OrderFormService(IOrderFormFactory orderFormFactory
            , IOrderLineItemFactory orderLineItemFactory
            , IOrderPaymentFactory orderPaymentFactory
            , IBaseOrderFormRepository baseOrderFormRepository
            , IBaseOrderLineItemRepository baseOrderLineItemRepository
            , IBaseOrderPaymentRepository baseOrderPaymentRepository)
        {
            _orderFormFactory = orderFormFactory;
            _orderLineItemFactory = orderLineItemFactory;
            _orderPaymentFactory = orderPaymentFactory;
            _baseOrderFormRepository = baseOrderFormRepository;
            _baseOrderLineItemRepository = baseOrderLineItemRepository;
            _baseOrderPaymentRepository = baseOrderPaymentRepository;
        }

        public async Task<IOrderForm> SaveAsync(Guid applicationId, IOrderForm orderForm, RequestUser actor)
        {
            // The cast throws InvalidCastException for any IOrderForm that is not an OrderForm.
            var form = (OrderForm)orderForm;
            var entity = await _orderFormFactory.ConvertOrderFormToEntity(form);
            // The entity is saved as a one-element list and First takes the result, which needs
            // the repository to return at least one entity.
            var saved = (await _baseOrderFormRepository.SaveAsync(applicationId, new[] { entity }, actor.UserId)).First();
            var orderId = new OrderId(saved.OrderId);
            var orderFormId = new OrderFormId(saved.OrderFormId);

            // A null collection is skipped, but an empty one still reaches the repository.
            if (form.LineItemEntities != null)
            {
                // The line item factory stamps both ids onto each entity, while payments are
                // mapped without ids and the ids go to the repository overload instead.
                var lineItems = await _orderLineItemFactory.MapperOrderLineItemEntity(saved.OrderId, saved.OrderFormId, form.LineItemEntities);
                await _baseOrderLineItemRepository.SaveAsync(applicationId, orderId, orderFormId, lineItems, actor.UserId);
            }

            if (form.PaymentEntities != null)
            {
                var payments = await _orderPaymentFactory.MapperOrderPaymentEntity(form.PaymentEntities);
                await _baseOrderPaymentRepository.SaveAsync(applicationId, orderId, orderFormId, payments, actor.UserId);
            }

            // The form is read back by its id rather than returned as saved, so the result has its
            // line items and payments loaded through the factory's default overload.
            return await _orderFormFactory.ConvertEntityToOrderForm(await _baseOrderFormRepository.FindAsync(applicationId, saved.OrderFormId));
        }
    }
}
