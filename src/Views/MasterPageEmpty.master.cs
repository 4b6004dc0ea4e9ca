/*
 * Sets the request thread's culture from the session language on every load and hands the matching
 * date and number formats to the browser as JavaScript globals. Page_Load clears browser adapters
 * for user agents containing AppleWebKit, Unknown or Chrome, then calls InitializeCulture.
 * InitializeCulture fills a missing session language from IdiomaPorDefecto, copies the culture's
 * short date pattern and separators into the three fields, maps them to one datepicker format and
 * one separator pair, and registers a single script block with those values.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MasterPageEmpty : System.Web.UI.MasterPage
{
    /// <summary>
    /// Defaults that hold until InitializeCulture overwrites them with the current culture's
    /// values.
    /// </summary>
    private String formatoFecha = "dd/MM/yyyy";
    private String formatoDecimal = ",";
    private String formatoSeparadorMiles = ".";

    #region "Funciones Privadas"
    protected void InitializeCulture()
    {
        if (this.Session["IDIOMA"] == null)
        {
            this.Session.Add("IDIOMA", ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
        }
        // CreateSpecificCulture turns a neutral name such as "es" into a specific one such as
        // "es-ES", as formatting needs, while the UI culture takes the name as given.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(this.Session["IDIOMA"].ToString());
        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(this.Session["IDIOMA"].ToString());

        this.formatoFecha = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        this.formatoDecimal = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        this.formatoSeparadorMiles = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

        //El formato para el datepicker lo convertimos de la siguiente manera
        String formatoFechaDatePicker = "dd/MM/yyyy";
        // Only four month-first patterns map to MM/dd/yyyy; every other pattern, for example
        // "dd/MM/yyyy" or "yyyy-MM-dd", becomes dd/MM/yyyy.
        switch (this.formatoFecha)
        {
            case "M/d/yyyy":
                formatoFechaDatePicker = "MM/dd/yyyy";
                break;
            case "MM/dd/yyyy":
                formatoFechaDatePicker = "MM/dd/yyyy";
                break;
            case "MM/d/yy":
                formatoFechaDatePicker = "MM/dd/yyyy";
                break;
            case "M/dd/yy":
                formatoFechaDatePicker = "MM/dd/yyyy";
                break;
            default:
                formatoFechaDatePicker = "dd/MM/yyyy";
                break;
        }

        //Para el formato de numeros, en el caso de que el cliente quiera que los separadores de miles sean distintos del separador decimal, entonces lo corregimos aqui!
        //De esta forma sacamos los decimales a "," y los miles a ".". 
        //Si el cliente quiere que deje los encontrados lo puede modificar facilmente.
        String separadorDecimales = ",";
        String separadorMiles = ".";
        // The culture's separators are kept only when both are "." or "," and differ from each
        // other: en-US keeps "." for decimals and "," for thousands, while a culture whose group
        // separator is a space falls back to "," and ".".
        if (this.formatoDecimal == "." || this.formatoDecimal == ",")
        {
            if (this.formatoSeparadorMiles == "." || this.formatoSeparadorMiles == ",")
            {
                if (this.formatoSeparadorMiles != this.formatoDecimal)
                {
                    separadorDecimales = this.formatoDecimal;
                    separadorMiles = this.formatoSeparadorMiles;
                }
            }
        }




        //Aqui registramos un scrip para poder capturar desde javascript la variable formatoFecha.
        StringBuilder sbScriptCultura = new StringBuilder();
        StringWriter swScriptCultura = new StringWriter(sbScriptCultura);
        swScriptCultura.WriteLine("<script>");
        swScriptCultura.WriteLine("var formatoFecha = '" + formatoFechaDatePicker + "';");
        swScriptCultura.WriteLine("var formatoDecimal = '" + separadorDecimales + "';");
        swScriptCultura.WriteLine("var formatoSeparadorMiles = '" + separadorMiles + "';");
        swScriptCultura.WriteLine("</script>");

        // The block is keyed by page type and "ScriptCulture", so a second call within the same
        // request adds nothing.
        if (!this.Page.ClientScript.IsClientScriptBlockRegistered("ScriptCulture"))
            this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "ScriptCulture", swScriptCultura.ToString());

        
    }

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.UserAgent.IndexOf("AppleWebKit") > 0 || Request.UserAgent.IndexOf("Unknown") > 0 || Request.UserAgent.IndexOf("Chrome") > 0)
        {
            // For these agents, controls then render without any browser-specific adapters.
            Request.Browser.Adapters.Clear();
        }

        InitializeCulture();
    }
}
