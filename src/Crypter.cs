/*
 * Encrypts and decrypts strings with Rijndael in CBC mode and ISO 10126 padding. The constructor
 * takes the key as hex text and the IV as bytes; encrypt turns UTF-8 text into Base64 ciphertext,
 * and decrypt reverses those steps with the same key and IV. Null, empty and whitespace-only input
 * gives an empty string in both directions.
 */
using System;
using System.Security.Cryptography;
using System.Text;
    
public class Crypter
{
    private readonly RijndaelManaged _aes;

    /// <summary>
    /// The decoded key must be 16, 24 or 32 bytes (32, 48 or 64 hex digits) and the IV 16 bytes,
    /// the default block size, or the property setters throw.
    /// </summary>
    public Crypter(string i_key, byte[] i_iv)
    {
        _aes = new RijndaelManaged();
        _aes.Mode = CipherMode.CBC;
        _aes.Padding = PaddingMode.ISO10126;   
        _aes.Key = fromHexString(i_key);
        _aes.IV = i_iv;
    }

    public string encrypt( string i_value )
    {
        String r_outStr = String.Empty;
        if ( i_value != null && i_value.Trim() != String.Empty )
        {
            ICryptoTransform enc = _aes.CreateEncryptor();

            byte[] encBytes = Encoding.UTF8.GetBytes(i_value);
            // ISO 10126 padding always adds 1 to 16 bytes, so 5 bytes of text give one 16-byte
            // block and 16 bytes give two.
            byte[] enc2 = enc.TransformFinalBlock( encBytes, 0, encBytes.Length );
            r_outStr = Convert.ToBase64String(enc2);
        }
        return r_outStr;
     }


     public string decrypt(string i_value)
     {
         String r_outStr = String.Empty;
         if ( i_value != null && i_value.Trim() != String.Empty )
         {
             ICryptoTransform dec = _aes.CreateDecryptor();

             byte[] decBytes = Convert.FromBase64CharArray( i_value.ToCharArray(), 0, i_value.Length );
             // A wrong key or IV usually surfaces here as a padding CryptographicException.
             byte[] decrypted = dec.TransformFinalBlock( decBytes, 0, decBytes.Length);

             r_outStr = Encoding.UTF8.GetString(decrypted);
         }
         return r_outStr;

     }


     /// <summary>
     /// Reads two hex digits per byte, so "0aFF" gives {0x0A, 0xFF}; expects an even number of
     /// digits.
     /// </summary>
     private byte[] fromHexString(string i_hexString)
     {
         if ( i_hexString == null || i_hexString.Trim() == String.Empty )
         {
             return new byte[0];
         }

         byte[] outBytes = new byte[i_hexString.Length/2];
         char[] hexCharArray = i_hexString.ToCharArray();
         for ( int i = 0; i < hexCharArray.Length; i += 2 )
         {
             outBytes[i/2] = (byte)Convert.ToInt32( Convert.ToString(hexCharArray[i]) + hexCharArray[i+1], 16 );
         }
         return outBytes;
     }
}
