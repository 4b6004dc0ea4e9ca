/*
 * Shared layout for the site's pages. On the first request it caches the language list in session,
 * builds the main menu for the signed-in user and shows their name and email. Menu text is
 * localized from the IDIOMA session value and falls back to each menu's default text. Content
 * pages call RegistrarTrigger to make a control do a full postback inside the layout's
 * UpdatePanel, and rmGlobal to read global resource strings. The exit button clears the session
 * and the forms authentication ticket.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Web.Security;

using RALVAVEX.GRSalas.BC;


public partial class MasterPage : System.Web.UI.MasterPage, IMasterPage
{
    protected string strAppTimeOut = ConfigurationManager.AppSettings["TimeOut"]; //Obtenemos el Timout de la Aplicacion (en el web.config)
    private string formatoFecha = "dd/MM/yyyy";
    private string formatoDecimal = ",";
    private string formatoSeparadorMiles = ".";

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected Includes_BarraProceso AJAXCargando1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblNombreActual;
    protected System.Web.UI.WebControls.LinkButton btnSalir;
    protected System.Web.UI.WebControls.Menu MenuPrincipal;
    protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    protected System.Web.UI.WebControls.Literal literalMigas;
    protected System.Web.UI.UpdatePanel UpdatePanelGeneral;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // For a user agent containing AppleWebKit, Unknown or Chrome at any position except the
        // very first character, the control adapters are cleared, so controls render their default
        // output.
        if (Request.UserAgent.IndexOf("AppleWebKit") > 0 || Request.UserAgent.IndexOf("Unknown") > 0 || Request.UserAgent.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }

        // The menu and the name label are built only on the initial request, not on postbacks.
        if (!Page.IsPostBack)
        {
            // The language list is loaded once per session and reused after that.
            if (Session["MENU_IDIOMA"] == null)
            {
                List<IDIOMA> lIDIOMA = IDIOMA.Lista();
                Session.Add("MENU_IDIOMA", lIDIOMA);
            }

            if (Session["USUARIO_SESION"] != null)
            {

                USUARIO oUser = (USUARIO)Session["USUARIO_SESION"];
                LlenaMenu(oUser);

                lblNombreActual.Text = oUser.NOMBRE + " " + oUser.APELLIDO1 + " (" + oUser.EMAIL + ")";
            }
        }
    }

    protected void btnSalir_Click(object sender, EventArgs e)
    {
        Session.RemoveAll();
        FormsAuthentication.SignOut();
        // Sends a permanent 301 redirect to the login page once the session and the authentication
        // cookie are gone.
        this.Response.RedirectPermanent("~/Login.aspx");
    }


    #region Datos del Menu

    private void LlenaMenu(USUARIO user)
    {

        #region PARA LLENAR EL MENU

        List<MENU> lMenu = MENU.Lista();

        // Entries from MENU.Lista are added only for an active user with a positive ID. Any other
        // user still gets the preferences item below.
        if (user.ID_USUARIO > 0 && user.ACTIVO == true)
        {

            if (Session["IDIOMA"] == null)
            {
                // If no language was chosen, the IdiomaPorDefecto app setting is stored, so the
                // comparison below always has a culture name.
                Session.Add("IDIOMA", ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
            }

            string sIdioma = Session["IDIOMA"].ToString();

            for (int i = 0; i <= lMenu.Count - 1; i++)
            {
                MenuItem webMenu = new MenuItem();
                webMenu.Value = lMenu[i].ID_MENU.ToString();
                webMenu.ImageUrl = lMenu[i].IMAGE;
                webMenu.NavigateUrl = lMenu[i].URL;
                webMenu.Text = lMenu[i].TEXTO;
                webMenu.Selected = false;

                // The first translation whose culture name equals the session language replaces
                // TEXTO. For example, session en-GB with translations es-ES and en-GB shows the
                // en-GB text, and no match keeps TEXTO.
                for (int j = 0; j <= lMenu[i].MENU_IDIOMA.Count - 1; j++)
                {
                    if (lMenu[i].MENU_IDIOMA[j].IDIOMA.CULTURA == sIdioma)
                    {
                        webMenu.Text = lMenu[i].MENU_IDIOMA[j].TEXTO;
                        break;
                    }
                }

                MenuPrincipal.Items.Add(webMenu);
            }
        }

        // The preferences entry is always appended last, with Value "1" and text from the Resource
        // resource class.
        MenuItem itemPreferencia = new MenuItem();
        itemPreferencia.Value = "1";
        itemPreferencia.NavigateUrl = "~/Preferencia.aspx";
        itemPreferencia.Text = Resources.Resource.MisPreferencias;
        itemPreferencia.ImageUrl = null;
        itemPreferencia.Selected = false;

        MenuPrincipal.Items.Add(itemPreferencia);

        #endregion
    }

    #endregion

    #region Contructor UpdatePanel Control
    public void RegistrarTrigger(Control sender)
    {
        // Registering the control's UniqueID as a PostBackTrigger makes it cause a full page
        // postback instead of an asynchronous update of UpdatePanelGeneral.
        UpdatePanelGeneral.Triggers.Add(new PostBackTrigger() { ControlID = sender.UniqueID });

    }
    #endregion Contructor UpdatePanel Control


    public string rmGlobal(string clave)
    {
        try
        {
            // A missing key yields an empty string through Convert.ToString. Any failure is
            // rethrown as a plain Exception that carries only the original message.
            return Convert.ToString(GetGlobalResourceObject("Resource", clave));
        }
        catch (Exception ex)
        { throw new Exception(ex.Message); }
    }
}
