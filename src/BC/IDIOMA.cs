using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Idioma de la aplicación; DESC_IDIOMA es la clave de su descripción en Resource
    /// </summary>
    public class IDIOMA
    {
        public int ID_IDIOMA { get; set; }
        public string CULTURA { get; set; }
        public string DESC_IDIOMA { get; set; }

        /// <summary>
        /// Carga el idioma de la cultura indicada; si no existe, ID_IDIOMA queda a 0
        /// </summary>
        public IDIOMA(string cultura)
        {
            DataTable dtIdioma = BD.Consulta("SELECT * FROM IDIOMA WHERE CULTURA = @p0", cultura);
            if (dtIdioma.Rows.Count > 0)
            {
                Cargar(dtIdioma.Rows[0]);
            }
        }

        internal IDIOMA(DataRow fila)
        {
            Cargar(fila);
        }

        private void Cargar(DataRow fila)
        {
            ID_IDIOMA = Convert.ToInt32(fila["ID_IDIOMA"]);
            CULTURA = fila["CULTURA"].ToString();
            DESC_IDIOMA = fila["DESC_IDIOMA"].ToString();
        }

        public static List<IDIOMA> Lista()
        {
            return BD.Consulta("SELECT * FROM IDIOMA ORDER BY ID_IDIOMA").Rows.Cast<DataRow>().Select(r => new IDIOMA(r)).ToList();
        }
    }
}
