/*
 * Defines AutoMapper maps in both directions between the identity group DTO and its entity, and
 * between the account DTO and its entity, so the manager can convert either way.
 */
using AutoMapper;
using Mirero.SaasCore.SameIdentitys;

namespace Mirero.Saas.SameIdentitys.Management.Do
{
    public class WeltenexSameIdentityMapProfile : Profile
    {
        public WeltenexSameIdentityMapProfile()
        {
            CreateMap<WeltenexSameIdentityDo, WeltenexSameIdentityEntity>();
            CreateMap<WeltenexSameIdentityEntity, WeltenexSameIdentityDo>();

            CreateMap<WeltenexSameIdentityAccountEntity, WeltenexSameIdentityAccountDo>();
            CreateMap<WeltenexSameIdentityAccountDo, WeltenexSameIdentityAccountEntity>();
        }
    }
}
