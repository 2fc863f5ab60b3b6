/*
 * Provides the Base64-encoded App Store receipt lookup, which returns null.
 */
namespace Plugins
{
    public static class IOSNSBundle
    {
        public static string GetBase64EncodedAppStoreReceipt()
        {
            return null;
        }
    }
}
