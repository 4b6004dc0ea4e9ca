/*
 * Drives the running site through the HTTP clients from Sitio. It covers the login page text,
 * sign-in that succeeds or is rejected, error text from the query, switching language by flag, by
 * CambiarIdioma and by cookie alone, single sign-on, and requests in two languages at once. Each
 * test makes its own user with NuevoUsuario, and most use a fresh Navegador, so no test inherits
 * another's session or language cookie. Expected texts come from the Resource strings of each
 * culture, so the assertions hold only while those texts keep their wording.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using static GRSalas.Tests.Sitio;

namespace GRSalas.Tests
{
    /// <summary>
    /// Login, cambio de idioma y single sign-on
    /// </summary>
    public class AccesoTests
    {
        [Fact]
        public async Task Login_MuestraTextosEnEspañolYUnIdiomaPorFila()
        {
            // A new client carries no session or IDIOMA cookie, so InitializeCulture falls back to
            // IdiomaPorDefecto, and the Spanish labels below depend on that setting.
            Pagina login = await Get(Navegador(), "Login.aspx");

            Assert.Contains(">Usuario<", login.Html);
            Assert.Contains(">Contraseña<", login.Html);
            // sqlite3 prints one row per line, so each culture in IDIOMA must have its own link.
            // With an empty table, Sql returns "" and the loop still checks a link ending in lan=.
            foreach (string cultura in Sql("SELECT CULTURA FROM IDIOMA").Split('\n'))
                Assert.Contains("href='CambiarIdioma.aspx?lan=" + cultura + "'", login.Html);
        }

        [Fact]
        public async Task IniciarSesion_UsuarioActivo_LlegaAReturnUrlOADefault()
        {
            string email = NuevoUsuario();

            Pagina inicio = await IniciarSesion(Navegador(), email);
            // With url set, IniciarSesion first requests SeleccionarImagen.aspx unauthenticated
            // and lands on Login.aspx with a ReturnUrl. Its postback keeps that query, so
            // RedirectFromLoginPage sends the user back there instead of to Default.aspx.
            Pagina pedida = await IniciarSesion(Navegador(), email, url: "SeleccionarImagen.aspx");

            // Url is the path of the last request after HttpClient follows the redirects, not the
            // address first asked for.
            Assert.Equal("/Default.aspx", inicio.Url);
            Assert.Contains("(" + email + ")", inicio.Html);
            Assert.Equal("/SeleccionarImagen.aspx", pedida.Url);
        }

        /// <summary>
        /// Each row reaches a different return of ValidarUsuario. A wrong password fails the hash
        /// check. An inactive user with the right password gets past it to the ACTIVO check. An
        /// empty password is caught before any database lookup.
        /// </summary>
        [Theory]
        [InlineData(true, "otra", "Usuario o contraseña incorrectos")]
        [InlineData(false, Contraseña, "El usuario no está activo")]
        [InlineData(true, "", "Introduzca el usuario y la contraseña")]
        public async Task IniciarSesion_Rechazado_MuestraElMensajeSinEntrar(bool activo, string contraseña, string mensaje)
        {
            HttpClient cliente = Navegador();

            Pagina respuesta = await IniciarSesion(cliente, NuevoUsuario(activo), contraseña);

            Assert.StartsWith("/Login.aspx", respuesta.Url);
            // The error label is expected rendered with an empty display style, i.e. made visible,
            // holding exactly the message.
            Assert.Contains("style=\"display:;\">" + mensaje + "<", respuesta.Html);
            // Same client: a rejected login must leave no forms authentication cookie, so
            // Default.aspx still redirects to the login page.
            Assert.StartsWith("/Login.aspx", (await Get(cliente, "Default.aspx")).Url);
        }

        [Fact]
        public async Task Login_ConError_MuestraElTexto()
        {
            // The query value arrives URL-decoded, so %20 is shown as a space.
            Pagina login = await Get(Navegador(), "Login.aspx?error=Sin%20permiso");

            Assert.Contains(">Sin permiso<", login.Html);
        }

        [Fact]
        public async Task CambiarIdioma_PoneIdiomaYCookie_YBanderaDeLogin()
        {
            HttpClient cliente = Navegador();
            Pagina login = await Get(cliente, "Login.aspx");

            // An image button posts its click as .x and .y coordinates; ctl01 is the second item
            // of the flag repeater, which the test expects to be English.
            Pagina ingles = await PostBack(cliente, login, new[] { ("RpBanderas$ctl01$BanderasImageButton.x", "1"), ("RpBanderas$ctl01$BanderasImageButton.y", "1") });
            Assert.Contains(">User<", ingles.Html);

            // CambiarIdioma is expected to return to the referring page, so the Referrer is set to
            // check it lands back on Login.aspx.
            cliente.DefaultRequestHeaders.Referrer = new System.Uri(cliente.BaseAddress, "Login.aspx");
            Pagina español = await Get(cliente, "CambiarIdioma.aspx?lan=es-ES");
            Assert.Equal("/Login.aspx", español.Url);
            Assert.Contains(">Usuario<", español.Html);

            // A client holding only the IDIOMA cookie: GetCookies copies it into a session that
            // has no language yet, so English shows without any postback. The cookie host must
            // match Navegador's base address or it is not sent.
            var soloCookie = new CookieContainer();
            soloCookie.Add(new Cookie("IDIOMA", "en-GB", "/", "127.0.0.1"));
            Assert.Contains(">Password<", (await Get(Navegador(soloCookie), "Login.aspx")).Html);
        }

        [Fact]
        public async Task SingleSignOn_EntraConElIdiomaPedido()
        {
            HttpClient cliente = Navegador();

            // Fields go straight into a form post with no page state; sign-in and language both
            // come from that single request.
            Pagina inicio = await Post(cliente, "SingleSignOn.aspx", ("correo", NuevoUsuario()), ("passwd", Contraseña), ("Idioma", "en-GB"));

            Assert.Equal("/Default.aspx", inicio.Url);
            Assert.Contains("My preferences", inicio.Html);
        }

        [Fact]
        public async Task Idioma_PeticionesALaVezEnDosIdiomas_CadaUnaEnElSuyo()
        {
            HttpClient ingles = Navegador(), español = Navegador();
            await Post(ingles, "SingleSignOn.aspx", ("correo", NuevoUsuario()), ("passwd", Contraseña), ("Idioma", "en-GB"));
            await Post(español, "SingleSignOn.aspx", ("correo", NuevoUsuario()), ("passwd", Contraseña), ("Idioma", "es-ES"));

            // Forty requests at once, even indexes on the English client and odd on the Spanish
            // one. Each must render in its own session's language, because InitializeCulture sets
            // the culture per request thread.
            Pagina[] paginas = await Task.WhenAll(Enumerable.Range(0, 40).Select(i => Get(i % 2 == 0 ? ingles : español, "Default.aspx")));

            for (int i = 0; i < paginas.Length; i++)
                Assert.Contains(i % 2 == 0 ? "My preferences" : "Mis preferencias", paginas[i].Html);
        }

        [Fact]
        public async Task SingleSignOn_IdiomaDesconocido_EntraEnElIdiomaPorDefecto()
        {
            // An unknown culture ends on the default language instead of failing the sign-in.
            Pagina inicio = await Post(Navegador(), "SingleSignOn.aspx", ("correo", NuevoUsuario()), ("passwd", Contraseña), ("Idioma", "xx-XX"));

            Assert.Equal("/Default.aspx", inicio.Url);
            Assert.Contains("Mis preferencias", inicio.Html);
        }

        [Fact]
        public async Task SingleSignOn_SinCredencialesValidas_VuelveALogin()
        {
            HttpClient cliente = Navegador();

            // A wrong password renders the same error as Login.aspx. A bare GET with no fields
            // then ends exactly on Login.aspx, with no query.
            Pagina erronea = await Post(cliente, "SingleSignOn.aspx", ("correo", NuevoUsuario()), ("passwd", "otra"));
            Pagina vacia = await Get(cliente, "SingleSignOn.aspx");

            Assert.Contains("style=\"display:;\">Usuario o contraseña incorrectos<", erronea.Html);
            Assert.StartsWith("/Login.aspx", (await Get(cliente, "Default.aspx")).Url);
            Assert.Equal("/Login.aspx", vacia.Url);
        }
    }
}
