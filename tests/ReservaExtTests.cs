/*
 * Tests the page reached from a reservation e-mail link. It accepts or cancels one repetition of a
 * reservation, or marks a requested resource as handled, and shows a message when no action
 * applies. NuevaReserva chains its inserts through last_insert_rowid(): the building's id goes
 * into SALA, the room's id into RESERVA. Later statements use MAX(ID_RESERVA) because
 * last_insert_rowid() changes after each insert. The room's responsible list holds two addresses
 * separated by ';', so the user must be found among several. sqlite3 joins the final row's columns
 * with '|'.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using static GRSalas.Tests.Sitio;

namespace GRSalas.Tests
{
    /// <summary>
    /// Gestión de una reserva o de un recurso desde el enlace de su correo
    /// </summary>
    public class ReservaExtTests
    {
        /// <summary>
        /// Crea una sala del responsable con una reserva pendiente de dos repeticiones y un recurso pedido; devuelve "idReserva|idTipoRecurso"
        /// </summary>
        static string NuevaReserva(string responsable, string estado = "P") => Sql(
            "INSERT INTO EDIFICIO (DESC_EDIFICIO) VALUES ('Edificio Norte');" +
            $"INSERT INTO SALA (ID_EDIFICIO, DESC_SALA, UBICACION, EMAIL_RESPONSABLE) VALUES (last_insert_rowid(), 'Sala Azul', 'Planta 2', 'jefe@ejemplo.es;{responsable}');" +
            "INSERT INTO RESERVA (ID_SALA, EMAIL_SOLICITANTE, EMAIL_PETICIONARIO) VALUES (last_insert_rowid(), 'pedro@ejemplo.es', 'marta@ejemplo.es');" +
            $"INSERT INTO RESERVA_REPETICION SELECT MAX(ID_RESERVA), 1, '2026-12-14', '09:00', '10:30', '{estado}' FROM RESERVA;" +
            "INSERT INTO RESERVA_REPETICION SELECT MAX(ID_RESERVA), 2, '2026-12-21', '16:00', '17:00', 'P' FROM RESERVA;" +
            "INSERT INTO TIPO_RECURSO (DESC_TIPO_RECURSO) VALUES ('Proyector');" +
            "INSERT INTO RESERVA_REPETICION_TIPO_RECURSO SELECT MAX(ID_RESERVA), 1, last_insert_rowid(), 0 FROM RESERVA;" +
            "SELECT MAX(ID_RESERVA), MAX(ID_TIPO_RECURSO) FROM RESERVA, TIPO_RECURSO;");

        /// <summary>
        /// The link carries ;-separated fields encrypted with the site's key file, after a leading
        /// x field. Enlace("GestionReserva;5;1") encrypts "x;GestionReserva;5;1".
        /// </summary>
        static string Enlace(string parametros) => "Views/ReservaExt.aspx?ID=" + Cifrar("x;" + parametros);

        /// <summary>
        /// Reads the state of a single repetition straight from the database, so the tests check
        /// stored results, not only page text.
        /// </summary>
        static string Estado(string idReserva, int repeticion) =>
            Sql($"SELECT ESTADO FROM RESERVA_REPETICION WHERE ID_RESERVA = {idReserva} AND NUM_REPETICION = {repeticion}");

        [Fact]
        public async Task Aceptar_ElResponsableAceptaLaReservaPendiente()
        {
            string email = NuevoUsuario();
            string id = NuevaReserva(email).Split('|')[0];
            HttpClient cliente = Navegador();

            // The signed-out client is sent to login with the link as ReturnUrl. After signing in
            // it returns to the reservation page with the encrypted ID intact.
            Pagina reserva = await IniciarSesion(cliente, email, url: Enlace("GestionReserva;" + id + ";1"));
            Pagina fin = await PostBack(cliente, reserva, new[] { ("cmdAceptar", "Aceptar reserva") });

            Assert.Contains(">Ubicación: Edificio Norte Sala Azul Planta 2<", reserva.Html);
            Assert.Contains(">Solicitante: pedro@ejemplo.es<", reserva.Html);
            Assert.Contains(">Peticionario: marta@ejemplo.es<", reserva.Html);
            // The date is written in the long format of the default Spanish culture, followed by
            // the start and end times.
            Assert.Contains(">Fecha: lunes, 14 de diciembre de 2026 09:00 - 10:30<", reserva.Html);
            Assert.Contains(">Proceso finalizado<", fin.Html);
            // Accepting changes only the repetition named in the link; repetition 2 stays pending.
            Assert.Equal("R", Estado(id, 1));
            Assert.Equal("P", Estado(id, 2));
        }

        [Fact]
        public async Task Cancelar_LaRepeticionDeRep()
        {
            string email = NuevoUsuario();
            string id = NuevaReserva(email).Split('|')[0];
            HttpClient cliente = Navegador();
            await IniciarSesion(cliente, email);

            // The Rep query value takes the place of the repetition in the encrypted ID: the page
            // shows and cancels repetition 2 and leaves 1 pending.
            Pagina reserva = await Get(cliente, Enlace("GestionReserva;" + id + ";1") + "&Rep=2");
            Pagina fin = await PostBack(cliente, reserva, new[] { ("cmdCancelar", "Cancelar reserva") });

            Assert.Contains("21 de diciembre de 2026 16:00 - 17:00<", reserva.Html);
            Assert.Contains(">Proceso finalizado<", fin.Html);
            Assert.Equal("C", Estado(id, 2));
            Assert.Equal("P", Estado(id, 1));
        }

        [Fact]
        public async Task GestionarRecurso_LoMarcaGestionado_YNoDosVeces()
        {
            string email = NuevoUsuario();
            string[] ids = NuevaReserva(email).Split('|');
            // For a resource the link adds the resource type id after the reservation and
            // repetition.
            string enlace = Enlace("GestionTipoRecurso;" + ids[0] + ";1;" + ids[1]);
            HttpClient cliente = Navegador();
            await IniciarSesion(cliente, email);

            Pagina recurso = await Get(cliente, enlace);
            Pagina fin = await PostBack(cliente, recurso, new[] { ("cmdAceptar", "Gestionar recurso") });

            Assert.Contains(">Solicitud de recurso pendiente de gestión: Proyector<", recurso.Html);
            Assert.Contains(">Reserva: Edificio Norte Sala Azul Planta 2<", recurso.Html);
            Assert.Contains(">Fecha: lunes, 14 de diciembre de 2026 09:00 >> 10:30<", recurso.Html);
            Assert.Contains(">Proceso finalizado<", fin.Html);
            Assert.Equal("1", Sql($"SELECT GESTIONADO FROM RESERVA_REPETICION_TIPO_RECURSO WHERE ID_RESERVA = {ids[0]}"));
            // Once GESTIONADO is 1, the same link is refused on a second visit.
            Assert.Contains(">La gestión ya se ha realizado<", (await Get(cliente, enlace)).Html);
        }

        [Fact]
        public async Task Reserva_SinGestionPosible_MuestraSuMensaje()
        {
            string email = NuevoUsuario();
            // The other reservation's room lists only another address, so this user is not its
            // responsible.
            string pendiente = NuevaReserva("jefe2@ejemplo.es").Split('|')[0];
            string aceptada = NuevaReserva(email, "R").Split('|')[0];
            HttpClient cliente = Navegador();
            await IniciarSesion(cliente, email);

            Assert.Contains(">No es responsable de la sala Sala Azul<", (await Get(cliente, Enlace("GestionReserva;" + pendiente + ";1"))).Html);
            Assert.Contains(">La gestión ya se ha realizado<", (await Get(cliente, Enlace("GestionReserva;" + aceptada + ";1"))).Html);
            // Repetition 3 was never inserted, and a link with no ID names no action at all.
            Assert.Contains(">La reserva no existe<", (await Get(cliente, Enlace("GestionReserva;" + aceptada + ";3"))).Html);
            Assert.Contains(">No se ha indicado ninguna gestión<", (await Get(cliente, "Views/ReservaExt.aspx")).Html);
        }
    }
}
