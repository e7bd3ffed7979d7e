/*
 * Runs the order repository through a TestHost and checks its upsert keys, lookups, filtering,
 * paging, sorting, patching and deleting, plus the raw T-SQL that BuildSearchQuery builds for
 * metadata filters. host.SaveOrder stores an order and returns it with its id; each test starts a
 * new host and seeds only the orders it checks.
 */
using System.Text.RegularExpressions;
using GALREVAN.Metadata.Models;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseOrder.Tests
{
    public class OrderRepositoryTests
    {
        [Fact]
        public async Task SaveAsync_UpdatesByNumberThenById_AndFindsByBoth()
        {
            using var host = new TestHost();
            var created = await host.SaveOrder(new BaseOrderEntity { OrderNumber = "SO-1", Name = "First" });
            // Same OrderNumber and no id, so this save updates the first order instead of adding
            // one.
            var byNumber = await host.SaveOrder(new BaseOrderEntity { OrderNumber = "SO-1", Name = "Second" });
            // With the id given, the save updates that order and changes its number to SO-2.
            var byId = await host.SaveOrder(new BaseOrderEntity { Id = created.Id, OrderNumber = "SO-2", Name = "Third" });

            Assert.NotEqual(Guid.Empty, created.Id);
            Assert.Equal(created.Id, byNumber.Id);
            Assert.Equal(created.Id, byId.Id);
            var found = await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(host.AppId, created.Id));
            Assert.Equal("Third", found.Name);
            Assert.Equal(created.Id, (await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(host.AppId, "SO-2"))).Id);
            // Another application id finds nothing: lookups are scoped to the application.
            Assert.Null(await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(Guid.NewGuid(), created.Id)));
            var page = await host.Run<IBaseOrderRepository, Pagination<BaseOrderEntity>>(r => r.GetAllAsync(host.AppId, new BaseOrderQueryModel()));
            // Three saves left one order.
            Assert.Equal(1, page.TotalRecords);
        }

        [Fact]
        public async Task GetAllAsync_FiltersPagesAndSortsDescending_AndIdsFollowTheSamePage()
        {
            using var host = new TestHost();
            foreach (var (name, type) in new[] { ("Alpha", "Sale"), ("Gamma", "Sale"), ("Delta", "Return"), ("Beta", "Sale") })
            {
                await host.SaveOrder(new BaseOrderEntity { Name = name, Type = type });
            }

            // Three orders have Type Sale; sorted by name descending they run Gamma, Beta, Alpha,
            // so page 1 of size 2 holds Gamma and Beta and page 2 holds Alpha.
            var first = await host.Run<IBaseOrderRepository, Pagination<BaseOrderEntity>>(r => r.GetAllAsync(host.AppId,
                new BaseOrderQueryModel { Type = "Sale", Sort = "-Name", PageSize = 2 }));
            var second = await host.Run<IBaseOrderRepository, Pagination<BaseOrderEntity>>(r => r.GetAllAsync(host.AppId,
                new BaseOrderQueryModel { Type = "Sale", Sort = "-Name", PageSize = 2, CurrentPage = 2 }));
            // The id query with the same filter, sort and page returns the ids of the page-1
            // orders in the same order.
            var ids = await host.Run<IBaseOrderRepository, Pagination<Guid>>(r => r.GetAllOrderIdsAsync(host.AppId,
                new BaseOrderQueryModel { Type = "Sale", Sort = "-Name", PageSize = 2 }));

            Assert.Equal(3, first.TotalRecords);
            Assert.Equal(new[] { "Gamma", "Beta" }, first.Content.Select(x => x.Name));
            Assert.Equal(new[] { "Alpha" }, second.Content.Select(x => x.Name));
            Assert.Equal(3, ids.TotalRecords);
            Assert.Equal(first.Content.Select(x => x.Id), ids.Content);

            // With no sort, the first row is Beta, the last order saved, the same row a
            // -LastModifiedOnDate sort puts first.
            var latest = await host.Run<IBaseOrderRepository, Pagination<BaseOrderEntity>>(r => r.GetAllAsync(host.AppId, new BaseOrderQueryModel { PageSize = 1 }));
            var latestIds = await host.Run<IBaseOrderRepository, Pagination<Guid>>(r => r.GetAllOrderIdsAsync(host.AppId,
                new BaseOrderQueryModel { Sort = "-LastModifiedOnDate", PageSize = 1 }));
            Assert.Equal("Beta", Assert.Single(latest.Content).Name);
            Assert.Equal(latest.Content.Single().Id, Assert.Single(latestIds.Content));
        }

        [Fact]
        public async Task GetAllAsync_TextTermsAreOred_CustomerIsCaseInsensitive_AndDateBoundsCoverWholeDays()
        {
            using var host = new TestHost();
            // CreatedOnDate is set by the test so the date bounds below have fixed values to work
            // on.
            await host.SaveOrder(new BaseOrderEntity { Name = "Alpha", CustomerId = "C-1", CreatedOnDate = new DateTime(2026, 1, 10, 8, 0, 0) });
            await host.SaveOrder(new BaseOrderEntity { Name = "Beta", CustomerId = "C-2", CreatedOnDate = new DateTime(2026, 1, 11, 12, 0, 0) });
            await host.SaveOrder(new BaseOrderEntity { Name = "Gamma", CustomerId = "C-1", CreatedOnDate = new DateTime(2026, 1, 12, 9, 0, 0) });

            async Task<IEnumerable<string>> Names(BaseOrderQueryModel query) =>
                (await host.Run<IBaseOrderRepository, Pagination<BaseOrderEntity>>(r => r.GetAllAsync(host.AppId, query))).Content.Select(x => x.Name).OrderBy(x => x);

            // Each term matches part of a name, and a row matching any term is kept.
            Assert.Equal(new[] { "Alpha", "Beta" }, await Names(new BaseOrderQueryModel { ListTextSearch = new List<string> { "lph", "eta" } }));
            // Lower-case c-1 still matches CustomerId C-1.
            Assert.Equal(new[] { "Alpha", "Gamma" }, await Names(new BaseOrderQueryModel { CustomerId = "c-1" }));
            // From 18:00 and To 00:00 on 11 January would both exclude Beta's 12:00 if taken as
            // times; Beta is returned, so From counts from the start of its day and To covers its
            // whole day.
            Assert.Equal(new[] { "Beta" }, await Names(new BaseOrderQueryModel
            {
                CreateOnDateFrom = new DateTime(2026, 1, 11, 18, 0, 0),
                CreateOnDateTo = new DateTime(2026, 1, 11, 0, 0, 0)
            }));
        }

        [Fact]
        public async Task BuildSearchQuery_BuildsParameterisedTSqlOverMetadata_JoiningQueriesWithAnd()
        {
            using var host = new TestHost();
            var query = new BaseOrderQueryModel
            {
                MetaDataQueries = new List<MetadataFilterQuery>
                {
                    new MetadataFilterQuery
                    {
                        // AND is expressed through the count check: the three filters are ORed
                        // inside one COUNT and the count must reach the filter total, "3".
                        LinkCombineOperators = "AND",
                        Filters = new List<MetadataFilter>
                        {
                            Filter("Delivery", "date", "ge", "2026-01-01"),
                            Filter("Weight", "NUMBER", "LT", "10"),
                            Filter("Color", "Text", "EQ", "red")
                        }
                    },
                    new MetadataFilterQuery { LinkCombineOperators = "OR", Filters = new List<MetadataFilter> { Filter("Channel", "TEXT", "NQE", "web"), Filter("Tags", "LIST", "EQ", "gift") } }
                }
            };

            // BuildSearchQuery is reached through the concrete BaseOrderRepository;
            // Task.FromResult only fits the synchronous result to Run.
            var raw = await host.Run<IBaseOrderRepository, RawSQLModel>(r => Task.FromResult(((BaseOrderRepository)r).BuildSearchQuery(query)));
            // Whitespace runs are folded to single spaces so the asserted fragments do not depend
            // on the layout of the SQL text.
            var sql = Regex.Replace(raw.SqlClause, @"\s+", " ");
            var parameters = raw.Parameters.ToDictionary(x => x.ParameterName, x => x.Value);

            Assert.StartsWith("SELECT * from dbo.BaseOrders bo where (SELECT COUNT(*) from OPENJSON(Metadata)", sql);
            // Parameter names carry query, filter and compare indexes; date and number values go
            // through TRY_CONVERT to datetime and int, and ge, LT and EQ become >=, < and =,
            // whatever their case.
            Assert.Contains("( ( ( FieldName = @FieldName_0_0_0 and TRY_CONVERT(datetime,FieldValues) >= @FieldValue_0_0_0 ) ) OR ( FieldName = @FieldName_0_1_0 and TRY_CONVERT(int,FieldValues) < @FieldValue_0_1_0 ) ) OR ( FieldName = @FieldName_0_2_0 and FieldValues = @FieldValue_0_2_0 )", sql);
            // Separate metadata queries are joined with AND.
            Assert.Contains(") >= @GroupCheck_0 AND (SELECT COUNT(*)", sql);
            Assert.Contains("FieldValues <> @FieldValue_1_0_0 ) ) OR ", sql);
            // A LIST compare becomes LIKE, and its value parameter is named with no underscores.
            Assert.EndsWith("FieldValues LIKE @FieldValue110 ) ) >= @GroupCheck_1", sql);
            // The LIST value is wrapped in % signs to match anywhere in the stored text.
            Assert.Equal("%gift%", parameters["@FieldValue110"]);
            // Values are bound as typed parameters: the date string as a DateTime and the number
            // as an int.
            Assert.Equal(new DateTime(2026, 1, 1), parameters["@FieldValue_0_0_0"]);
            Assert.Equal(10, parameters["@FieldValue_0_1_0"]);
            Assert.Equal("Color", parameters["@FieldName_0_2_0"]);
            // Group checks are bound as strings: 3 for the AND query with three filters, 1 for the
            // OR query.
            Assert.Equal("3", parameters["@GroupCheck_0"]);
            Assert.Equal("1", parameters["@GroupCheck_1"]);
        }

        /// <summary>
        /// Builds a filter on one field with a single compare.
        /// </summary>
        private static MetadataFilter Filter(string field, string dataType, string fieldOperator, string value) => new MetadataFilter
        {
            FieldName = field,
            Compare = new List<MetadataFilterCompare> { new MetadataFilterCompare { DataType = dataType, FieldOperator = fieldOperator, FieldValues = value } }
        };

        [Fact]
        public async Task PatchUpdateAsync_CreatesAFindableOrder_ThenKeepsWhatThePatchLeavesNull()
        {
            using var host = new TestHost();
            // With no Id the patch creates an order.
            var created = await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.PatchUpdateAsync(host.AppId,
                new OrderPatchRequestModel { Type = "Sale", Name = "New", DisplayName = "Shown" }, host.ActorId));
            // Patching by Id with only Name leaves DisplayName and Type as they were.
            var renamed = await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.PatchUpdateAsync(host.AppId,
                new OrderPatchRequestModel { Id = created.Id, Name = "Renamed" }, host.ActorId));
            Assert.Equal((DateTimeKind.Utc, DateTimeKind.Utc), (created.CreatedOnDate.Value.Kind, renamed.LastModifiedOnDate.Value.Kind));

            var found = await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(host.AppId, created.Id));
            Assert.Equal("Renamed", found.Name);
            Assert.Equal("Shown", found.DisplayName);
            Assert.Equal("Sale", found.Type);
        }

        [Fact]
        public async Task DeleteAsync_RemovesTheOrder()
        {
            using var host = new TestHost();
            var order = await host.SaveOrder(new BaseOrderEntity { Name = "Gone" });

            // DeleteAsync returns the removed order.
            var deleted = await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.DeleteAsync(host.AppId, order.Id, host.ActorId));

            Assert.Equal(order.Id, deleted.Id);
            Assert.Null(await host.Run<IBaseOrderRepository, BaseOrderEntity>(r => r.FindAsync(host.AppId, order.Id)));
        }
    }
}
