/*
 * Handles an emailed link for managing either a pending room reservation or a requested resource
 * type. On first load the ID parameter is decrypted with a key file under ~/Claves, split on ';'
 * and kept in session as ArrayGestion. Element 1 picks the mode, element 2 is the reservation id,
 * and element 3 is the default repetition number, which a Rep parameter overrides; resource
 * requests also use element 4 as the resource type. The labels either describe the request and
 * show the action buttons, or show one message and hide the rest. The button handlers read the
 * array back from session, run the matching business call and then remove the session entry.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using RALVAVEX.GRSalas.BC;
using Ralsara.ExceptionManagement;
using Ralsara.Criptography;


public partial class ReservaExt : PageBase
{
    /// <summary>
    /// label1 carries the heading or the single message and label1a the location; label2 to label5
    /// shift meaning with the mode and with whether requester and petitioner differ.
    /// </summary>
    protected System.Web.UI.WebControls.Label label1;
    protected System.Web.UI.WebControls.Label label1a;
    protected System.Web.UI.WebControls.Label label2;
    protected System.Web.UI.WebControls.Label label3;
    protected System.Web.UI.WebControls.Label label4;
    protected System.Web.UI.WebControls.Label label5;
    /// <summary>
    /// cmdAceptar and cmdCancelar are made visible only once a request turns out to be manageable;
    /// cmdSalir closes the window on the client.
    /// </summary>
    protected System.Web.UI.WebControls.Button cmdAceptar;
    protected System.Web.UI.WebControls.Button cmdCancelar;
    protected System.Web.UI.WebControls.Button cmdSalir;

    #region "Page Events"

    /// <summary>
    /// Theme has to be set in PreInit, and adapters are cleared here, before controls are created,
    /// for the listed user agents.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        //Configuración de pantalla.
        this.Theme = ConfigurationManager.AppSettings["theme"].ToString();

        if (Request.UserAgent.IndexOf("AppleWebKit") > 0 || Request.UserAgent.IndexOf("Unknown") > 0 || Request.UserAgent.IndexOf("Chrome") > 0)
        {
            Request.Browser.Adapters.Clear();
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        #region Criteria for Processing the Request

        // Only the first load builds the display; on postback the labels keep their text through
        // view state, and the buttons act on the array stored in session.
        if (!Page.IsPostBack)
        {
            // Gives cmdSalir a client-side onclick that closes the browser window.
            cmdSalir.Attributes.Add("onClick", "window.close();");

            // Request.Params searches the query string, form, cookies and server variables.
            // Without ID only the ErrorGestion message is shown. With it, spaces are turned back
            // into '+' first, because a '+' in a URL query decodes to a space and would change the
            // encrypted text.
            if (Request.Params["ID"] != null)
            {
                // Se hace el replace para poner en el texto los signos + en vez de espacios
                String strParametrosEncriptados = Request.Params["ID"].Replace(" ", "+");

                // The key comes from the file named by the ficheroClaves setting inside ~/Claves;
                // a null or empty result leaves every label as the markup defines it.
                String strParametrosDesencriptados = Ralsara.Criptography.Criptography.Descifrar(strParametrosEncriptados, System.IO.Path.Combine(Server.MapPath("~/Claves"), ConfigurationManager.AppSettings["ficheroClaves"].ToString()));

                if (strParametrosDesencriptados != String.Empty && strParametrosDesencriptados != null)
                {
                    // For example, "x;GestionReserva;125;2" gives mode GestionReserva, reservation
                    // 125 and repetition 2; element 0 is not read anywhere in this page.
                    String[] ArrayGestion = strParametrosDesencriptados.Split(';');

                    // The array is stored before any checks, so the button handlers can reuse the
                    // decrypted values on postback without reading the URL again.
                    this.Session.Add("ArrayGestion", ArrayGestion);

                    if (ArrayGestion.Count() > 0)
                    {
                        cmdSalir.Text = Resources.Resource.Salir;
                        int intRep = 1;

                        // Mode names are matched case-sensitively here, while cmdAceptar_Click
                        // compares a lower-cased copy; any other mode shows
                        // ErrorGestionyaRealizada.
                        switch (ArrayGestion[1])
                        {
                            case "GestionReserva":

                                // The repetition from the link is used unless a Rep parameter is
                                // present; a Rep value that is not an integer makes int.Parse
                                // throw.
                                intRep = Convert.ToInt32(ArrayGestion[3]);
                                if (Request.Params["Rep"] != null)
                                {
                                    intRep = int.Parse(Request.Params["Rep"]);
                                }

                                RESERVA reserva = new RESERVA(Convert.ToInt32(ArrayGestion[2]));
                                RESERVA_REPETICION reservaRep = reserva.ObtenerRepeticion(intRep);

                                if (reservaRep != null)
                                {
                                    // Only a repetition in state 'P' can be managed; any other
                                    // state shows ErrorGestionyaRealizada.
                                    if (reservaRep.ESTADO == 'P')
                                    {
                                        // Management is allowed only when the signed-in user's
                                        // email occurs in the room's EMAIL_RESPONSABLE text;
                                        // Contains is a substring test, so a field listing several
                                        // addresses matches any one of them.
                                        USUARIO UsuarioConectado = (USUARIO)this.Session["USUARIO_SESION"];
                                        if (reservaRep.SALA.EMAIL_RESPONSABLE.Contains(UsuarioConectado.EMAIL))
                                        {
                                            label1.Text  = Resources.Resource.SolicitudReservaPteGestion;

                                            // The location is the building description, room
                                            // description and room location joined by spaces.
                                            label1a.Text = Resources.Resource.Ubicacion + ": " + reservaRep.RESERVA.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                          reservaRep.RESERVA.SALA.DESC_SALA + " " +
                                                          reservaRep.RESERVA.SALA.UBICACION;

                                            label2.Text = Resources.Resource.Solicitante + ": " +
                                                          reservaRep.RESERVA.EMAIL_SOLICITANTE;

                                            // When requester and petitioner differ, label3 gets
                                            // the petitioner and the date moves to label4;
                                            // otherwise the date goes in label3 and label4 is
                                            // hidden.
                                            if (reservaRep.RESERVA.EMAIL_SOLICITANTE != reservaRep.RESERVA.EMAIL_PETICIONARIO)
                                            {
                                                label3.Text = Resources.Resource.Peticionario + ": " +
                                                              reservaRep.RESERVA.EMAIL_PETICIONARIO;

                                                // The date uses the UI culture's long pattern, and
                                                // the start and end times are the zero-padded hours
                                                // and minutes of the TimeSpans, for example 09:05 -
                                                // 10:30.
                                                label4.Text = Resources.Resource.Fecha + ": " +
                                                              reservaRep.FECHA.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern) + " " +
                                                              reservaRep.HORA_INI.Hours.ToString("00") + ":" +
                                                              reservaRep.HORA_INI.Minutes.ToString("00") + " - " +
                                                              reservaRep.HORA_FIN.Hours.ToString("00") + ":" +
                                                              reservaRep.HORA_FIN.Minutes.ToString("00");
                                            }
                                            else
                                            {
                                                label3.Text = Resources.Resource.Fecha + ": " +
                                                              reservaRep.FECHA.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern) + " " +
                                                              reservaRep.HORA_INI.Hours.ToString("00") + ":" +
                                                              reservaRep.HORA_INI.Minutes.ToString("00") + " - " +
                                                              reservaRep.HORA_FIN.Hours.ToString("00") + ":" +
                                                              reservaRep.HORA_FIN.Minutes.ToString("00");

                                                label4.Visible = false;
                                            }
                                            // label5 has no content in reservation mode.
                                            label5.Visible = false;

                                            // Both buttons are offered only here, where the user
                                            // is responsible for the room and the repetition is
                                            // pending.
                                            cmdAceptar.Visible = true;
                                            cmdCancelar.Visible = true;

                                            cmdAceptar.Text = Resources.Resource.AceptarReserva;
                                            cmdCancelar.Text = Resources.Resource.CancelarReserva;

                                        }
                                        else
                                        {
                                            // The message is formatted with the room description
                                            // as its argument.
                                            label1.Text = String.Format(Resources.Resource.errNoResponsableSala, reservaRep.SALA.DESC_SALA);

                                            label2.Visible = false;
                                            label3.Visible = false;
                                            label4.Visible = false;
                                            label5.Visible = false;
                                        }
                                    }
                                    else
                                    {
                                        label1.Text = Resources.Resource.ErrorGestionyaRealizada;
                                        label2.Visible = false;
                                        label3.Visible = false;
                                        label4.Visible = false;
                                        label5.Visible = false;
                                    }
                                }
                                else
                                {
                                    // The reservation has no repetition with the requested number.
                                    label1.Text = Resources.Resource.ErrorReservaInexistente;
                                    label2.Visible = false;
                                    label3.Visible = false;
                                    label4.Visible = false;
                                    label5.Visible = false;
                                }

                                break;
                            case "GestionTipoRecurso":

                                // Resource mode builds the reservation first, then reads element 4
                                // as the resource type id next to the repetition number.
                                RESERVA reservaTR = new RESERVA(Convert.ToInt32(ArrayGestion[2]));

                                intRep = Convert.ToInt32(ArrayGestion[3]);
                                if (Request.Params["Rep"] != null)
                                {
                                    intRep = int.Parse(Request.Params["Rep"]);
                                }

                                RESERVA_REPETICION_TIPO_RECURSO RepetTipoRec = reservaTR.ObtenerRepeticionTipoRecurso(intRep, Convert.ToInt32(ArrayGestion[4]));

                                if (RepetTipoRec != null)
                                {
                                    // Only a resource not yet GESTIONADO can be handled; this mode
                                    // has no responsible check and offers only cmdAceptar.
                                    if (!RepetTipoRec.GESTIONADO)
                                    {
                                        label1.Text = Resources.Resource.SolicitudRecursoPteGestion + ": " +
                                                      RepetTipoRec.TIPO_RECURSO.DESC_TIPO_RECURSO;
                                        label2.Text = Resources.Resource.Reservas + ": " +
                                                      reservaTR.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                      reservaTR.SALA.DESC_SALA + " " +
                                                      reservaTR.SALA.UBICACION;
                                        label3.Text = Resources.Resource.Solicitante + ": " +
                                                      reservaTR.EMAIL_SOLICITANTE;

                                        // Same layout shift as reservation mode, one row lower
                                        // because label2 holds the room: either the petitioner
                                        // goes to label4 and the date to label5, or the date goes
                                        // to label4 and label5 is hidden. Times are joined with
                                        // ">>", for example 09:00 >> 10:00.
                                        if (reservaTR.EMAIL_SOLICITANTE != reservaTR.EMAIL_PETICIONARIO)
                                        {
                                            label4.Text = Resources.Resource.Peticionario + ": " +
                                                          reservaTR.EMAIL_PETICIONARIO;

                                            label5.Text = Resources.Resource.Fecha + ": " +
                                                              RepetTipoRec.RESERVA_REPETICION.FECHA.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern) + " " +
                                                              RepetTipoRec.RESERVA_REPETICION.HORA_INI.Hours.ToString("00") + ":" +
                                                              RepetTipoRec.RESERVA_REPETICION.HORA_INI.Minutes.ToString("00") + " >> " +
                                                              RepetTipoRec.RESERVA_REPETICION.HORA_FIN.Hours.ToString("00") + ":" +
                                                              RepetTipoRec.RESERVA_REPETICION.HORA_FIN.Minutes.ToString("00");

                                        }
                                        else
                                        {
                                            label4.Text = Resources.Resource.Fecha + ": " +
                                                            RepetTipoRec.RESERVA_REPETICION.FECHA.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern) + " " +
                                                            RepetTipoRec.RESERVA_REPETICION.HORA_INI.Hours.ToString("00") + ":" +
                                                            RepetTipoRec.RESERVA_REPETICION.HORA_INI.Minutes.ToString("00") + " >> " +
                                                            RepetTipoRec.RESERVA_REPETICION.HORA_FIN.Hours.ToString("00") + ":" +
                                                            RepetTipoRec.RESERVA_REPETICION.HORA_FIN.Minutes.ToString("00");

                                            label5.Visible = false;
                                        }
     

                                        // Only cmdAceptar is made visible for resource requests,
                                        // labelled GestionarRecurso.
                                        cmdAceptar.Visible = true;
                                        cmdAceptar.Text = Resources.Resource.GestionarRecurso;

                                    }
                                    else
                                    {
                                        label1.Text = Resources.Resource.ErrorGestionyaRealizada;
                                        label2.Visible = false;
                                        label3.Visible = false;
                                        label4.Visible = false;
                                        label5.Visible = false;
                                    }
                                }
                                else
                                {
                                    // When the resource repetition is not found, every label is
                                    // hidden and no message is shown.
                                    label1.Visible = false;
                                    label2.Visible = false;
                                    label3.Visible = false;
                                    label4.Visible = false;
                                    label5.Visible = false;
                                }

                                break;
                            default:
                                label1.Text = Resources.Resource.ErrorGestionyaRealizada;
                                label2.Visible = false;
                                label3.Visible = false;
                                label4.Visible = false;
                                label5.Visible = false;
                                break;
                        }
                    }
                }
            }
            else
            {
                // Reached only when the ID parameter is missing.
                label1.Text = Resources.Resource.ErrorGestion;
                label2.Visible = false;
                label3.Visible = false;
                label4.Visible = false;
                label5.Visible = false;
            }
        }

        #endregion

    }

    #endregion
    #region "Funciones Privadas"

    /// <summary>
    /// "Cambiamos el estado de la reserva a reservado desde los datos almacenados en la sesión
    /// </summary>
    private void AceptaReserva(string[] ArrayGestion)
    {
        try
        {
            RESERVA reserva = new RESERVA(Convert.ToInt32(ArrayGestion[2]));

            int intRep = Convert.ToInt32(ArrayGestion[3]);
            if (Request.Params["Rep"] != null)
            {
                intRep = int.Parse(Request.Params["Rep"]);
            }

            // The repetition is read again at click time, so its state is checked against current
            // data rather than what was shown at page load.
            RESERVA_REPETICION RepReserva = reserva.ObtenerRepeticion(intRep);


            // Only a pending repetition is accepted; any other state does nothing and shows no
            // message.
            if (RepReserva.ESTADO == 'P')
            {
                reserva.AceptaReservaExternamente(RepReserva);
            }
        }
        catch (BusinessException BE)
        {
            // Only business errors are caught and shown through MostrarMensajeError; any other
            // exception propagates.
            this.MostrarMensajeError(BE.Message);
        }
        finally
        {
            // Runs whether the call succeeds or throws; Session.Remove on a key that is already
            // gone does nothing, so the caller's second removal has no effect.
            this.Session.Remove("ArrayGestion");
        }
    }

    /// <summary>
    /// Cancelamos la reserva desde los datos almacenados en la sesión
    /// </summary>
    private void CancelaReserva(string[] ArrayGestion)
    {
        try
        {
            // Same lookup order as AceptaReserva: a Rep parameter wins over element 3, and the
            // reservation comes from element 2.
            int intRep = Convert.ToInt32(ArrayGestion[3]);
            if (Request.Params["Rep"] != null)
            {
                intRep = int.Parse(Request.Params["Rep"]);
            }

            RESERVA reserva = new RESERVA(Convert.ToInt32(ArrayGestion[2]));
            RESERVA_REPETICION RepReserva = reserva.ObtenerRepeticion(intRep);

            // The pending state is checked again at click time; any other state leaves the
            // reservation as it is.
            if (RepReserva.ESTADO == 'P')
            {
                reserva.CancelaReservaExternamente(RepReserva);
            }
        }
        catch (BusinessException BE)
        {
            this.MostrarMensajeError(BE.Message);
        }
        finally
        {
            this.Session.Remove("ArrayGestion");
        }
    }

    /// <summary>
    /// "Cambiamos el estado del tipo de recurso a gestionado desde los datos almacenados en la sesión
    /// </summary>
    private void GestionaRecurso(string[] ArrayGestion)
    {
        try
        {
            RESERVA reserva = new RESERVA(Convert.ToInt32(ArrayGestion[2]));

            int intRep = Convert.ToInt32(ArrayGestion[3]);
            if (Request.Params["Rep"] != null)
            {
                intRep = int.Parse(Request.Params["Rep"]);
            }

            // A missing element 4 makes the index throw IndexOutOfRangeException, which the
            // BusinessException handler below does not catch.
            RESERVA_REPETICION_TIPO_RECURSO RepetTipoRec = reserva.ObtenerRepeticionTipoRecurso(intRep, Convert.ToInt32(ArrayGestion[4]));

            if (RepetTipoRec != null)
            {
                // A resource that is already handled is left alone without a message.
                if (!RepetTipoRec.GESTIONADO)
                    reserva.GestionaRecurso(RepetTipoRec);
            }
            else
            {
                label1.Text = Resources.Resource.ErrorGestionyaRealizada;
                label2.Visible = false;
                label3.Visible = false;
                label4.Visible = false;
                label5.Visible = false;
            }
        }
        catch (BusinessException be)
        {
            this.MostrarMensajeError(be.Message);
        }
        finally
        {
            this.Session.Remove("ArrayGestion");
        }
    }

    #endregion
    
    /// <summary>
    /// Acts only while the session still holds the array stored at page load; once it has been
    /// consumed or the session has expired, the click does nothing. The mode is compared
    /// lower-cased, so every mode other than gestiontiporecurso goes to AceptaReserva.
    /// </summary>
    protected void cmdAceptar_Click(object sender, EventArgs e)
    {
        if (this.Session["ArrayGestion"] != null)
        {
            String[] ArrayGestion = (String[])this.Session["ArrayGestion"];

            if (ArrayGestion[1].ToLower() == "gestiontiporecurso")
            {
                GestionaRecurso(ArrayGestion);
            }
            else
            {
                 AceptaReserva(ArrayGestion);
            }

            // Whatever the outcome, label1 ends up showing ProcesoFinalizado and the other labels
            // and both buttons are hidden; business errors are reported separately through
            // MostrarMensajeError.
            label1.Text = Resources.Resource.ProcesoFinalizado;
            label2.Visible = false;
            label3.Visible = false;
            label4.Visible = false;
            label5.Visible = false;
            cmdAceptar.Visible = false;
            cmdCancelar.Visible = false;


            //Eliminamos la sesión ya que la hemos consumido
            this.Session.Remove("ArrayGestion");
        }
    }



    /// <summary>
    /// Procedemos a eliminar la reserva desde los datos almacenados en la sesión
    /// </summary>
    protected void cmdCancelar_Click(object sender, EventArgs e)
    {
        // cmdCancelar is shown only in reservation mode, and it follows the same session check and
        // final display as cmdAceptar_Click.
        if (this.Session["ArrayGestion"] != null)
        {
            String[] ArrayGestion = (String[])this.Session["ArrayGestion"];

            CancelaReserva(ArrayGestion);

            cmdAceptar.Visible = false;
            cmdCancelar.Visible = false;

            label1.Text = Resources.Resource.ProcesoFinalizado;
            label2.Visible = false;
            label3.Visible = false;
            label4.Visible = false;
            label5.Visible = false;

            //Eliminamos la sesión ya que la hemos consumido
            this.Session.Remove("ArrayGestion");
        }
    }
}
