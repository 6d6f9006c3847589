/*
 * Boots the module through AbpBootstrapper, resolves the manager and the unit-of-work manager from
 * its container, and runs everything else inside one unit of work. Inside it the program creates a
 * link between one provider key and two tenant accounts, looks the link up again by tenant 1 and
 * user 10, and prints it with its accounts.
 */
using Abp;
using Abp.Domain.Uow;
using Mirero.Saas.SameIdentitys;
using Mirero.Saas.SameIdentitys.Management;
using Mirero.SaasCore.SameIdentitys;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mirero.Saas.Example
{
    /// <summary>
    /// The shortest host: boots the module, links one login to two accounts and reads it back.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            using (var bootstrapper = AbpBootstrapper.Create<WeltenexSameIdentityModule>())
            {
                // Initialize loads the modules and registers their services, so it must run before
                // either Resolve call.
                bootstrapper.Initialize();
                var manager = bootstrapper.IocManager.Resolve<IWeltenexSameIdentityManagerment>();
                var unitOfWorkManager = bootstrapper.IocManager.Resolve<IUnitOfWorkManager>();

                // The create call and the read both happen inside this one unit of work. An
                // exception thrown before CompleteAsync leaves the unit of work uncompleted.
                using (var uow = unitOfWorkManager.Begin())
                {
                    await manager.CreateAsync(new WeltenexSameIdentityDo
                    {
                        SameProvider = "Example",
                        SameProviderKey = "key-1",
                        IdentityAccontEntities = new List<WeltenexSameIdentityAccountDo>
                        {
                            new WeltenexSameIdentityAccountDo { TenantId = 1, TenantName = "tenant1", UserId = 10, UserName = "alice" },
                            new WeltenexSameIdentityAccountDo { TenantId = 2, TenantName = "tenant2", UserId = 20, UserName = "alice2" }
                        }
                    });

                    // Tenant 1 with user 10 is alice's account created just above, so this lookup
                    // targets the link that was just made.
                    var link = await manager.GetSameIdentityAsync(1, 10);
                    // Nothing here sets LastAccont, so the printed value is whatever the created
                    // link carries by default.
                    Console.WriteLine($"Identity {link.Id}: {link.SameProvider}/{link.SameProviderKey}, LastAccont {link.LastAccont}");
                    foreach (var account in link.IdentityAccontEntities)
                    {
                        Console.WriteLine($"  Account {account.Id} (FId {account.FId}): tenant {account.TenantId} {account.TenantName}, user {account.UserId} {account.UserName}");
                    }
                    await uow.CompleteAsync();
                }
            }
        }
    }
}
