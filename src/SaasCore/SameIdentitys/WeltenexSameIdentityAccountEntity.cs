using Abp.Domain.Entities;

namespace Mirero.SaasCore.SameIdentitys
{
    /// <summary>
    /// A user account of one tenant linked to a WeltenexSameIdentityEntity through FId.
    /// </summary>
    public class WeltenexSameIdentityAccountEntity : Entity<long>, IMustHaveTenant
    {
        public virtual WeltenexSameIdentityEntity WeltenexSameIdentity { get; set; }
        public virtual long FId { get; set; }
        public virtual int TenantId { get; set; }
        public virtual string TenantName { get; set; }
        public virtual long UserId { get; set; }
        public virtual string UserName { get; set; }
    }
}
