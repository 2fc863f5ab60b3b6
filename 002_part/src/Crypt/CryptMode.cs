/*
 * Picks a CryptStream's direction: Crypt encodes on write, Decrypt decodes on read.
 */
namespace Crypt
{
    public enum CryptMode
    {
        Crypt,
        Decrypt
    }
}
