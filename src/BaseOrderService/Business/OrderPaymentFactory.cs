/*
 * Converts payment lists between stored entities and service models in one AutoMapper call per
 * list, using a mapper configuration built on every call. Unlike the other factories it has no
 * single-item overloads and sets no order or form ids. OrderFormService passes those ids to the
 * repository save instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Converts order form payments between entity and service model, in both directions.
    /// </summary>
    public class OrderPaymentFactory : IOrderPaymentFactory
    {
        public virtual async Task<IEnumerable<OrderPayment>> MapperOrderPayment(IEnumerable<BaseOrderFormPaymentEntity> orderPayments)
        {
            var mapper = OrderPaymentMapper();
            await Task.Delay(0);
            // The whole list is mapped at once into a List, using the element map configured below
            // for each item.
            return mapper.Map<IEnumerable<BaseOrderFormPaymentEntity>, List<OrderPayment>>(orderPayments);
        }

        public virtual async Task<IEnumerable<BaseOrderFormPaymentEntity>> MapperOrderPaymentEntity(IEnumerable<OrderPayment> orderPayments)
        {
            var mapper = OrderPaymentMapper();
            // Task.Delay(0) has already completed, so the call runs synchronously.
            await Task.Delay(0);
            return mapper.Map<IEnumerable<OrderPayment>, List<BaseOrderFormPaymentEntity>>(orderPayments);
        }

        private IMapper OrderPaymentMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // With AllowNullCollections, a null source collection maps to null instead of an
                // empty list.
                cfg.AllowNullCollections = true;
                cfg.AllowNullDestinationValues = true;
                cfg.CreateMap<BaseOrderFormPaymentEntity, OrderPayment>(MemberList.None);
                cfg.CreateMap<OrderPayment, BaseOrderFormPaymentEntity>(MemberList.None);
            });
            return config.CreateMapper();
        }
    }
}
