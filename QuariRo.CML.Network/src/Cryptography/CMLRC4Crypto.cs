/*
 * Implements the RC4 stream cipher behind ICMLCrypter. CMLCryptoRC4 builds an engine on Init and
 * sends both Encode and Decode to the same Process call, because RC4 encrypts and decrypts with
 * the same keystream XOR. Engine state persists between calls, so one instance must see its bytes
 * in stream order.
 */
using System;
using System.Linq;

namespace QuariRo.CML.Network.Cryptography
{
    public class CMLCryptoRC4 : ICMLCrypter
    {
        private RC4 m_engine;

        public void Init(byte[] key)
        {
            m_engine = new RC4(key);
        }

        public void Deinit()
        {
            m_engine = null;
        }

        public byte[] Encode(byte[] input)
        {
            return GetEngine().Process(input);
        }

        public byte[] Decode(byte[] input)
        {
            return GetEngine().Process(input);
        }

        /// <summary>
        /// Calling Encode or Decode before Init, or after Deinit, throws InvalidOperationException.
        /// </summary>
        private RC4 GetEngine()
        {
            if (m_engine == null)
                throw new InvalidOperationException("The cipher has not been initialized.");
            return m_engine;
        }
    }

    internal class RC4
    {
        private readonly byte[] m_s;
        private long m_x;
        private long m_y;

        /// <summary>
        /// Key scheduling permutes the table 0..255, reusing the key cyclically; a 20-byte key is
        /// cycled 12.8 times over the 256 steps. The key must be non-empty, or i%key.Length throws.
        /// </summary>
        public RC4(byte[] key)
        {
            m_s = Enumerable.Range(0, 256).Select(z => (byte)z).ToArray();

            long j = 0;

            for (long i = 0; i < 256; i++)
            {
                j = (j + key[i%key.Length] + m_s[i])&255;
                byte tmp = m_s[i];
                m_s[i] = m_s[j];
                m_s[j] = tmp;
            }
        }

        /// <summary>
        /// i and j resume from the previous call, so processing [a,b] at once matches processing
        /// [a] then [b]. The output is a new array of equal length.
        /// </summary>
        public byte[] Process(byte[] input)
        {
            var output = new byte[input.Length];
            long i = m_x;
            long j = m_y;

            for (int n = 0; n < input.Length; n++)
            {
                // &255 keeps indices in 0..255, the same as modulo 256.
                i = (i + 1)&255;
                j = (j + m_s[i])&255;
                byte tmp = m_s[i];
                m_s[i] = m_s[j];
                m_s[j] = tmp;
                output[n] = (byte)(input[n] ^ m_s[(m_s[i] + m_s[j])&255]);
            }

            m_x = i;
            m_y = j;
            return output;
        }
    }
}
