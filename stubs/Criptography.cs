// Sustituto de Ralsara.Criptography, el cifrado del fabricante (no disponible en ningún registro).
// El fichero de claves tiene dos líneas en hexadecimal: la clave AES-256 y el vector de inicio (AES-CBC, PKCS7).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Ralsara.Criptography
{
    public static class Criptography
    {
        /// <summary>
        /// Descifra el texto en Base64 con la clave del fichero; devuelve String.Empty si no se puede
        /// </summary>
        public static string Descifrar(string textoCifrado, string rutaFicheroClaves)
        {
            try
            {
                string[] claves = File.ReadAllLines(rutaFicheroClaves);
                using (Aes aes = Aes.Create())
                using (ICryptoTransform descifrador = aes.CreateDecryptor(Hexadecimal(claves[0]), Hexadecimal(claves[1])))
                {
                    byte[] cifrado = Convert.FromBase64String(textoCifrado);
                    return Encoding.UTF8.GetString(descifrador.TransformFinalBlock(cifrado, 0, cifrado.Length));
                }
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        private static byte[] Hexadecimal(string texto)
        {
            texto = texto.Trim();
            return Enumerable.Range(0, texto.Length / 2).Select(i => Convert.ToByte(texto.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
