/*
 * Lets the user pick a file inside a modal opened by a parent window, keeps its name and bytes in
 * session under "FicheroSubido", and notifies the parent through injected script. Guardar stores
 * the upload as a two-item list, then registers startup script that calls the parent's
 * ActualizaBusquedaFichero and closes the modal. Salir only closes the modal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Text;
using System.IO;
using System.Configuration;

public partial class SeleccionarImagen : PageBase
{
    protected System.Web.UI.WebControls.Label lblTituloPagina;
    protected Includes_Toolbar Toolbar;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;

    #region "Page Events"

    /// <summary>
    /// ASP.NET accepts a Theme only up to PreInit, and a missing "theme" setting makes ToString
    /// throw.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        //Configuración de pantalla.
        this.Theme = ConfigurationManager.AppSettings["theme"].ToString();
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set only on first load; postbacks rely on the controls keeping these values.
        if (!Page.IsPostBack)
        {

            lblTituloPagina.Text = Resources.Resource.SeleccionarFichero;
            Toolbar.Titulo = Resources.Resource.SeleccionarFichero;

            Toolbar.LinkReservar.Visible = false;
            Toolbar.BotonReservar.Visible = false;
        }
    }
    /// <summary>
    /// Guardamos en sesión el fichero cargado
    /// </summary>
    protected void Guardar_Click(object sender, EventArgs e)
    {
        Guardar();
    }
    /// <summary>
    /// Cerramos ventana de busqueda de imagen
    /// </summary>
    protected void Salir_Click(object sender, EventArgs e)
    {
        Salir();
    }
    #endregion

    #region "Privadas propias del form"
    /// <summary>
    /// Cerramos ventana de busqueda de imagen
    /// </summary>
    private void Salir()
    {
        // The script runs in the modal's frame and closes the dialog through the parent window's
        // $.modal.
        StringBuilder sbScriptActualizaImagen = new StringBuilder();
        StringWriter swScriptActualizaImagen = new StringWriter(sbScriptActualizaImagen);
        swScriptActualizaImagen.WriteLine("<script>");
        swScriptActualizaImagen.WriteLine("window.parent.$.modal.close();");
        swScriptActualizaImagen.WriteLine("</script>");

        if (!this.Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaImagen"))
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaImagen", swScriptActualizaImagen.ToString(), false);
    }
    /// <summary>
    /// Guardamos en la sesión la imagen que hemos seleccionado
    /// </summary>
    private void Guardar()
    {
        try
        {
            // A warning is shown only when there is neither a file nor a file name; otherwise the
            // upload is stored.
            if (!FileUpload1.HasFile && FileUpload1.FileName == String.Empty)
            {
                this.MostrarAviso(Resources.Resource.ErrorSeleccionarFicheroVacio);
            }
            else
            {
                // Any earlier upload is dropped so the session holds only the latest selection.
                if (GetSessionObject("FicheroSubido") != null)
                {
                    this.Session.Remove("FicheroSubido");
                }
                // Order matters: index 0 is the file name and index 1 the bytes, which
                // MuestraImagen reads back by position.
                ArrayList aFichero = new ArrayList();
                aFichero.Add(FileUpload1.FileName);
                aFichero.Add(FileUpload1.FileBytes);
                this.Session.Add("FicheroSubido", aFichero);

                StringBuilder sbScriptActualizaBusquedaFichero = new StringBuilder();
                StringWriter swScriptActualizaBusquedaFichero = new StringWriter(sbScriptActualizaBusquedaFichero);
                swScriptActualizaBusquedaFichero.WriteLine("<script>");
                swScriptActualizaBusquedaFichero.WriteLine("window.parent.ActualizaBusquedaFichero();");
                swScriptActualizaBusquedaFichero.WriteLine("window.parent.$.modal.close();");
                swScriptActualizaBusquedaFichero.WriteLine("</script>");
                // If a block is already registered under this bare key, the parent is not notified
                // and a warning appears instead, though the file stays in session.
                if (!this.Page.ClientScript.IsClientScriptBlockRegistered("ScriptActualizaBusquedaFichero"))
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), this.ClientID + "ScriptActualizaBusquedaFichero", swScriptActualizaBusquedaFichero.ToString(), false);
                }
                else
                {
                    this.MostrarAviso(Resources.Resource.ErrorSeleccionarFichero);
                }
            }          
        }
        catch (Exception ex)
        {
            // Only the message is rethrown; the original exception type and stack trace are not
            // carried.
            throw new Exception(ex.Message);
        }
    }
    #endregion
}
