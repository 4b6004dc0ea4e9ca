/*
 * Checks what the master page shows around Default.aspx: the user's name and e-mail, menu items
 * translated into the session's language, sign-out, and the error page rendered in the session's
 * language.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using static GRSalas.Tests.Sitio;

namespace GRSalas.Tests
{
    /// <summary>
    /// Página maestra vista desde Default.aspx, salida y página de error
    /// </summary>
    public class MarcoTests
    {
        [Fact]
        public async Task Default_MuestraMenuEnElIdiomaDeLaSesionYElUsuario()
        {
            // Eight hex characters keep this run's menu texts apart from rows left by earlier runs
            // in the shared database.
            string sufijo = Guid.NewGuid().ToString("N")[..8];
            // MAX(ID_MENU) picks the item just inserted, so only the first item gets a translation
            // for language 2. The second has none, and its Spanish text is expected to show in
            // English too.
            Sql($"INSERT INTO MENU (TEXTO, URL, IMAGE) VALUES ('Reservar {sufijo}', '~/Reservar.aspx', '');" +
                $"INSERT INTO MENU_IDIOMA SELECT MAX(ID_MENU), 2, 'Book {sufijo}' FROM MENU;" +
                $"INSERT INTO MENU (TEXTO, URL, IMAGE) VALUES ('Salas {sufijo}', '~/Salas.aspx', '');");
            HttpClient cliente = Navegador();
            string email = NuevoUsuario(nombre: "Luis", apellido: "Pérez");

            Pagina español = await IniciarSesion(cliente, email);
            // With no Referrer set, the language change is expected to end on Default.aspx.
            Pagina ingles = await Get(cliente, "CambiarIdioma.aspx?lan=en-GB");

            Assert.Contains(">Luis Pérez (" + email + ")<", español.Html);
            Assert.Contains(">Reservar " + sufijo + "<", español.Html);
            Assert.Contains(">Mis preferencias<", español.Html);
            Assert.Equal("/Default.aspx", ingles.Url);
            Assert.Contains(">Book " + sufijo + "<", ingles.Html);
            Assert.Contains(">Salas " + sufijo + "<", ingles.Html);
            Assert.Contains(">My preferences<", ingles.Html);
        }

        [Fact]
        public async Task Salir_CierraLaSesionYVuelveALogin()
        {
            HttpClient cliente = Navegador();
            Pagina inicio = await IniciarSesion(cliente, NuevoUsuario());

            // Setting __EVENTTARGET to the sign-out control's name raises its event on the
            // postback.
            Pagina salida = await PostBack(cliente, inicio, new[] { ("__EVENTTARGET", "ctl00$btnSalir") });

            Assert.Equal("/Login.aspx", salida.Url);
            // After signing out, the protected page sends the client back to login with a
            // ReturnUrl.
            Assert.StartsWith("/Login.aspx?ReturnUrl=", (await Get(cliente, "Default.aspx")).Url);
        }

        [Fact]
        public async Task PageError_MuestraElErrorEnElIdiomaDeLaSesion()
        {
            HttpClient cliente = Navegador();
            // No sign-in: the language lives only in the session, and the error page must still
            // use it.
            await Get(cliente, "CambiarIdioma.aspx?lan=en-GB");

            Assert.Contains("An error has occurred.", (await Get(cliente, "PageError.aspx")).Html);
        }
    }
}
