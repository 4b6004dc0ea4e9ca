/*
 * Signs a user in from the posted correo and passwd fields. ValidarUsuario checks them first. The
 * session language is then taken from the posted Idioma, from cookies or from the configured
 * default, and forms authentication issues the ticket and redirects. A request missing either
 * field is sent to Login.aspx. A stopwatch times the flow for an optional info log entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

using Ralsara.ExceptionManagement;
using Ralsara.Criptography;
using RALVAVEX.GRSalas.BC;


public partial class SingleSignOn : PageBase
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        // The language is reset first, so this sign-in sets it from cookies, the posted value or
        // the default.
        Session["IDIOMA"] = null;

        if ((Request.Form["correo"] != null) && (Request.Form["passwd"] != null))
        {
            string error = ValidarUsuario(Request.Url.ToString(), Request.Form["correo"], Request.Form["passwd"]);

            if (!String.IsNullOrWhiteSpace(error))
            {
                // Server.Transfer ends the current request, so the steps below run only when
                // validation returned no error.
                Server.Transfer("Login.aspx" + "?error=" + error, false);
            }

            GetCookies(false);

            if (!String.IsNullOrEmpty(Request.Form["Idioma"]) && Session["IDIOMA"] == null)
            {
                var idioma = new IDIOMA(Request.Form["Idioma"]);

                // A posted code whose IDIOMA has ID_IDIOMA 0 is ignored, which leaves the session
                // value null for the default below.
                if (idioma.ID_IDIOMA != 0)
                {
                    Session["IDIOMA"] = Request.Form["Idioma"];
                    SetCookies();
                }
            }

            this.InitializeCulture();

            if (Session["IDIOMA"] == null)
            {

                Session.Add("IDIOMA", ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
                SetCookies();
            }

            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Session["IDIOMA"].ToString());

            try
            {
                sw.Stop();
                // Logging runs only when ImprovementsLog parses as true. Any exception here,
                // including a missing setting, is swallowed so it cannot stop the sign-in.
                if (System.Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["ImprovementsLog"].ToString()))
                {
                    new Ralsara.LOG.LogEntry(Ralsara.LOG.LogType.Info, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, "USUARIO", "SSO " + Request.Form["correo"] + " - Tiempo utilizado: " + sw.Elapsed);
                }
            }
            catch
            { }

            // Issues a non-persistent forms ticket for the email and redirects to the return URL
            // or the default page.
            FormsAuthentication.RedirectFromLoginPage(Request.Form["correo"], false);
        }
        else
        {
            Response.Redirect("Login.aspx");
        }
    }
}
