/*
 * Contract for the identity group manager: create, update and delete a group with its accounts,
 * delete one account, look up a user's group, and read or set the group's last-used account by
 * provider and key.
 */
using Mirero.SaasCore.SameIdentitys;
using System.Threading.Tasks;

namespace Mirero.Saas.SameIdentitys.Management
{
    public interface IWeltenexSameIdentityManagerment
    {
        Task DeleteSameIdentityAsync(long id);
        Task<WeltenexSameIdentityDo> CreateAsync(WeltenexSameIdentityDo sameIdentityDo);
        Task<WeltenexSameIdentityDo> UpdateAsync(WeltenexSameIdentityDo sameIdentityDo);
        Task DeleteAsync(long id);

        Task<WeltenexSameIdentityDo> GetSameIdentityAsync(int tenantId, long userId);
        Task<WeltenexSameIdentityAccountDo> GetLastAccountAsync(string loginProvider,string providerKey);


        Task SetLastAccountAsync(long id,long entitiesId);
    }
}
