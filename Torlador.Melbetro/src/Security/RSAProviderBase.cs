/*
 * Base for the RSA key providers, with a byte-by-byte array equality check that returns false as
 * soon as the lengths or any byte differ.
 */
namespace Torlador.Melbetro.Security
{
    public class RSAProviderBase
    {
        protected bool CompareBytearrays(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            int i = 0;
            foreach (byte c in a)
            {
                if (c != b[i]) return false;
                i++;
            }
            return true;
        }
    }
}
