/*
 * Makes 20 random bytes, none of them zero, from the cryptographic random number generator.
 */
using System.IO.Compression;
using Android.Util;

namespace ruff.droid.Classes
{
    class Helper_Security
    {
        static byte[] getSalt()
        {
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            var bytes = new byte[20];

            rng.GetNonZeroBytes(bytes);

            return bytes;
        }
    }
}
