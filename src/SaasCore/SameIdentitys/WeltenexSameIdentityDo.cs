/*
 * Transfer object for an identity group: the external provider and key, its account list, and
 * LastAccont, the Id of the last-used account row.
 */
using Abp.Application.Services.Dto;
using System.Collections.Generic;

namespace Mirero.SaasCore.SameIdentitys
{
    public class WeltenexSameIdentityDo: EntityDto<long>
    {
        public virtual List<WeltenexSameIdentityAccountDo> IdentityAccontEntities { get; set; }
        public virtual string SameProvider { get; set; }
        public virtual string SameProviderKey { get; set; }
        public virtual long LastAccont { get; set; }
    }
}
