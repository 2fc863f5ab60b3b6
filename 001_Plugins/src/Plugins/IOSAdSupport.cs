/*
 * Supplies the IDFA string through a lazily filled static cache.
 */
namespace Plugins
{
    public static class IOSAdSupport
    {
        public static string IDFA
        {
            get
            {
                // A null result is not cached, so GetIDFA runs again on the next read.
                return idfa ?? (idfa = GetIDFA());
            }
        }

        private static string GetIDFA()
        {
            return null;
        }

        private static string idfa = null;
    }
}
