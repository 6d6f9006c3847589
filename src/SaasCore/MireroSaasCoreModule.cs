using Abp.AutoMapper;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.MemoryDb;
using Abp.MemoryDb.Repositories;
using Abp.Modules;

namespace SaasCore
{
    /// <summary>
    /// Brings the object mapper and the data layer: every IRepository&lt;TEntity, TPrimaryKey&gt;
    /// is served by Abp.MemoryDb's in-memory store. A MemoryRepository numbers new rows itself, so
    /// each one is a singleton: two resolves of a repository must not hand out the same Id.
    /// </summary>
    [DependsOn(typeof(AbpAutoMapperModule), typeof(AbpMemoryDbModule))]
    public class MireroSaasCoreModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.Register(typeof(IRepository<,>), typeof(MemoryRepository<,>), DependencyLifeStyle.Singleton);
        }
    }
}
