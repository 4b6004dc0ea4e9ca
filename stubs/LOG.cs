// Sustituto de Ralsara.LOG, la librería de trazas del fabricante (no disponible en ningún registro).
// Escribe cada entrada en una línea de la salida de errores del servidor, donde se lee su log.
using System;

namespace Ralsara.LOG
{
    public enum LogType
    {
        COMENTARIO,
        Info
    }

    public class LogEntry
    {
        public LogEntry(LogType tipo, string aplicacion, string clase, string metodo, string usuario, string mensaje)
        {
            Console.Error.WriteLine(String.Join(" | ", DateTime.Now.ToString("s"), tipo, aplicacion, clase + "." + metodo, usuario, mensaje));
        }
    }
}
