using GALREVAN.Framework.Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GALREVAN.BaseOrderService.Business
{
    /// <summary>
    /// 元数据过滤查询项
    /// </summary>
    public class MetaDataQueryModel
    {
        /// <summary>
        /// 组合逻辑操作符（and/or)
        /// </summary>
        public string CombineOperators { get; set; }

        /// <summary>
        /// 过滤条件（明细）
        /// </summary>
        public List<MetaDataFilterItem> Filters { get; set; }

        /// <summary>
        /// 各个filter之间逻辑操作符（and/or)
        /// </summary>
        public string LinkCombineOperators { get; set; }
    }

    /// <summary>
    /// 元数据过滤查询项
    /// </summary>
    public class MetaDataFilterItem
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 字段数值
        /// </summary>
        public string FieldValue { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// like/=/!=>/>=/<=/\in/not in
        /// </summary>
        public string FieldOperator { get; set; }
    }
}
