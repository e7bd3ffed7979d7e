/*
 * Carries a set of editable order-level fields. Unlike OrderGroup, it has no customer, address,
 * order form or date members.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using GALREVAN.Framework.Entities;
    using GALREVAN.Framework.Entities.Enums;
    using GALREVAN.Framework.Entities.Metadata;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class OrderPatchRequestModel
    {
        public virtual System.Guid Id { get; set; }
        [MaxLength(255)]
        public virtual string Name { get; set; }
        /// <summary>
        /// Allows 400 characters, where OrderGroup.DisplayName allows 100.
        /// </summary>
        [MaxLength(400)]
        public virtual string DisplayName { get; set; }
        /// <summary>
        /// Type is the only required field, so validation fails when it is missing.
        /// </summary>
        [Required, MaxLength(30)]
        public virtual string Type { get; set; }
        public virtual string Description { get; set; }
        /// <summary>
        /// Nullable StatusEnum, a different type from OrderGroup's OrderStatusEnum.
        /// </summary>
        public virtual StatusEnum? StatusObj { get; set; }
        public virtual List<MetadataValue> MetadataContentObjs { get; set; }
        public virtual List<MetadataValue> MetadataObjs { get; set; }
        public List<LabelsObj> LabelsObjs { get; set; }
        [StringLength(30)]
        public virtual string WorkflowState { get; set; }
    }
}
