using System;
using UnitGenerator;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// The id of an order form, kept apart from other Guids in the repository signatures.
    /// </summary>
    [UnitOf(typeof(Guid))]
    public readonly struct OrderFormId
    {
        private readonly Guid value;

        public OrderFormId(Guid value)
        {
            this.value = value;
        }

        public Guid AsPrimitive() => value;

        public static explicit operator Guid(OrderFormId value) => value.value;

        public override string ToString() => value.ToString();
    }
}
