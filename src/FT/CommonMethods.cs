using System;
using System.Security.Cryptography;
using System.Text;

namespace FT
{
    public static class CommonMethods
    {
        // Decrypts base64 Triple DES (ECB, PKCS7) whose key is the first 24 bytes of the SHA-256 hash of strKey; throws where it does not decrypt.
        public static string DecryptTDES(string strCipherText, string strKey)
        {
            byte[] data = Convert.FromBase64String(strCipherText);
            using (SHA256 objSHA256 = SHA256.Create())
            using (TripleDES objTDES = TripleDES.Create())
            {
                byte[] key = new byte[24];
                Array.Copy(objSHA256.ComputeHash(Encoding.UTF8.GetBytes(strKey)), key, 24);
                objTDES.Key = key;
                objTDES.Mode = CipherMode.ECB;
                objTDES.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform objDecryptor = objTDES.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(objDecryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
        }
    }
}
