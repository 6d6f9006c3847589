/*
 * Transfer object for one tenant user account in an identity group; FId holds the owning group's
 * Id, and TenantId with UserId identify the account.
 */
using Abp.Application.Services.Dto;

namespace Mirero.SaasCore.SameIdentitys
{
    public class WeltenexSameIdentityAccountDo : EntityDto<long>
    {
        public virtual WeltenexSameIdentityEntity WeltenexSameIdentity { get; set; }
        public virtual long FId { get; set; }
        public virtual int TenantId { get; set; }
        public virtual string TenantName { get; set; }
        public virtual long UserId { get; set; }
        public virtual string UserName { get; set; }
    }
}
