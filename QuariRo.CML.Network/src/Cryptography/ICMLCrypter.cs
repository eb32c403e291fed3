/*
 * Declares the cipher choices and the coder contract CMLDevice uses for each traffic direction.
 */
namespace QuariRo.CML.Network.Cryptography
{
    public enum CMLEncryptionAlgorythm
    {
        None = 0,
        /// <summary>
        /// Implicitly 1; CMLDevice treats any value above None as encrypted.
        /// </summary>
        RC4
    }

    public interface ICMLCrypter
    {
        void Init(byte[] key);
        void Deinit();
        byte[] Encode(byte[] input);
        byte[] Decode(byte[] input);
    }
}
