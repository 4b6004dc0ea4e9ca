using System;
using System.Web.UI.WebControls;

/// <summary>
/// Barra de herramientas de las páginas: título y acciones de reserva
/// </summary>
public partial class Includes_Toolbar : System.Web.UI.UserControl
{
    protected Label lblTitulo;
    public HyperLink LinkReservar;
    public Button BotonReservar;

    public string Titulo
    {
        get { return lblTitulo.Text; }
        set { lblTitulo.Text = value; }
    }
}
