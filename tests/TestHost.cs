/*
 * Builds a dependency-injection container for the order module over one SQLite in-memory database,
 * with a real cache and a publisher that records messages. The database lives only while the
 * shared connection stays open, so every scope sees the same data. The schema is created once in
 * the constructor, before any test call.
 */
using Convey.MessageBrokers;
using GALREVAN.BaseOrder.Business;
using GALREVAN.BaseService.DB;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Cache;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.BaseOrder.Tests
{
    /// <summary>
    /// Does the host's part on SQLite in memory; every call runs in its own DI scope, as a request would.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("Data Source=:memory:");
        private readonly ServiceProvider _provider;

        public TestHost()
        {
            // Because the connection is opened before the context first uses it, EF Core leaves it
            // open between operations instead of closing it and losing the database.
            _connection.Open();
            var services = new ServiceCollection();
            services.AddDbContext<BaseServiceDbContext>(options => options.UseSqlite(_connection));
            services.AddSingleton<ICacheService, CacheService>();
            // Bus and Configuration are set by their initializers before this body runs, so the
            // Bus instance the tests read is the one the services publish to.
            services.AddSingleton<IBusPublisher>(Bus);
            services.RegisterBaseOrderComponents(Configuration);
            // ValidateOnBuild fails here if any registration cannot be constructed, and
            // ValidateScopes rejects scoped services taken from the root provider.
            _provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = true, ValidateOnBuild = true });
            // A constructor cannot await, so it blocks here until the schema exists.
            Run<BaseServiceDbContext, bool>(db => db.Database.EnsureCreatedAsync()).Wait();
        }

        public IConfiguration Configuration { get; } = new ConfigurationBuilder().Build();
        public ConsoleBusPublisher Bus { get; } = new ConsoleBusPublisher();
        public Guid AppId { get; } = Guid.NewGuid();
        public RequestUser Actor { get; } = new RequestUser { UserId = Guid.NewGuid() };
        public Guid ActorId => Actor.UserId;

        public async Task<TResult> Run<TService, TResult>(Func<TService, Task<TResult>> call)
        {
            using var scope = _provider.CreateScope();
            // Awaiting inside the using keeps the scope and its DbContext alive until the call
            // completes.
            return await call(scope.ServiceProvider.GetRequiredService<TService>());
        }

        public object Resolve(Type serviceType)
        {
            using var scope = _provider.CreateScope();
            return scope.ServiceProvider.GetRequiredService(serviceType);
        }

        public Task<BaseOrderEntity> SaveOrder(BaseOrderEntity order) =>
            Run<IBaseOrderRepository, BaseOrderEntity>(r => r.SaveAsync(AppId, order, ActorId));

        public void Dispose()
        {
            // The provider is disposed first so its contexts are released before the connection
            // closes.
            _provider.Dispose();
            _connection.Dispose();
        }
    }
}
