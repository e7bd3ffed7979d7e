/*
 * Declares one asynchronous save of an order form within an application. It takes the acting
 * RequestUser instead of a bare actor id and returns an IOrderForm.
 */
using GALREVAN.BaseOrderService.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.BaseService.Entities.Interfaces;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using System;
using System.Security.Principal;
using System.Threading.Tasks;

namespace GALREVAN.BaseOrderService.Business
{
    public interface IOrderFormService
    {
        Task<IOrderForm> SaveAsync(Guid applicationId, IOrderForm orderForm, GALREVAN.Framework.ApiUtils.Authentication.RequestUser actor);
    }
}
