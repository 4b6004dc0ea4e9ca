/*
 * Writes the bytes of the file that SeleccionarImagen kept in session straight into the response
 * on first load, so the page's output is the uploaded file.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Ralsara.ExceptionManagement;


public partial class MuestraImagen : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {     
        try
        {
            if (!Page.IsPostBack)
            {
                if (GetSessionObject("FicheroSubido") != null)
                {
                    // Index 1 of the stored list holds the bytes; with no session entry nothing is
                    // written.
                    byte[] content = (byte[])((System.Collections.ArrayList)GetSessionObject("FicheroSubido"))[1];
                    Response.BinaryWrite(content);
                }
            }
        }
        catch (BusinessException BE)
        {
            this.MostrarMensajeError(BE.Message);
        }
   }
}
