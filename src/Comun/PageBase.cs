using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.Security;

using RALVAVEX.GRSalas.BC;

/// <summary>
/// Clase base de las páginas: sesión, cookie de idioma, cultura, validación de usuario y mensajes
/// </summary>
public class PageBase : System.Web.UI.Page
{
    private const string COOKIE_IDIOMA = "IDIOMA";

    #region "Sesión y cookies"

    public void SetSessionObject(string clave, object valor)
    {
        this.Session[clave] = valor;
    }

    public object GetSessionObject(string clave)
    {
        return this.Session[clave];
    }

    /// <summary>
    /// Guarda el idioma de la sesión en la cookie de idioma
    /// </summary>
    public void SetCookies()
    {
        // With no language in the session, Convert.ToString writes an empty value, which
        // GetCookies then ignores.
        HttpCookie cookieIdioma = new HttpCookie(COOKIE_IDIOMA, Convert.ToString(this.Session["IDIOMA"]));
        // The cookie lasts one year; without Expires it would end with the browser session.
        cookieIdioma.Expires = DateTime.Now.AddYears(1);
        Response.Cookies.Add(cookieIdioma);
    }

    /// <summary>
    /// Toma el idioma de la cookie para la sesión; con sobrescribir a false, sólo si la sesión aún no tiene idioma
    /// </summary>
    public void GetCookies(bool sobrescribir)
    {
        HttpCookie cookieIdioma = Request.Cookies[COOKIE_IDIOMA];
        // An empty cookie never changes the session. With sobrescribir false, a language already
        // in the session wins.
        if (cookieIdioma != null && !String.IsNullOrEmpty(cookieIdioma.Value) && (sobrescribir || this.Session["IDIOMA"] == null))
        {
            this.Session["IDIOMA"] = cookieIdioma.Value;
        }
    }

    #endregion

    #region "Cultura y textos"

    /// <summary>
    /// Aplica el idioma de la sesión (o el de por defecto) al hilo, del que toman su idioma los textos de Resource
    /// </summary>
    protected override void InitializeCulture()
    {
        // The session language comes before the configured default. CreateSpecificCulture turns a
        // neutral name such as "es" into a specific culture so dates and numbers can be formatted;
        // the UI culture keeps the name as given.
        string idioma = Convert.ToString(this.Session["IDIOMA"] ?? ConfigurationManager.AppSettings["IdiomaPorDefecto"]);
        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(idioma);
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(idioma);
    }

    public string rmGlobal(string clave)
    {
        // A missing key gives an empty string, because Convert.ToString(null) returns "".
        return Convert.ToString(GetGlobalResourceObject("Resource", clave));
    }

    #endregion

    #region "Usuario"

    /// <summary>
    /// Comprueba el correo y la contraseña de un usuario activo y lo deja en la sesión.
    /// Devuelve el mensaje de error, o vacío si es válido. Desde la página de Login redirige a la página pedida;
    /// el resto de llamantes (SingleSignOn) redirigen por su cuenta.
    /// </summary>
    public string ValidarUsuario(string url, string usuario, string contraseña)
    {
        // Blank fields are rejected before any database lookup.
        if (String.IsNullOrWhiteSpace(usuario) || String.IsNullOrWhiteSpace(contraseña))
        {
            return Resources.Resource.ErrorUsuarioContraseñaVacios;
        }

        USUARIO oUsuario = new USUARIO(usuario);
        // An unknown email and a wrong password give the same message. The inactive state is only
        // reported once the password matches.
        if (oUsuario.ID_USUARIO == 0 || !oUsuario.ComprobarContrasena(contraseña))
        {
            return Resources.Resource.ErrorUsuarioContraseña;
        }
        if (!oUsuario.ACTIVO)
        {
            return Resources.Resource.ErrorUsuarioInactivo;
        }

        // The user is stored in the session before any redirect, so the next page finds it.
        SetSessionObject("USUARIO_SESION", oUsuario);

        // url must be absolute, or the Uri constructor throws. Only the path is tested, so a query
        // string does not change the result.
        if (new Uri(url).AbsolutePath.EndsWith("/Login.aspx", StringComparison.OrdinalIgnoreCase))
        {
            // false gives a non-persistent authentication cookie.
            FormsAuthentication.RedirectFromLoginPage(oUsuario.EMAIL, false);
        }
        return String.Empty;
    }

    #endregion

    #region "Mensajes"

    public void MostrarMensajeError(string mensaje)
    {
        MostrarAlerta("MensajeError", mensaje);
    }

    public void MostrarAviso(string mensaje)
    {
        MostrarAlerta("Aviso", mensaje);
    }

    private void MostrarAlerta(string clave, string mensaje)
    {
        // JavaScriptStringEncode escapes quotes and line breaks so the message stays inside the
        // alert string. A second message with the same key on one page is not added.
        ClientScript.RegisterStartupScript(this.GetType(), clave, "alert('" + HttpUtility.JavaScriptStringEncode(mensaje) + "');", true);
    }

    #endregion
}
