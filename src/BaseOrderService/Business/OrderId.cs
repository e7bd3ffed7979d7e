using System;
using UnitGenerator;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// The id of an order, kept apart from other Guids in the repository signatures.
    /// </summary>
    [UnitOf(typeof(Guid))]
    public readonly struct OrderId
    {
        private readonly Guid value;

        public OrderId(Guid value)
        {
            this.value = value;
        }

        public Guid AsPrimitive() => value;

        public static explicit operator Guid(OrderId value) => value.value;

        public override string ToString() => value.ToString();
    }
}
