/*
 * Integration tests that run the manager on the ABP test base. Every manager call goes through
 * CallAsync, which gives it its own unit of work and a freshly resolved manager. Links are built
 * by CreateLinkAsync, always with provider "Provider". The outcomes are checked against rows read
 * straight from the repository through StoredAccounts. Tenant 0 rows appear in several tests: they
 * are expected to be stored, left out of GetSameIdentity results, and kept by Update.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.TestBase;
using Mirero.Saas.SameIdentitys;
using Mirero.Saas.SameIdentitys.Management;
using Mirero.SaasCore.SameIdentitys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Mirero.Saas.Tests
{
    /// <summary>
    /// The test module adds nothing of its own; it pairs the feature module with AbpTestBaseModule
    /// so the container is built.
    /// </summary>
    [DependsOn(typeof(WeltenexSameIdentityModule), typeof(AbpTestBaseModule))]
    public class WeltenexSameIdentityTestModule : AbpModule
    {
    }

    public class WeltenexSameIdentityManagermentTests : AbpIntegratedTestBase<WeltenexSameIdentityTestModule>
    {
        [Fact]
        public async Task Create_stores_the_identity_and_its_accounts_with_new_ids()
        {
            var link = await CreateLinkAsync("a", (1, 10), (2, 20));
            // A second link is created so the test can check that Ids stay distinct across links,
            // giving three account rows in total.
            var other = await CreateLinkAsync("b", (1, 30));

            Assert.NotEqual(0, link.Id);
            Assert.NotEqual(link.Id, other.Id);
            Assert.All(link.IdentityAccontEntities, a => Assert.Equal(link.Id, a.FId));
            Assert.Equal(3, StoredAccounts().Select(a => a.Id).Distinct().Count());
            // This expects StoredAccounts to return rows in insertion order: two for link, then
            // one for other.
            Assert.Equal(new[] { link.Id, link.Id, other.Id }, StoredAccounts().Select(a => a.FId));
        }

        [Fact]
        public async Task GetSameIdentity_finds_the_link_of_a_tenant_user_without_tenant_0_rows()
        {
            var link = await CreateLinkAsync("a", (1, 10), (2, 20), (0, 10));

            var found = await CallAsync(m => m.GetSameIdentityAsync(2, 20));

            Assert.Equal(link.Id, found.Id);
            Assert.Equal("a", found.SameProviderKey);
            Assert.Equal(new[] { 1, 2 }, found.IdentityAccontEntities.Select(a => a.TenantId));
            Assert.Null(await CallAsync(m => m.GetSameIdentityAsync(3, 30)));
        }

        [Fact]
        public async Task Update_adds_new_accounts_copies_matched_ones_deletes_missing_ones_and_keeps_tenant_0_rows()
        {
            var link = await CreateLinkAsync("a", (1, 10), (2, 20), (0, 40));
            var first = link.IdentityAccontEntities[0];
            // Matched by tenant and user alone; it carries no Id.
            var kept = new WeltenexSameIdentityAccountDo { TenantId = 1, UserId = 10, UserName = "renamed" };
            var added = new WeltenexSameIdentityAccountDo { TenantId = 3, UserId = 30 };
            link.IdentityAccontEntities = new List<WeltenexSameIdentityAccountDo> { kept, added };
            link.LastAccont = first.Id;

            await CallAsync(m => m.UpdateAsync(link));

            var stored = StoredAccounts();
            Assert.Equal(new[] { 1, 0, 3 }, stored.Select(a => a.TenantId));
            Assert.Equal("renamed", stored[0].UserName);
            Assert.Equal(first.Id, stored[0].Id);
            Assert.Equal(link.Id, stored[2].FId);
            Assert.Equal(stored[2].Id, added.Id);
            Assert.Equal(kept.Id, (await CallAsync(m => m.GetSameIdentityAsync(1, 10))).LastAccont);
        }

        [Fact]
        public async Task Delete_removes_the_identity_and_all_its_accounts_only()
        {
            // The tenant 0 row is included to check that it is deleted together with its identity.
            var link = await CreateLinkAsync("a", (1, 10), (0, 10));
            var other = await CreateLinkAsync("b", (2, 20));

            await CallAsync(m => m.DeleteAsync(link.Id));

            Assert.Equal(new[] { other.Id }, Resolve<IRepository<WeltenexSameIdentityEntity, long>>().GetAllList().Select(e => e.Id));
            Assert.Equal(new[] { other.Id }, StoredAccounts().Select(a => a.FId));
        }

        [Fact]
        public async Task DeleteSameIdentity_removes_one_account_and_ignores_an_unknown_id()
        {
            var link = await CreateLinkAsync("a", (1, 10), (2, 20));

            await CallAsync(m => m.DeleteSameIdentityAsync(link.IdentityAccontEntities[0].Id));
            // 999 is meant as an Id with no row behind it, and the call must complete without
            // throwing.
            await CallAsync(m => m.DeleteSameIdentityAsync(999));

            Assert.Equal(new[] { 2 }, StoredAccounts().Select(a => a.TenantId));
        }

        [Fact]
        public async Task SetLastAccount_stores_the_account_id()
        {
            var link = await CreateLinkAsync("a", (1, 10), (2, 20));

            await CallAsync(m => m.SetLastAccountAsync(link.Id, link.IdentityAccontEntities[1].Id));

            // The value is read back through the other account (1,10), which shows that LastAccont
            // belongs to the identity.
            Assert.Equal(link.IdentityAccontEntities[1].Id, (await CallAsync(m => m.GetSameIdentityAsync(1, 10))).LastAccont);
        }

        [Fact]
        public async Task GetLastAccount_returns_the_last_account_or_null_when_unknown_unset_or_deleted()
        {
            var link = await CreateLinkAsync("a", (1, 10), (2, 20));
            var last = link.IdentityAccontEntities[1];

            Assert.Null(await CallAsync(m => m.GetLastAccountAsync("Provider", "unknown")));
            // The link exists but LastAccont was never set, so the result is expected to be null.
            Assert.Null(await CallAsync(m => m.GetLastAccountAsync("Provider", "a")));

            await CallAsync(m => m.SetLastAccountAsync(link.Id, last.Id));
            Assert.Equal(20, (await CallAsync(m => m.GetLastAccountAsync("Provider", "a"))).UserId);

            await CallAsync(m => m.DeleteSameIdentityAsync(last.Id));
            // After its row is deleted, the lookup must return null, whatever LastAccont still
            // holds.
            Assert.Null(await CallAsync(m => m.GetLastAccountAsync("Provider", "a")));
        }

        /// <summary>
        /// Runs one call in a unit of work of its own on a freshly resolved manager, as a host does
        /// for each request.
        /// </summary>
        private async Task<T> CallAsync<T>(Func<IWeltenexSameIdentityManagerment, Task<T>> call)
        {
            // The result is returned only after CompleteAsync, so each call's changes are
            // committed before the next call reads them.
            using (var uow = Resolve<IUnitOfWorkManager>().Begin())
            {
                var result = await call(Resolve<IWeltenexSameIdentityManagerment>());
                await uow.CompleteAsync();
                return result;
            }
        }

        private Task CallAsync(Func<IWeltenexSameIdentityManagerment, Task> call)
        {
            // The generic overload is reused by returning a throwaway true.
            return CallAsync(async m =>
            {
                await call(m);
                return true;
            });
        }

        private Task<WeltenexSameIdentityDo> CreateLinkAsync(string key, params (int TenantId, long UserId)[] accounts)
        {
            // Each account gets only a tenant and a user, so its names stay null.
            return CallAsync(m => m.CreateAsync(new WeltenexSameIdentityDo
            {
                SameProvider = "Provider",
                SameProviderKey = key,
                IdentityAccontEntities = accounts
                    .Select(a => new WeltenexSameIdentityAccountDo { TenantId = a.TenantId, UserId = a.UserId })
                    .ToList()
            }));
        }

        private List<WeltenexSameIdentityAccountEntity> StoredAccounts()
        {
            // Rows are read straight from the repository, bypassing the manager, so tests see
            // tenant 0 rows too.
            return Resolve<IRepository<WeltenexSameIdentityAccountEntity, long>>().GetAllList();
        }
    }
}
