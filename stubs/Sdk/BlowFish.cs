// Stand-in for BlowFishCS: Blowfish in ECB mode with the key given as a hex string, PKCS7 padding, done by
// BouncyCastle.
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowFishCS
{
    public class BlowFish
    {
        readonly byte[] key;

        public BlowFish(string hexKey)
        {
            key = Convert.FromHexString(hexKey);
        }

        public byte[] Encrypt_ECB(byte[] data) => Run(true, data);
        public byte[] Decrypt_ECB(byte[] data) => Run(false, data);

        byte[] Run(bool encrypt, byte[] data)
        {
            var cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(key));
            return cipher.DoFinal(data);
        }
    }
}
