/*
 * Stores the lan query value as the session language, calls SetCookies, then redirects the user
 * either back to the referring page or to Default.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class CambiarIdioma : PageBase
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        var idioma = Request.QueryString["lan"];
        SetSessionObject("IDIOMA", idioma);
        SetCookies();
        var pag = Request.QueryString["pag"];

        // The referrer is used only when no pag parameter is given; any pag value, or a missing
        // referrer, leads to Default.aspx.
        if (pag == null && Request.UrlReferrer != null)
            Response.Redirect(Request.UrlReferrer.ToString());
        else
            Response.Redirect("Default.aspx");
    }
}
