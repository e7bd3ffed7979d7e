/*
 * Declares asynchronous conversion between order form entities and OrderForm models in both
 * directions, for single items and for sequences.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IOrderFormFactory
    {
        Task<OrderForm> ConvertEntityToOrderForm(BaseOrderFormEntity orderForm);

        /// <summary>
        /// The two flags choose whether payments and line items go into the converted order form.
        /// The overloads without flags leave that choice to the implementation.
        /// </summary>
        Task<OrderForm> ConvertEntityToOrderForm(BaseOrderFormEntity orderForm, bool getPayments, bool getLineItems);

        Task<IEnumerable<OrderForm>> ConvertEntityToOrderForm(IEnumerable<BaseOrderFormEntity> orderForms);

        Task<IEnumerable<OrderForm>> ConvertEntityToOrderForm(IEnumerable<BaseOrderFormEntity> orderForms, bool getPayments, bool getLineItems);
        
        Task<BaseOrderFormEntity> ConvertOrderFormToEntity(OrderForm orderForm);
        
        Task<IEnumerable<BaseOrderFormEntity>> ConvertOrderFormToEntity(IEnumerable<OrderForm> orderForms);
    }
}
