using System;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Acceso a la base de datos SQLite de la aplicación (cadena de conexión "GRSalas" del web.config)
    /// </summary>
    internal static class BD
    {
        /// <summary>
        /// Devuelve las filas de la consulta; los parámetros se nombran @p0, @p1...
        /// </summary>
        internal static DataTable Consulta(string sql, params object[] parametros)
        {
            DataTable dtResultado = new DataTable();
            using (SqliteConnection conexion = Conexion())
            using (SqliteCommand comando = Comando(conexion, sql, parametros))
            using (SqliteDataReader lector = comando.ExecuteReader())
            {
                dtResultado.Load(lector);
            }
            return dtResultado;
        }

        /// <summary>
        /// Ejecuta la sentencia y devuelve las filas afectadas
        /// </summary>
        internal static int Ejecuta(string sql, params object[] parametros)
        {
            using (SqliteConnection conexion = Conexion())
            using (SqliteCommand comando = Comando(conexion, sql, parametros))
            {
                return comando.ExecuteNonQuery();
            }
        }

        private static SqliteConnection Conexion()
        {
            SqliteConnection conexion = new SqliteConnection(ConfigurationManager.ConnectionStrings["GRSalas"].ConnectionString);
            conexion.Open();
            return conexion;
        }

        private static SqliteCommand Comando(SqliteConnection conexion, string sql, object[] parametros)
        {
            SqliteCommand comando = new SqliteCommand(sql, conexion);
            for (int i = 0; i < parametros.Length; i++)
            {
                comando.Parameters.AddWithValue("@p" + i, parametros[i]);
            }
            return comando;
        }
    }
}
