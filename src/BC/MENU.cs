/*
 * Reads the main menu from the database. Each MENU row becomes an object, and a second query per
 * option fills in its translated texts by joining MENU_IDIOMA with IDIOMA. Each language is built
 * through IDIOMA's row constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Opción del menú principal, con sus textos traducidos en MENU_IDIOMA
    /// </summary>
    public class MENU
    {
        public int ID_MENU { get; set; }
        public string TEXTO { get; set; }
        public string URL { get; set; }
        public string IMAGE { get; set; }
        public List<MENU_IDIOMA> MENU_IDIOMA { get; set; }

        public static List<MENU> Lista()
        {
            List<MENU> lMenu = new List<MENU>();
            foreach (DataRow fila in BD.Consulta("SELECT * FROM MENU ORDER BY ID_MENU").Rows)
            {
                MENU menu = new MENU();
                menu.ID_MENU = Convert.ToInt32(fila["ID_MENU"]);
                menu.TEXTO = fila["TEXTO"].ToString();
                menu.URL = fila["URL"].ToString();
                menu.IMAGE = fila["IMAGE"].ToString();
                // This runs one extra query per menu option. The join returns every IDIOMA column
                // plus the translated TEXTO, so IDIOMA(DataRow) reads its three columns from the
                // same row. The query has no ORDER BY, so the order of the translations is not
                // fixed.
                menu.MENU_IDIOMA = BD.Consulta("SELECT I.*, M.TEXTO FROM MENU_IDIOMA M JOIN IDIOMA I ON I.ID_IDIOMA = M.ID_IDIOMA WHERE M.ID_MENU = @p0", menu.ID_MENU)
                                     .Rows.Cast<DataRow>().Select(r => new MENU_IDIOMA() { IDIOMA = new IDIOMA(r), TEXTO = r["TEXTO"].ToString() }).ToList();
                lMenu.Add(menu);
            }
            return lMenu;
        }
    }

    /// <summary>
    /// Texto de una opción del menú en un idioma
    /// </summary>
    public class MENU_IDIOMA
    {
        public IDIOMA IDIOMA { get; set; }
        public string TEXTO { get; set; }
    }
}
