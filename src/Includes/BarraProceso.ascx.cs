using System;

/// <summary>
/// Barra de progreso que se muestra mientras dura una petición asíncrona del UpdatePanel
/// </summary>
public partial class Includes_BarraProceso : System.Web.UI.UserControl
{
}
