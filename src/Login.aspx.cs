/*
 * Renders the login page. On first load it reads cookies and makes sure the session holds a
 * language, falling back to the configured default and writing cookies. It then sets the UI
 * culture from that language, fills the three labels from resources, and builds both the language
 * menu and the flag repeater. On every request, a non-empty "error" query-string value is shown in
 * the message block. The Aceptar button passes the current URL and the typed credentials to
 * ValidarUsuario and shows any non-blank message it returns. Picking a flag transfers to
 * CambiarIdioma.aspx with that item's command argument.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Timers;
using RALVAVEX.GRSalas.BC;
using Ralsara.LOG;
using System.Reflection;
using System.Diagnostics;



public partial class Login : PageBase
{
    /// <summary>
    /// ASP.NET assigns these fields from the markup controls whose ids match the field names, so
    /// renaming one here or in the markup breaks the link.
    /// </summary>
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.Label Label5;
    protected System.Web.UI.WebControls.Label Label6;
    /// <summary>
    /// Message block that is shown or hidden only through its inline display style, never through
    /// Visible.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl trMessage;
    protected System.Web.UI.WebControls.Literal idiomasBanderas;
    protected System.Web.UI.WebControls.Repeater RpBanderas;
    protected System.Web.UI.WebControls.TextBox UsuarioTextBox;
    protected System.Web.UI.WebControls.TextBox ContrasenaTextBox;

    #region "Page Events"

    /// <summary>
    /// Theme can only be set during PreInit, and ASP.NET throws if it is changed later; a missing
    /// "theme" app setting makes the indexer return null and ToString throw.
    /// </summary>
    public void Page_PreInit()
    {
        //Configuración de pantalla.
        this.Theme = ConfigurationManager.AppSettings["theme"].ToString();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
       


       
        // Setup runs only on first load; on postback the labels and the literal keep their text
        // through view state, so they are not rebuilt.
        if (!Page.IsPostBack)
        {

            #region Code for Lateral Menu

            //Ocultamos el div de alerta de usuario no login
            trMessage.InnerText = String.Empty;
            // Hiding by style rather than Visible=false keeps the element rendered, so setting
            // display back to an empty value below reveals it again.
            trMessage.Style.Add("display", "none");


            //Cookies
            Stopwatch sw = new Stopwatch();
            // Times the whole first-load setup for the log entry written at the end of this block.
            sw.Start();

            // Cookies are read before the language check below, which falls back to the default
            // only when Session["IDIOMA"] is still empty after this call.
            GetCookies(true);

            //Es necesario llamar al metodo en este momento ya que la cultura ha de estar aplicada para el login
            InitializeCulture();

            string sIdioma = string.Empty;
            // With no language in the session, the IdiomaPorDefecto setting is stored and
            // SetCookies runs, so the default is in place before the culture is built from it.
            if (this.Session["IDIOMA"] == null)
            {
                this.Session.Add("IDIOMA", ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
                SetCookies();
            }
            // Only the UI culture is set here, and it decides which Resources.Resource strings the
            // labels get; a name that is not a valid culture makes the CultureInfo constructor
            // throw.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(this.Session["IDIOMA"].ToString());
            sIdioma = this.Session["IDIOMA"].ToString();

            Label4.Text = Resources.Resource.AccesoSistema;
            Label5.Text = Resources.Resource.Usuario;
            Label6.Text = Resources.Resource.Contraseña;

            // Both use the session language: CargarIdiomas shows it as the selected entry of the
            // menu, and CargarBanderas binds the flag repeater.
            CargarIdiomas(sIdioma);
            CargarBanderas();

            sw.Stop();
            // The elapsed time is appended as TimeSpan text, for example 00:00:00.1234567, after
            // the fixed message prefix.
            new LogEntry(LogType.COMENTARIO, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                            MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, "USUARIO", "Login CORREOUSUARIOTiempo utilizado: " + sw.Elapsed);
         
            #endregion
        }

        #region Mostramos mensaje si a un usuario que no existe o no está activado quiere entrar

        // Runs on postbacks too, and treats a missing (null) and an empty "error" value alike by
        // leaving the block hidden.
        if (Request.QueryString["error"] != "" && Request.QueryString["error"] != null)
        {
            trMessage.InnerText = Request.QueryString["error"];
            trMessage.Style.Add("display", "");
        }

        #endregion
    }

    /// <summary>
    /// Método privado usado para la creación del menu de idiomas.
    /// </summary>
    private void CargarIdiomas(String cultura)
    {
        //Obtenemos los idiomas seleccionados en configuración
        List<IDIOMA> lstIdiomas = IDIOMA.Lista();

        // Nothing is rendered when the list is null or empty, or when no listed culture equals the
        // session culture; in both cases the literal keeps its previous text.
        if (lstIdiomas != null && lstIdiomas.Count > 0)
        {
            StringBuilder sbBandera = new StringBuilder();

            IDIOMA idioma = lstIdiomas.Where(r => r.CULTURA == cultura).FirstOrDefault();
            if (idioma != null)
            {
                // The shown code is the first two characters upper-cased, so "es-ES" gives "ES",
                // which also forms the image path App_Themes/img/ES-flag.gif; a culture shorter
                // than two characters makes Substring throw.
                String BanderaSeleccionada = idioma.CULTURA.Substring(0, 2).ToUpper();

                sbBandera.Append("<ul class='menu_fav_leng'>");
                sbBandera.Append("<li class='but_leng'>");
                sbBandera.Append("<a name=''>" + BanderaSeleccionada + " <img src='App_Themes/img/" + BanderaSeleccionada + "-flag.gif'></a>");
                // The runat='server' text inside this string is sent to the browser as plain
                // markup and creates no server controls.
                sbBandera.Append("<ul class='menu_leng' id='menuIdioma' runat='server' style='display: none;'>");
                // Every language, the selected one included, gets an item linking to
                // CambiarIdioma.aspx with its full culture, for example lan=en-GB; two cultures
                // sharing the same first two letters give items with the same li id.
                foreach (IDIOMA item in lstIdiomas)
                {
                    BanderaSeleccionada = item.CULTURA.Substring(0, 2).ToUpper();
                    String idIdioma = "li_" + BanderaSeleccionada;

                    sbBandera.Append("<li id='" + idIdioma + "' class='' runat='server' style='text-align:left'>");
                    sbBandera.Append("<a name='' href='CambiarIdioma.aspx?lan=" + item.CULTURA + "'>");
                    sbBandera.Append(BanderaSeleccionada);
                    sbBandera.Append("</a>");
                    sbBandera.Append("</li>");
                }
                sbBandera.Append("</ul>");
                sbBandera.Append("</li>");
                sbBandera.Append("</ul>");

                idiomasBanderas.Text = sbBandera.ToString();
            }
        }
    }
    #endregion

    #region "Private Functions"

    /// <summary>
    /// Encargada de mostrar las banderas de los idiomas configurados
    /// </summary>
    private void CargarBanderas()
    {
        // Flags are bound only when more than one language exists, so with one or none the
        // repeater gets no data; the list is fetched once for the count and again for binding.
        if (IDIOMA.Lista().Count > 1)
        {
            //usamos un repeater y cada imagen lleva un link al idioma seleccionado.
            RpBanderas.DataSource = IDIOMA.Lista();
            RpBanderas.DataBind();
        }
    }
    /// <summary>
    /// Encargada de la redireccion a cambio de idioma con un parámetro.
    /// </summary>
    public void RpBanderas_ItemCommand(Object source, RepeaterCommandEventArgs e)
    {
        // Server.Transfer runs CambiarIdioma.aspx within the same request, so the browser address
        // stays on the login page; the command argument becomes the lan value.
        Server.Transfer("CambiarIdioma.aspx?lan=" + e.CommandArgument);
    }
    #endregion

    #region "Form Events"

    /// <summary>
    /// Controlamos el Boton de Aceptar
    /// </summary>
    protected void AceptarSbm_Click(object sender, EventArgs e)
    {
        // The full request URL is passed along with the raw textbox values, and an empty or
        // whitespace result means no message is shown.
        string strMensajeRetorno = ValidarUsuario(Request.Url.ToString(), UsuarioTextBox.Text, ContrasenaTextBox.Text);

        if (!String.IsNullOrWhiteSpace(strMensajeRetorno))
        {
            trMessage.InnerText = strMensajeRetorno;
            trMessage.Style.Add("display", "");
        }

    

    }
    #endregion
    #region "Repeater Events"
    /// <summary>
    /// Encargada de sustituir el texto de idioma por su traducción en el tooltip
    /// </summary>
    /// <param name="e">control de tipo repeater</param>
    protected void RpBanderas_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // Only data rows carry the flag controls; header, footer and separator items fall
            // through the switch untouched.
            switch (e.Item.ItemType)
            {
                case ListItemType.Item:
                // Both row kinds read the hidden field descIdioma and set the image's tooltip to
                // rmGlobal of that value; a missing control yields null and throws, which the
                // handler below catches.
                case ListItemType.AlternatingItem:
                    ((Image)e.Item.FindControl("BanderasImageButton")).ToolTip = rmGlobal(((HiddenField)e.Item.FindControl("descIdioma")).Value);
                    break;

            }
        }
        catch (Exception ex)
        {
            // Any failure is shown through MostrarMensajeError, wrapped in <UL> tags, instead of
            // propagating out of data binding.
            this.MostrarMensajeError("<UL>" + ex.Message + "</UL>");
        }
    }

    #endregion
}
