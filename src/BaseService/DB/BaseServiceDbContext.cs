using GALREVAN.BaseService.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace GALREVAN.BaseService.DB
{
    /// <summary>
    /// The order module's tables. The host registers it with its own database provider.
    /// </summary>
    public class BaseServiceDbContext : DbContext
    {
        public BaseServiceDbContext(DbContextOptions<BaseServiceDbContext> options) : base(options)
        {
        }

        public DbSet<BaseOrderEntity> BaseOrders { get; set; }
        public DbSet<BaseOrderFormEntity> BaseOrderForms { get; set; }
        public DbSet<BaseOrderLineItemEntity> BaseOrderLineItems { get; set; }
        public DbSet<BaseOrderAddressEntity> BaseOrderAddresses { get; set; }
        public DbSet<BaseOrderFormPaymentEntity> BaseOrderFormPayments { get; set; }

        /// <summary>
        /// Text columns are optional, as the entities leave them unset.
        /// </summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Remove(typeof(NonNullableReferencePropertyConvention));
        }
    }
}
