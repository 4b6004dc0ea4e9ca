using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Usuario de la aplicación, identificado por su correo
    /// </summary>
    public class USUARIO
    {
        /// <summary>
        /// Iteration count for PBKDF2. It is not stored with the hash, so changing it makes every
        /// stored "sal:hash" value fail to match.
        /// </summary>
        private const int ITERACIONES = 100000;

        public int ID_USUARIO { get; set; }
        public string EMAIL { get; set; }
        public string CONTRASENA { get; set; }
        public string NOMBRE { get; set; }
        public string APELLIDO1 { get; set; }
        public bool ACTIVO { get; set; }

        /// <summary>
        /// Carga el usuario del correo indicado; si no existe, ID_USUARIO queda a 0
        /// </summary>
        public USUARIO(string email)
        {
            // Only the first matching row is read. If none matches, every property keeps its
            // default and ID_USUARIO stays 0.
            DataTable dtUsuario = BD.Consulta("SELECT * FROM USUARIO WHERE EMAIL = @p0", email);
            if (dtUsuario.Rows.Count > 0)
            {
                DataRow fila = dtUsuario.Rows[0];
                ID_USUARIO = Convert.ToInt32(fila["ID_USUARIO"]);
                EMAIL = fila["EMAIL"].ToString();
                CONTRASENA = fila["CONTRASENA"].ToString();
                NOMBRE = fila["NOMBRE"].ToString();
                APELLIDO1 = fila["APELLIDO1"].ToString();
                ACTIVO = Convert.ToBoolean(fila["ACTIVO"]);
            }
        }

        /// <summary>
        /// Comprueba la contraseña con CONTRASENA, que guarda "sal:hash": el hash PBKDF2-SHA256 en hexadecimal de la contraseña con la sal
        /// </summary>
        public bool ComprobarContrasena(string contraseña)
        {
            // A value with no colon or with more than one colon is rejected, not compared.
            string[] partes = CONTRASENA.Split(':');
            // A salt shorter than 8 characters counts as a non-match.
            if (partes.Length != 2 || partes[0].Length < 8)
            {
                return false;
            }
            // The salt is the UTF-8 bytes of the salt text exactly as stored; it is not decoded
            // first.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(contraseña, Encoding.UTF8.GetBytes(partes[0]), ITERACIONES, HashAlgorithmName.SHA256))
            {
                // 32 bytes give 64 hex characters. BitConverter writes "AB-CD-…", so the dashes
                // are removed, and case is ignored so stored hex may be upper or lower case.
                return String.Equals(BitConverter.ToString(pbkdf2.GetBytes(32)).Replace("-", ""), partes[1], StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
