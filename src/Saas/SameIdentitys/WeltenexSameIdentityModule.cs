/*
 * Module setup that depends on the core module, registers this assembly's classes with the IoC
 * container by convention (so the manager, marked ISingletonDependency, resolves as a singleton),
 * and adds its AutoMapper profiles.
 */
using Abp.AutoMapper;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Mirero.Saas.SameIdentitys.Management.Do;
using SaasCore;

namespace Mirero.Saas.SameIdentitys
{
    [DependsOn(typeof(MireroSaasCoreModule))]
    public class WeltenexSameIdentityModule : AbpModule
    {
        public override void Initialize()
        {
            var thisAssembly = typeof(WeltenexSameIdentityModule).GetAssembly();
            IocManager.RegisterAssemblyByConvention(thisAssembly);

            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg =>
            {
                // Loads every AutoMapper Profile in this assembly, including
                // WeltenexSameIdentityMapProfile.
                cfg.AddMaps(thisAssembly);
            });
        }
    }
}
