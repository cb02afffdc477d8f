/*
 * Keeps int, long and float values in memory only as DES ciphertext, encrypting them on
 * construction and decrypting them on each implicit conversion back to the plain type. The three
 * wrapper types share one static key and one DES provider in the base class. The key is drawn on
 * first use and kept for the life of the process, so ciphertext from one run cannot be read in
 * another. Each implicit conversion from a plain value allocates a new wrapper and a new encrypted
 * buffer.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Calvirix
{
    /// <summary>
    /// 加密数值基类
    /// </summary>
    public class SecValue
    {
        private const int KeyLength = 8;

        /// <summary>
        /// 加密秘钥
        /// </summary>
        private static byte[] __key = null;
        /// <summary>
        /// Shared by every wrapper; each call below builds a fresh encryptor or decryptor from it.
        /// </summary>
        private static DESCryptoServiceProvider _provider = new DESCryptoServiceProvider();
        private static RandomNumberGenerator _random = RandomNumberGenerator.Create();
        /// <summary>
        /// Created on first access, so whichever comes first, an encryption or a read of keyStr,
        /// fixes the key for the rest of the process.
        /// </summary>
        private static byte[] _key
        {
            get
            {
                if (__key == null)
                {
                    __key = RandomKey();
                }
                return __key;
            }
        }
        public static string keyStr
        {
            get
            {
                ASCIIEncoding ascii = new ASCIIEncoding();
                // Every key byte is a letter, so the ASCII decode yields an eight-letter string
                // with no bytes lost.
                return ascii.GetString(_key);
            }
        }

        // 随机秘钥 8大小 ASC II码控制在 65-122
        // 65 - 90 大写A-Z  97 - 122 小写a-z
        private static byte[] RandomKey()
        {
            byte[] key = new byte[KeyLength];
            byte[] buffer = new byte[1];
            for (int i = 0; i < KeyLength; i++)
            {
                int r;
                do
                {
                    _random.GetBytes(buffer);
                    r = buffer[0];
                } while (r >= 208);
                r %= 52;
                // Example: a byte of 130 gives 130 % 52 = 26, which takes the lowercase branch as
                // 97 + 0, the letter a.
                if (r < 26)
                {
                    key[i] = (byte)(65 + r);
                }
                else
                {
                    key[i] = (byte)(97 + r - 26);
                }
            }
            return key;
        }

        protected static byte[] DesEncrypt(byte[] data)
        {
            // The key also serves as the IV; with default PKCS7 padding a 4-byte int or float
            // becomes 8 bytes of ciphertext and an 8-byte long becomes 16.
            return _provider.CreateEncryptor(_key, _key).TransformFinalBlock(data, 0, data.Length);
        }
        protected static byte[] DesDecrypt(byte[] data)
        {
            // Only reverses DesEncrypt under the same process key, removing the padding to give
            // back the original bytes.
            return _provider.CreateDecryptor(_key, _key).TransformFinalBlock(data, 0, data.Length);
        }
    }

    public class SecInt : SecValue
    {
        private byte[] _value;

        public SecInt(int val)
        {
            _value = DesEncrypt(BitConverter.GetBytes(val));
        }

        public string valueStr
        {
            // Shows the ciphertext as dash-separated hex, never the plain value.
            get { return BitConverter.ToString(_value); }
        }

        public static implicit operator SecInt(int val)
        {
            return new SecInt(val);
        }
        public static implicit operator int(SecInt secInt)
        {
            // A null wrapper reads as zero instead of throwing.
            if (secInt == null) { return 0; }
            return BitConverter.ToInt32(DesDecrypt(secInt._value), 0);
        }
    }

    public class SecLong : SecValue
    {
        private byte[] _value;

        public SecLong(long val)
        {
            _value = DesEncrypt(BitConverter.GetBytes(val));
        }

        public string valueStr
        {
            get { return BitConverter.ToString(_value); }
        }

        public static implicit operator SecLong(long val)
        {
            return new SecLong(val);
        }
        public static implicit operator long(SecLong secLong)
        {
            if (secLong == null) { return 0; }
            return BitConverter.ToInt64(DesDecrypt(secLong._value), 0);
        }
    }

    public class SecFloat : SecValue
    {
        private byte[] _value;

        public SecFloat(float val)
        {
            _value = DesEncrypt(BitConverter.GetBytes(val));
        }

        public string valueStr
        {
            get { return BitConverter.ToString(_value); }
        }

        public static implicit operator SecFloat(float val)
        {
            return new SecFloat(val);
        }
        public static implicit operator float(SecFloat secFloat)
        {
            if (secFloat == null) { return 0f; }
            return BitConverter.ToSingle(DesDecrypt(secFloat._value), 0);
        }
    }
}
