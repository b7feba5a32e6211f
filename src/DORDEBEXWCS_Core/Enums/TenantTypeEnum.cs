/*
 * Tenant storage modes: a shared database (0) or a separate database (1).
 */
using System.ComponentModel;

namespace DORDEBEXWCS_Core.Enums
{
    public enum TenantTypeEnum
    {
        [Description("共享数据库")]
        Shared = 0,
        [Description("单独数据库")]
        Separate = 1
    }
}
