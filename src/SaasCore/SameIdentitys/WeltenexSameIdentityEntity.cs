using Abp.Domain.Entities;

namespace Mirero.SaasCore.SameIdentitys
{
    /// <summary>
    /// One outside login, SameProvider together with SameProviderKey; its accounts are
    /// WeltenexSameIdentityAccountEntity rows whose FId is this Id.
    /// </summary>
    public class WeltenexSameIdentityEntity : Entity<long>
    {
        public virtual string SameProvider { get; set; }
        public virtual string SameProviderKey { get; set; }
        /// <summary>
        /// The Id of the account row used last; 0 when unset.
        /// </summary>
        public virtual long LastAccont { get; set; }
    }
}
