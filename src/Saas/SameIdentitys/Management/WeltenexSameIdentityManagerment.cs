/*
 * Manages a group record that ties one external login (provider plus key) to several tenant user
 * accounts, and the account rows that point back to it through FId. Every method clears the tenant
 * filter with SetTenantId(null), so rows from all tenants are read and written, then saves within
 * the current unit of work. CreateAsync inserts the group first so its generated Id can be stamped
 * on each account, and UpdateAsync reconciles the stored accounts with the incoming list.
 * LastAccont holds the Id of one account row, which GetLastAccountAsync follows and
 * SetLastAccountAsync overwrites.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.UI;
using Mirero.SaasCore.SameIdentitys;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;
using System.Linq;

namespace Mirero.Saas.SameIdentitys.Management
{
    public class WeltenexSameIdentityManagerment : DomainService, IWeltenexSameIdentityManagerment,ISingletonDependency
    {
        /// <summary>
        /// Group rows, looked up by their own Id or by SameProvider and SameProviderKey.
        /// </summary>
        protected readonly IRepository<WeltenexSameIdentityEntity, long> _repository;
        /// <summary>
        /// Account rows, each linked to its group through FId.
        /// </summary>
        protected readonly IRepository<WeltenexSameIdentityAccountEntity, long> _entitiesRepository;
        public WeltenexSameIdentityManagerment(IRepository<WeltenexSameIdentityEntity, long> repository,IRepository<WeltenexSameIdentityAccountEntity,long> entitiesRepository)
        {
            _repository = repository;
            _entitiesRepository = entitiesRepository;
        }

        /// <summary>
        /// 创建并关联帐户
        /// </summary>
        public virtual async Task<WeltenexSameIdentityDo> CreateAsync(WeltenexSameIdentityDo sameIdentityDo)
        {

            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                var entity = ObjectMapper.Map<WeltenexSameIdentityEntity>(sameIdentityDo);
                // The insert must yield entity.Id before the loop, because each account copies it
                // into FId; mapping back also returns that Id on sameIdentityDo.
                await _repository.InsertAndGetIdAsync(entity);
                ObjectMapper.Map(entity, sameIdentityDo);

                // IdentityAccontEntities must not be null here, or the loop throws.
                foreach (var item in sameIdentityDo.IdentityAccontEntities)
                {
                    item.FId = entity.Id;
                    var entities = ObjectMapper.Map<WeltenexSameIdentityAccountEntity>(item);
                    await _entitiesRepository.InsertAndGetIdAsync(entities);
                    ObjectMapper.Map(entities, item);
                }

                await UnitOfWorkManager.Current.SaveChangesAsync();
                return sameIdentityDo;
            }
        }
        public virtual async Task<WeltenexSameIdentityDo> UpdateAsync(WeltenexSameIdentityDo sameIdentityDo)
        {
            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                // GetAsync throws when no group has this Id, so only existing groups can be
                // updated.
                var entity = await _repository.GetAsync(sameIdentityDo.Id);
                entity.LastAccont = sameIdentityDo.LastAccont;
                // Rows with TenantId 0 are not loaded, so the steps below neither update nor
                // delete them.
                var entities = await _entitiesRepository.GetAllListAsync(u => u.FId == entity.Id && u.TenantId != 0);

                foreach (var item in sameIdentityDo.IdentityAccontEntities)
                {
                    // Accounts are matched by the (TenantId, UserId) pair. For example, with
                    // stored (1,5) and (2,7) and incoming (2,7) and (3,9), only (3,9) is inserted
                    // here.
                    if (!entities.Any(u => u.TenantId == item.TenantId && u.UserId == item.UserId))
                    {
                        item.FId = entity.Id;
                        var newEntities = ObjectMapper.Map<WeltenexSameIdentityAccountEntity>(item);
                        await _entitiesRepository.InsertAndGetIdAsync(newEntities);
                        ObjectMapper.Map(newEntities, item);
                    }
                }

                // This loops over the rows loaded before the inserts, so new rows are not
                // revisited. In the example, (2,7) is updated and (1,5) is deleted.
                foreach (var item in entities)
                {
                    var sameDo = sameIdentityDo.IdentityAccontEntities
                        .FirstOrDefault(u => u.TenantId == item.TenantId && u.UserId == item.UserId);
                    if (sameDo != null)
                    {
                        sameDo.FId = entity.Id;
                        // Besides keeping the row's key, this hands the stored Id back to the
                        // caller on the returned DTO.
                        sameDo.Id = item.Id;
                        // Copies every mapped field from the incoming item onto the tracked row,
                        // which keeps its own Id.
                        ObjectMapper.Map(sameDo, item);
                    }
                    else
                    {
                        await _entitiesRepository.DeleteAsync(item);
                    }
                }
                await UnitOfWorkManager.Current.SaveChangesAsync();
                return sameIdentityDo;
            }
        }

        /// <summary>
        /// Removes the group and every account with its FId, including rows with TenantId 0, all in
        /// one save.
        /// </summary>
        public virtual async Task DeleteAsync(long id)
        {
            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                var entity = await _repository.GetAsync(id);
                var entities = await _entitiesRepository.GetAllListAsync(u => u.FId == entity.Id);
                await _repository.DeleteAsync(entity);
                foreach (var item in entities)
                {
                    await _entitiesRepository.DeleteAsync(item);
                }
                await UnitOfWorkManager.Current.SaveChangesAsync();
            }
        }
        /// <summary>
        /// Removes one account row by its own Id. A missing Id does nothing, and the group's
        /// LastAccont is left as it is.
        /// </summary>
        public virtual async Task DeleteSameIdentityAsync(long id)
        {
            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                var entity = await _entitiesRepository.FirstOrDefaultAsync(u => u.Id == id);
                if (entity != null)
                    await _entitiesRepository.DeleteAsync(entity);
                await UnitOfWorkManager.Current.SaveChangesAsync();
            }
        }




        /// <summary>
        /// Returns null when the user is in no group. Otherwise it loads the group of the first
        /// matching account row and fills in all of that group's accounts with a nonzero TenantId.
        /// </summary>
        public virtual async Task<WeltenexSameIdentityDo> GetSameIdentityAsync(int tenantId, long userId)
        {
            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                var entity = await _entitiesRepository.FirstOrDefaultAsync(u => u.TenantId == tenantId && u.UserId == userId);
                if (entity == null)
                    return null;

                var weltenexIdentityEntity = await _repository.GetAsync(entity.FId);
                var result = ObjectMapper.Map<WeltenexSameIdentityDo>(weltenexIdentityEntity);

                var accountEntities = await _entitiesRepository.GetAllListAsync(u => u.FId == weltenexIdentityEntity.Id && u.TenantId != 0);
                result.IdentityAccontEntities = ObjectMapper.Map<List<WeltenexSameIdentityAccountDo>>(accountEntities);
                return result;
            }
        }
        /// <summary>
        /// Returns null when no group matches the provider and key, or when LastAccont names no
        /// existing account row.
        /// </summary>
        public virtual async Task<WeltenexSameIdentityAccountDo> GetLastAccountAsync(string loginProvider, string providerKey)
        {
            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                var identityEntity = await _repository.FirstOrDefaultAsync(u => u.SameProvider == loginProvider && u.SameProviderKey==providerKey);
                if (identityEntity == null)
                    return null;

                // LastAccont is used as the primary key of an account row.
                var account = await _entitiesRepository.FirstOrDefaultAsync(identityEntity.LastAccont);
                if (account == null)
                    return null;

                return ObjectMapper.Map<WeltenexSameIdentityAccountDo>(account);
            }
        }

        /// <summary>
        /// Writes the account Id into the group without checking that the account belongs to it.
        /// </summary>
        public async Task SetLastAccountAsync(long id,long entitiesId)
        {
            using (UnitOfWorkManager.Current.SetTenantId(null))
            {
                var entity = await _repository.GetAsync(id);
                entity.LastAccont = entitiesId;
                await UnitOfWorkManager.Current.SaveChangesAsync();
            }
        }

    }
}
