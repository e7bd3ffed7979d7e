/*
 * Extension helpers on an order group. They find the form named "Default", find the form a payment
 * belongs to, and get or create a payment on a form. A new payment is appended to the form's
 * PaymentEntities list, so later lookups through that form see it.
 */
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseService.Entities.Interfaces;
using GALREVAN.BaseOrderService.Business;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALREVAN.BaseOrder.Business
{
    public static class BaseOrderExtensions
    {
        /// <summary>
        /// Returns null when no form is named "Default" (case-insensitive). A form with a null Name
        /// is not the default one.
        /// </summary>
        public static IEnumerable<ILineItem> GetFirstFormLineItems(this IOrderGroup orderGroup)
        {
            return orderGroup.OrderForms.FirstOrDefault(x => string.Equals(x.Name, "Default", StringComparison.OrdinalIgnoreCase))?.LineItems;
        }

        /// <summary>
        /// Uses the same case-insensitive "Default" match as GetFirstFormLineItems and returns null
        /// when no form matches.
        /// </summary>
        public static IOrderForm GetFirstForm(this IOrderGroup orderGroup)
        {
            return orderGroup.OrderForms.FirstOrDefault(x => string.Equals(x.Name, "Default", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns null when neither lookup finds a form.
        /// </summary>
        public static IOrderForm GetFirstForm(this IOrderGroup orderGroup, IPayment payment)
        {
            // A direct match on OrderFormId comes first.
            var form = orderGroup.OrderForms.FirstOrDefault(x => x.OrderFormId == payment.OrderFormId);
            if (form != null)
            {
                return form;
            }
            // Fallback: a payment whose OrderFormId matches no form is still placed by finding the
            // form that already lists its PaymentId.
            return orderGroup.OrderForms.FirstOrDefault(f => f.Payments.Any(x => x.PaymentId == payment.PaymentId));
        }

        public static IPayment GetOrCreateFirstPayment(this IOrderGroup orderGroup)
        {
            // Throws ArgumentException when there is no "Default" form.
            var orderForm = orderGroup.GetFirstForm();
            if (orderForm == null)
            {
                throw new ArgumentException("OrderFormNotFound");
            }
            // A form whose Payments is null or empty also goes to creation.
            var payment = orderForm?.Payments?.FirstOrDefault();
            if (payment == null)
            {
                // CreatePayment adds the new payment to the form, so a second call finds it.
                payment = CreatePayment(orderGroup, orderForm);
            }
            return payment;
        }

        public static IPayment CreatePayment(this IOrderGroup orderGroup)
        {
            var orderForm = orderGroup.GetFirstForm();
            // With no "Default" form, like GetOrCreateFirstPayment, it throws ArgumentException.
            if (orderForm == null)
            {
                throw new ArgumentException("OrderFormNotFound");
            }
            return CreatePayment(orderGroup, orderForm);
        }

        /// <summary>
        /// Builds a payment in Placed status with a new PaymentId and copies the application, order
        /// and customer values from the group. It does not save anything to the database.
        /// </summary>
        public static IPayment CreatePayment(this IOrderGroup orderGroup, IOrderForm orderForm)
        {
            var payment = new OrderPayment
            {
                ApplicationId = orderGroup.ApplicationId,
                OrderId = orderGroup.Id,
                OrderFormId = orderForm.OrderFormId,
                CustomerId = orderGroup.CustomerId,
                CustomerName = orderGroup.CustomerName,
                PaymentId = Guid.NewGuid(),
                BillingAddressId = "BillingAddress",
                StatusEnumObj = BaseService.Entities.Enums.PaymentStatusEnum.Placed
            };
            // The cast throws InvalidCastException unless the form is the concrete OrderForm type.
            var form = (OrderForm)orderForm;
            // Builds a new list with the payment at the end. A null list is treated as empty, so
            // the first payment yields a one-item list.
            form.PaymentEntities = (form.PaymentEntities ?? Enumerable.Empty<OrderPayment>()).Append(payment).ToList();
            return payment;
        }
    }
}
