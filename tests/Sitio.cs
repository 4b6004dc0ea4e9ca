/*
 * Helpers shared by every test class. Navegador, Get, Post and PostBack act as a browser against
 * the running site, each returning a Pagina with the final URL, the decoded HTML and the raw
 * bytes. Sql runs the sqlite3 command-line tool on the site's own database to seed and read rows.
 * NuevoUsuario and Cifrar produce data in the forms the site expects: a salted hash for USUARIO,
 * and an encrypted link parameter for ReservaExt. Because all tests share one database file, test
 * parallelization is switched off at assembly level.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Las pruebas comparten la base de datos del sitio arrancado: una a una
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GRSalas.Tests
{
    /// <summary>
    /// El sitio arrancado en 127.0.0.1:8080: navegador con cookies, postbacks y filas en su base de datos SQLite
    /// </summary>
    public static class Sitio
    {
        /// <summary>
        /// The plain password of every NuevoUsuario. The stored form uses USUARIO.ITERACIONES
        /// iterations and the 32 bytes ComprobarContrasena derives, and its nine-character salt
        /// passes the minimum of eight.
        /// </summary>
        public const string Contraseña = "clave";
        // Como la guarda el sitio: "sal:hash" PBKDF2-SHA256 en hexadecimal
        static readonly string ContraseñaGuardada = "salprueba:" + Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(Contraseña, Encoding.UTF8.GetBytes("salprueba"), 100000, HashAlgorithmName.SHA256, 32));
        /// <summary>
        /// Searched once, climbing parent folders from the test output until one holds
        /// src/Web.config. If none does, GetDirectoryName of the root returns null and Path.Combine
        /// throws.
        /// </summary>
        static readonly string Raiz = RaizProyecto(AppContext.BaseDirectory);

        static string RaizProyecto(string carpeta) =>
            File.Exists(Path.Combine(carpeta, "src", "Web.config")) ? carpeta : RaizProyecto(Path.GetDirectoryName(carpeta));

        public static HttpClient Navegador(CookieContainer cookies = null)
        {
            // Each client gets its own cookie container unless one is given, so sessions and
            // language cookies never leak between clients.
            var cliente = new HttpClient(new HttpClientHandler { CookieContainer = cookies ?? new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };
            cliente.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 Chrome/120.0");
            return cliente;
        }

        public record Pagina(string Url, string Html, byte[] Bytes);

        static async Task<Pagina> Leer(HttpResponseMessage respuesta)
        {
            byte[] bytes = await respuesta.Content.ReadAsByteArrayAsync();
            // Redirects are followed, so Url is the path and query of the last request. The HTML
            // is entity-decoded so assertions can hold accents and quotes literally.
            return new Pagina(respuesta.RequestMessage.RequestUri.PathAndQuery, WebUtility.HtmlDecode(Encoding.UTF8.GetString(bytes)), bytes);
        }

        public static async Task<Pagina> Get(HttpClient cliente, string url) => await Leer(await cliente.GetAsync(url));

        /// <summary>
        /// A plain form-encoded post without page state, for pages that read request fields
        /// directly.
        /// </summary>
        public static async Task<Pagina> Post(HttpClient cliente, string url, params (string, string)[] campos) =>
            await Leer(await cliente.PostAsync(url, new FormUrlEncodedContent(campos.Select(c => new System.Collections.Generic.KeyValuePair<string, string>(c.Item1, c.Item2)))));

        /// <summary>
        /// Envía de nuevo el formulario de la página con su estado, los campos dados y, si lo hay, un fichero
        /// </summary>
        public static async Task<Pagina> PostBack(HttpClient cliente, Pagina pagina, (string, string)[] campos, (string campo, string nombre, byte[] datos)? fichero = null)
        {
            var formulario = new MultipartFormDataContent();
            // Copies the ASP.NET hidden fields (__VIEWSTATE, __EVENTVALIDATION and the like)
            // unless the caller supplies the same name, which is how __EVENTTARGET is overridden.
            // The pattern needs the attributes in the order type, name, id, value.
            foreach (Match m in Regex.Matches(pagina.Html, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                if (!campos.Any(c => c.Item1 == m.Groups[1].Value))
                    formulario.Add(new StringContent(m.Groups[2].Value), m.Groups[1].Value);
            foreach (var (nombre, valor) in campos)
                formulario.Add(new StringContent(valor), nombre);
            if (fichero is { } f)
                formulario.Add(new ByteArrayContent(f.datos), f.campo, f.nombre);
            // Posting back to the page's own URL keeps its query, such as ReturnUrl or ID.
            return await Leer(await cliente.PostAsync(pagina.Url, formulario));
        }

        public static async Task<Pagina> IniciarSesion(HttpClient cliente, string email, string contraseña = Contraseña, string url = "Login.aspx")
        {
            Pagina login = await Get(cliente, url);
            // The login form's textbox and submit button names.
            return await PostBack(cliente, login, new[] { ("UsuarioTextBox", email), ("ContrasenaTextBox", contraseña), ("AceptarSbm", "Aceptar") });
        }

        public static string Sql(string sql)
        {
            // .timeout 5000 makes sqlite3 wait up to five seconds while the site holds a lock.
            // Statements in one argument run in order.
            var psi = new ProcessStartInfo("sqlite3", new[] { "-cmd", ".timeout 5000", Path.Combine(Raiz, "src", "App_Data", "GRSalas.db"), sql }) { RedirectStandardOutput = true, RedirectStandardError = true };
            using Process proceso = Process.Start(psi);
            // Standard output is read before WaitForExit so a full pipe cannot block the process.
            string salida = proceso.StandardOutput.ReadToEnd();
            proceso.WaitForExit();
            // A failing statement fails the test, with sqlite3's error text as the message.
            Assert.True(proceso.ExitCode == 0, proceso.StandardError.ReadToEnd());
            return salida.Trim();
        }

        public static string NuevoUsuario(bool activo = true, string nombre = "Ana", string apellido = "García")
        {
            // Ten hex characters of a new Guid give each test its own e-mail, since USUARIO is
            // looked up by EMAIL.
            string email = "u" + Guid.NewGuid().ToString("N")[..10] + "@ejemplo.es";
            Sql($"INSERT INTO USUARIO (EMAIL, CONTRASENA, NOMBRE, APELLIDO1, ACTIVO) VALUES ('{email}', '{ContraseñaGuardada}', '{nombre}', '{apellido}', {(activo ? 1 : 0)})");
            return email;
        }

        /// <summary>
        /// Cifra los parámetros del enlace de un correo con el fichero de claves del sitio, como el programa que envía los correos
        /// </summary>
        public static string Cifrar(string parametros)
        {
            // The key file holds the key and IV as hex lines, the same file Descifrar reads.
            // EncryptCbc pads with PKCS7 as Descifrar expects, and the Base64 is escaped so +, /
            // and = survive the query string.
            string[] claves = File.ReadAllLines(Path.Combine(Raiz, "src", "Claves", "GRSalas.key"));
            using Aes aes = Aes.Create();
            aes.Key = Convert.FromHexString(claves[0]);
            return Uri.EscapeDataString(Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(parametros), Convert.FromHexString(claves[1]))));
        }
    }
}
