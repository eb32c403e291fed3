/*
 * Pass-through coder for unencrypted links: Init and Deinit do nothing, and Encode and Decode
 * return the same array unchanged.
 */
namespace QuariRo.CML.Network.Cryptography
{
    public class CMLCryptoNone : ICMLCrypter
    {
        public void Init(byte[] key)
        {
            
        }

        public void Deinit()
        {
            
        }

        public byte[] Encode(byte[] input)
        {
            return input;
        }

        public byte[] Decode(byte[] input)
        {
            return input;
        }
    }
}
