// Does the host's part: a configuration, BaseServiceDbContext on SQLite, the cache and broker
// stand-ins and RegisterBaseOrderComponents; then saves one order through IOrderService and prints it.
using Convey.MessageBrokers;
using GALREVAN.BaseOrder.Business;
using GALREVAN.BaseOrderService.Business;
using GALREVAN.BaseService.DB;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Cache;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

// The connection string points SQLite at an in-memory database, and GetConnectionString reads it
// back from the ConnectionStrings section under the name BaseService.
var configuration = new ConfigurationBuilder()
    .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:BaseService"] = "Data Source=:memory:" })
    .Build();
// An in-memory SQLite database lives only while its connection is open, so this connection is
// opened once and kept for the whole run; a context that opened its own connection would see a
// new, empty database without the tables created below.
using var connection = new SqliteConnection(configuration.GetConnectionString("BaseService"));
connection.Open();

var services = new ServiceCollection();
// Passing the open connection object rather than the string makes every scoped
// BaseServiceDbContext share the same in-memory database.
services.AddDbContext<BaseServiceDbContext>(options => options.UseSqlite(connection));
services.AddSingleton<ICacheService, CacheService>();
services.AddSingleton<IBusPublisher, ConsoleBusPublisher>();
services.RegisterBaseOrderComponents(configuration);
using var provider = services.BuildServiceProvider();

// The same applicationId must be used for the save and the later FindAsync, since every repository
// call is scoped by it.
var applicationId = Guid.NewGuid();
// Only actor.UserId reaches the repositories, as the acting user's id on each write.
var actor = new RequestUser { UserId = Guid.NewGuid() };
Guid orderId;

// Each scope gets its own scoped DbContext, so the read in the second scope goes through a new
// context instead of the objects the first context saved.
using (var scope = provider.CreateScope())
{
    // EnsureCreated builds the tables from the model and must run before any save, as no
    // migrations are applied.
    scope.ServiceProvider.GetRequiredService<BaseServiceDbContext>().Database.EnsureCreated();
    var order = new OrderGroup
    {
        Name = "Example order",
        Type = "Sale",
        OrderNumber = "SO-0001",
        CustomerId = "C-42",
        CustomerName = "Ada Lovelace",
        BillingCurrency = "EUR",
        OrderFormEntities = new[]
        {
            new OrderForm
            {
                // Total is set by hand to 2 × 10 + 3 × 5 = 35, and the payment amount matches it.
                Name = "Default",
                Total = 35m,
                LineItemEntities = new[]
                {
                    new OrderLineItem { ItemId = "SKU-1", ItemName = "Notebook", Quantity = 2, PlacedPrice = 10 },
                    new OrderLineItem { ItemId = "SKU-2", ItemName = "Pen", Quantity = 3, PlacedPrice = 5 }
                },
                PaymentEntities = new[] { new OrderPayment { PaymentMethodName = "Card", Amount = 35 } }
            }
        },
        AddressEntities = new[] { new OrderAddress { Name = "Billing", FirstName = "Ada", LastName = "Lovelace", Line1 = "12 St James's Square", CountryCode = "GB" } }
    };
    // SaveAsync returns the stored order mapped back to an OrderGroup, and its Id is the key read
    // in the second scope.
    orderId = (await scope.ServiceProvider.GetRequiredService<IOrderService>().SaveAsync(applicationId, order, actor)).Id;
}

using (var scope = provider.CreateScope())
{
    var stored = await scope.ServiceProvider.GetRequiredService<IBaseOrderRepository>().FindAsync(applicationId, orderId);
    // The loops below print forms, line items, payments and addresses from the group MapperOrder
    // builds from the stored entity.
    var group = await scope.ServiceProvider.GetRequiredService<IOrderGroupFactory>().MapperOrder(stored);
    Console.WriteLine($"Order {group.OrderNumber} '{group.Name}' for {group.CustomerName} ({group.Id})");
    foreach (var form in group.OrderFormEntities)
    {
        Console.WriteLine($"  Form {form.Name}: total {form.Total}");
        foreach (var item in form.LineItemEntities)
        {
            Console.WriteLine($"    Line item {item.ItemId} {item.ItemName} x{item.Quantity} at {item.PlacedPrice}");
        }
        foreach (var payment in form.PaymentEntities)
        {
            Console.WriteLine($"    Payment {payment.PaymentMethodName} {payment.Amount} ({payment.StatusEnumObj})");
        }
    }
    foreach (var address in group.AddressEntities)
    {
        Console.WriteLine($"  Address {address.Name}: {address.FirstName} {address.LastName}, {address.Line1}, {address.CountryCode}");
    }
}
