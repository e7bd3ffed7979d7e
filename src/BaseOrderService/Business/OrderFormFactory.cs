/*
 * Turns stored order forms into OrderForm models, optionally filling each model's payments and
 * line items through a repository read and the matching factory. It also turns models back into
 * entities, and that direction carries no children. AutoMapper copies members with matching names,
 * using a configuration built fresh on each call, and MemberList.None turns off the check for
 * unmapped members. The list overloads run the single-form conversion on every element through
 * SelectAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Maps stored order forms to service models and back; the form's payments and line items are
    /// loaded by its ApplicationId and OrderFormId.
    /// </summary>
    public class OrderFormFactory : IOrderFormFactory
    {
        private readonly IOrderLineItemFactory _orderLineItemFactory;
        private readonly IOrderPaymentFactory _orderPaymentFactory;
        /// <summary>
        /// The two repositories are used only on the entity-to-model path, to load a form's
        /// children.
        /// </summary>
        private readonly IBaseOrderLineItemRepository _baseOrderLineItemRepository;
        private readonly IBaseOrderPaymentRepository _baseOrderPaymentRepository;
        public OrderFormFactory(IOrderLineItemFactory orderLineItemFactory
            , IOrderPaymentFactory orderPaymentFactory
            , IBaseOrderLineItemRepository baseOrderLineItemRepository
            , IBaseOrderPaymentRepository baseOrderPaymentRepository)
        {
            this._orderLineItemFactory = orderLineItemFactory;
            this._orderPaymentFactory = orderPaymentFactory;
            this._baseOrderLineItemRepository = baseOrderLineItemRepository;
            this._baseOrderPaymentRepository = baseOrderPaymentRepository;
        }

        public virtual async Task<OrderForm> ConvertEntityToOrderForm(BaseOrderFormEntity orderForm)
        {
            // This default loads both payments and line items, which costs two extra repository
            // reads per form.
            return await ConvertEntityToOrderForm(orderForm, true, true);
        }

        public virtual async Task<OrderForm> ConvertEntityToOrderForm(BaseOrderFormEntity orderForm, bool getPayments, bool getLineItems)
        {
            var mapper = OrderFormMapper();
            var form = mapper.Map<BaseOrderFormEntity, OrderForm>(orderForm);

            if (getPayments)
            {
                // The children are looked up by the OrderFormId of the mapped form, so the map
                // must carry that id across. The entity's own ApplicationId scopes the read.
                var payments = await _baseOrderPaymentRepository.GetByOrderFormAsync(orderForm.ApplicationId, new OrderFormId(form.OrderFormId));
                // This replaces whatever PaymentEntities the mapper set on the model.
                form.PaymentEntities = await _orderPaymentFactory.MapperOrderPayment(payments);
            }

            if (getLineItems)
            {
                // The line item repository takes the form id as a plain Guid, while the payment
                // lookup above wraps it in OrderFormId.
                var lineItems = await _baseOrderLineItemRepository.GetByOrderFormAsync(orderForm.ApplicationId, form.OrderFormId);
                form.LineItemEntities = await _orderLineItemFactory.MapperOrderLineItem(lineItems);
            }
            return form;
        }

        public virtual async Task<IEnumerable<OrderForm>> ConvertEntityToOrderForm(IEnumerable<BaseOrderFormEntity> orderForms)
        {
            // The method group resolves to the one-argument overload, so every form loads both
            // children: three forms make six repository reads.
            return await orderForms.SelectAsync(ConvertEntityToOrderForm);
        }

        public virtual async Task<IEnumerable<OrderForm>> ConvertEntityToOrderForm(IEnumerable<BaseOrderFormEntity> orderForms, bool getPayments, bool getLineItems)
        {
            return await orderForms.SelectAsync(x => ConvertEntityToOrderForm(x, getPayments, getLineItems));
        }

        public virtual async Task<BaseOrderFormEntity> ConvertOrderFormToEntity(OrderForm orderForm)
        {
            var mapper = OrderFormMapper();
            // Task.Delay(0) returns a task that has already completed, so the conversion runs
            // synchronously.
            await Task.Delay(0);
            // BaseOrderFormEntity has no collection members, so line items and payments are not
            // carried over; OrderFormService saves them separately.
            return mapper.Map<OrderForm, BaseOrderFormEntity>(orderForm);
        }

        public virtual async Task<IEnumerable<BaseOrderFormEntity>> ConvertOrderFormToEntity(IEnumerable<OrderForm> orderForms)
        {
            return await orderForms.SelectAsync(ConvertOrderFormToEntity);
        }

        /// <summary>
        /// Because a new MapperConfiguration is built here, every conversion rebuilds the map.
        /// </summary>
        private IMapper OrderFormMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // With AllowNullCollections, a null source collection maps to null instead of an
                // empty collection.
                cfg.AllowNullCollections = true;
                cfg.AllowNullDestinationValues = true;
                cfg.CreateMap<BaseOrderFormEntity, OrderForm>(MemberList.None);
                cfg.CreateMap<OrderForm, BaseOrderFormEntity>(MemberList.None);
            });
            return config.CreateMapper();
        }
    }
}
