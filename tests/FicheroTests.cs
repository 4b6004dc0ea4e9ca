/*
 * Exercises the file picker page end to end: sign in, open SeleccionarImagen, post the form back
 * with or without a file, then read the result. The uploaded bytes must come back unchanged from
 * MuestraImagen within the same client session.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using static GRSalas.Tests.Sitio;

namespace GRSalas.Tests
{
    /// <summary>
    /// Selección de un fichero en SeleccionarImagen y su lectura en MuestraImagen
    /// </summary>
    public class FicheroTests
    {
        /// <summary>
        /// Posting a button's unique name as a field is what makes ASP.NET raise its click on the
        /// page inside the master's content placeholder.
        /// </summary>
        const string Guardar = "ctl00$ContentPlaceHolder1$cmdGuardar";

        [Fact]
        public async Task Guardar_GuardaElFichero_YMuestraImagenDevuelveSusBytes()
        {
            // Arbitrary bytes, compared byte for byte with what MuestraImagen returns.
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0x10, 0x00 };
            HttpClient cliente = Navegador();
            await IniciarSesion(cliente, NuevoUsuario());
            Pagina seleccion = await Get(cliente, "SeleccionarImagen.aspx");

            // The upload goes as a multipart file part next to the copied hidden state fields.
            Pagina guardada = await PostBack(cliente, seleccion, new[] { (Guardar, "Guardar") }, ("ctl00$ContentPlaceHolder1$FileUpload1", "imagen.png", png));

            Assert.Contains(">Seleccionar fichero<", seleccion.Html);
            // After saving, the page calls a function of the window that contains it.
            Assert.Contains("window.parent.ActualizaBusquedaFichero();", guardada.Html);
            Assert.Equal(png, (await Get(cliente, "Views/MuestraImagen.aspx")).Bytes);
        }

        [Fact]
        public async Task Guardar_SinFichero_Avisa()
        {
            HttpClient cliente = Navegador();
            await IniciarSesion(cliente, NuevoUsuario());

            Pagina respuesta = await PostBack(cliente, await Get(cliente, "SeleccionarImagen.aspx"), new[] { (Guardar, "Guardar") });

            // MostrarAviso renders the message as a startup alert script, and no refresh call may
            // appear.
            Assert.Contains("alert('Debe seleccionar un fichero');", respuesta.Html);
            Assert.DoesNotContain("ActualizaBusquedaFichero", respuesta.Html);
        }

        [Fact]
        public async Task SeleccionarImagen_EscribeLosFormatosDeLaCultura()
        {
            HttpClient cliente = Navegador();
            await IniciarSesion(cliente, NuevoUsuario());
            // The culture is changed after sign-in so its date pattern and decimal separator are
            // written into the page script.
            await Get(cliente, "CambiarIdioma.aspx?lan=en-US");

            Pagina seleccion = await Get(cliente, "SeleccionarImagen.aspx");

            Assert.Contains("var formatoFecha = 'MM/dd/yyyy';", seleccion.Html);
            Assert.Contains("var formatoDecimal = '.';", seleccion.Html);
        }
    }
}
