using System;
using System.Data;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Usuario de la aplicación, identificado por su correo
    /// </summary>
    public class USUARIO
    {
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
    }
}
