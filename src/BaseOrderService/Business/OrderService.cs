/*
 * Saves an order group in a fixed order. It converts the group to an order entity, runs the
 * before-save interceptors on it and saves the order row. Then it saves each form under the new
 * order id, saves the addresses, runs the after-saved interceptors and maps the stored order back.
 * Delete removes the order row and runs the after-deleted interceptors only when the repository
 * returns a deleted order. The interceptor lists come from the container and are sorted by their
 * Order value on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.BaseOrder.Business.BaseOrder.Interceptors;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseService.Entities.Interfaces;
using GALREVAN.Framework.ApiUtils.Authentication;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// Stores an order group with its forms and addresses. The before-save, after-saved and
    /// after-deleted interceptors run in ascending Order.
    /// </summary>
    public class OrderService : IOrderService
    {
        private readonly IOrderGroupFactory _orderGroupFactory;
        private readonly IOrderAddressFactory _orderAddressFactory;
        private readonly IOrderFormService _orderFormService;
        private readonly IBaseOrderRepository _baseOrderRepository;
        private readonly IBaseOrderAddressRepository _baseOrderAddressRepository;
        /// <summary>
        /// Injected as IEnumerable, so zero or more may be registered; an empty sequence means no
        /// hooks run.
        /// </summary>
        private readonly IEnumerable<IBaseOrderBeforeSaveInterceptor> _beforeSaveInterceptors;
        private readonly IEnumerable<IBaseOrderAfterSavedInterceptor> _afterSavedInterceptors;
        private readonly IEnumerable<IBaseOrderAfterDeletedInterceptor> _afterDeletedInterceptors;

        public OrderService(IOrderGroupFactory orderGroupFactory
            , IOrderAddressFactory orderAddressFactory
            , IOrderFormService orderFormService
            , IBaseOrderRepository baseOrderRepository
            , IBaseOrderAddressRepository baseOrderAddressRepository
            , IEnumerable<IBaseOrderBeforeSaveInterceptor> beforeSaveInterceptors
            , IEnumerable<IBaseOrderAfterSavedInterceptor> afterSavedInterceptors
            , IEnumerable<IBaseOrderAfterDeletedInterceptor> afterDeletedInterceptors)
        {
            _orderGroupFactory = orderGroupFactory;
            _orderAddressFactory = orderAddressFactory;
            _orderFormService = orderFormService;
            _baseOrderRepository = baseOrderRepository;
            _baseOrderAddressRepository = baseOrderAddressRepository;
            _beforeSaveInterceptors = beforeSaveInterceptors;
            _afterSavedInterceptors = afterSavedInterceptors;
            _afterDeletedInterceptors = afterDeletedInterceptors;
        }

        public async Task<OrderGroup> SaveAsync(Guid applicationId, IOrderGroup orderGroup, RequestUser actor)
        {
            var group = (OrderGroup)orderGroup;
            var order = await _orderGroupFactory.ConvertToOrderEntity(group);
            // The before-save interceptors receive the entity before it is written, so whatever
            // they set on it is saved. OrderBy is stable, so equal Order values keep their
            // registration order.
            foreach (var interceptor in _beforeSaveInterceptors.OrderBy(x => x.Order))
            {
                await interceptor.Intercept(order, actor);
            }

            // order is reassigned to the repository's result, so its Id is the stored id that the
            // forms and addresses below use.
            order = await _baseOrderRepository.SaveAsync(applicationId, order, actor.UserId);

            // A null form list is treated as empty.
            foreach (var form in group.OrderFormEntities ?? Enumerable.Empty<OrderForm>())
            {
                // This overwrites OrderId on the caller's own OrderForm objects before each form
                // is saved.
                form.OrderId = order.Id;
                await _orderFormService.SaveAsync(applicationId, form, actor);
            }

            if (group.AddressEntities != null)
            {
                var addresses = await _orderAddressFactory.MapperOrderAddressEntity(group.AddressEntities);
                // The address entities get their order through the OrderId overload rather than
                // from the mapping.
                await _baseOrderAddressRepository.SaveAsync(applicationId, new OrderId(order.Id), addresses, actor.UserId);
            }

            // The after-saved interceptors run only after the forms and addresses are written, and
            // they receive the entity returned by the repository.
            foreach (var interceptor in _afterSavedInterceptors.OrderBy(x => x.Order))
            {
                await interceptor.Intercept(order, actor);
            }
            // The result is built from the saved entity, not from the group that was passed in.
            return await _orderGroupFactory.MapperOrder(order);
        }

        public async Task<BaseOrderEntity> DeleteAsync(Guid applicationId, Guid id, RequestUser actor)
        {
            var order = await _baseOrderRepository.DeleteAsync(applicationId, id, actor.UserId);
            // A null result returns null at once, and no after-deleted interceptor runs.
            if (order == null)
            {
                return null;
            }
            foreach (var interceptor in _afterDeletedInterceptors.OrderBy(x => x.Order))
            {
                await interceptor.Intercept(order, actor);
            }
            return order;
        }
    }
}
