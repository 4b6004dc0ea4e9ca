/*
 * Loads a room by id together with its building description through one join query. EDIFICIO and
 * TIPO_RECURSO are plain holders filled by their callers; TIPO_RECURSO is filled in RESERVA.
 */
using System;
using System.Data;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Sala reservable; EMAIL_RESPONSABLE puede tener varios correos
    /// </summary>
    public class SALA
    {
        public string DESC_SALA { get; set; }
        public string UBICACION { get; set; }
        public string EMAIL_RESPONSABLE { get; set; }
        public EDIFICIO EDIFICIO { get; set; }

        /// <summary>
        /// The id itself is not kept on the object.
        /// </summary>
        public SALA(int idSala)
        {
            DataTable dtSala = BD.Consulta("SELECT S.*, E.DESC_EDIFICIO FROM SALA S JOIN EDIFICIO E ON E.ID_EDIFICIO = S.ID_EDIFICIO WHERE S.ID_SALA = @p0", idSala);
            // If no room matches, or its building row is missing because of the inner join, every
            // property stays null instead of throwing.
            if (dtSala.Rows.Count > 0)
            {
                DataRow fila = dtSala.Rows[0];
                DESC_SALA = fila["DESC_SALA"].ToString();
                UBICACION = fila["UBICACION"].ToString();
                EMAIL_RESPONSABLE = fila["EMAIL_RESPONSABLE"].ToString();
                EDIFICIO = new EDIFICIO() { DESC_EDIFICIO = fila["DESC_EDIFICIO"].ToString() };
            }
        }
    }

    public class EDIFICIO
    {
        public string DESC_EDIFICIO { get; set; }
    }

    public class TIPO_RECURSO
    {
        public int ID_TIPO_RECURSO { get; set; }
        public string DESC_TIPO_RECURSO { get; set; }
    }
}
