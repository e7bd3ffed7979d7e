using GALREVAN.Framework.Common;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// 订单数据模型
    /// </summary>
    public class OrderModel:BaseOrderEntity
    {
        /// <summary>
        /// 订单地址列表
        /// </summary>
        public List<OrderAddress> Addresses { get; set; }

        /// <summary>
        /// 订单主表单列表
        /// </summary>
        public List<OrderForm> OrderForms { get; set; }

        /// <summary>
        /// 订单项列表
        /// </summary>
        public List<OrderLineItem> LineItems{ get; set; }
    }
}
