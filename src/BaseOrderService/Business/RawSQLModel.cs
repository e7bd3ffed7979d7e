/*
 * Pairs SQL clause text with the SqlClient parameters meant to be supplied with it.
 */
namespace GALREVAN.BaseOrderService.Business
{
    using Microsoft.Data.SqlClient;
    using System.Collections.Generic;

    public class RawSQLModel
    {
        public string SqlClause { get; set; }
        public IEnumerable<SqlParameter> Parameters { get; set; }
    }
}
