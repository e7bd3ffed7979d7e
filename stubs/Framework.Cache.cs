// Stand-in for GALREVAN.Framework.Cache (not served). The module takes an ICacheService but calls
// none of its members, so the cache is not rebuilt: CacheService is a plain class for a host to register.
namespace GALREVAN.Framework.Cache
{
    public interface ICacheService
    {
    }

    public class CacheService : ICacheService
    {
    }
}
