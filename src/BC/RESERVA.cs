/*
 * Loads a room booking and its numbered repetitions from the database and changes their state. The
 * RESERVA constructor must find the row first, because every other method filters by its
 * ID_RESERVA; if no row exists, ID_RESERVA stays 0 and SALA stays null. Repetitions and resource
 * requests are rebuilt from fresh queries on each call. Updates are conditional, so a second
 * attempt on an item that was already handled raises a BusinessException instead of overwriting
 * it.
 */
using System;
using System.Data;
using System.Globalization;
using Ralsara.ExceptionManagement;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Reserva de una sala, con sus repeticiones (ESTADO 'P' pendiente, 'R' reservada, 'C' cancelada)
    /// </summary>
    public class RESERVA
    {
        public int ID_RESERVA { get; set; }
        public string EMAIL_SOLICITANTE { get; set; }
        public string EMAIL_PETICIONARIO { get; set; }
        public SALA SALA { get; set; }

        public RESERVA(int idReserva)
        {
            DataTable dtReserva = BD.Consulta("SELECT * FROM RESERVA WHERE ID_RESERVA = @p0", idReserva);
            if (dtReserva.Rows.Count > 0)
            {
                DataRow fila = dtReserva.Rows[0];
                ID_RESERVA = idReserva;
                EMAIL_SOLICITANTE = fila["EMAIL_SOLICITANTE"].ToString();
                EMAIL_PETICIONARIO = fila["EMAIL_PETICIONARIO"].ToString();
                // The room is built with its own query, so loading a booking costs two queries.
                SALA = new SALA(Convert.ToInt32(fila["ID_SALA"]));
            }
        }

        /// <summary>
        /// Devuelve la repetición indicada de la reserva, o null si no existe
        /// </summary>
        public RESERVA_REPETICION ObtenerRepeticion(int numRepeticion)
        {
            DataTable dtRepeticion = BD.Consulta("SELECT * FROM RESERVA_REPETICION WHERE ID_RESERVA = @p0 AND NUM_REPETICION = @p1", ID_RESERVA, numRepeticion);
            if (dtRepeticion.Rows.Count == 0)
            {
                return null;
            }
            DataRow fila = dtRepeticion.Rows[0];
            // FECHA must be stored as text in yyyy-MM-dd form, and the hours as invariant time
            // strings such as 09:30:00; any other format makes ParseExact or Parse throw. The
            // repetition shares this booking's SALA object and points back to this booking.
            return new RESERVA_REPETICION()
            {
                NUM_REPETICION = numRepeticion,
                FECHA = DateTime.ParseExact(fila["FECHA"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                HORA_INI = TimeSpan.Parse(fila["HORA_INI"].ToString(), CultureInfo.InvariantCulture),
                HORA_FIN = TimeSpan.Parse(fila["HORA_FIN"].ToString(), CultureInfo.InvariantCulture),
                ESTADO = Convert.ToChar(fila["ESTADO"]),
                SALA = SALA,
                RESERVA = this
            };
        }

        /// <summary>
        /// Devuelve la solicitud del tipo de recurso en la repetición indicada, o null si no existe
        /// </summary>
        public RESERVA_REPETICION_TIPO_RECURSO ObtenerRepeticionTipoRecurso(int numRepeticion, int idTipoRecurso)
        {
            DataTable dtRecurso = BD.Consulta("SELECT R.GESTIONADO, T.DESC_TIPO_RECURSO FROM RESERVA_REPETICION_TIPO_RECURSO R JOIN TIPO_RECURSO T ON T.ID_TIPO_RECURSO = R.ID_TIPO_RECURSO " +
                                              "WHERE R.ID_RESERVA = @p0 AND R.NUM_REPETICION = @p1 AND R.ID_TIPO_RECURSO = @p2", ID_RESERVA, numRepeticion, idTipoRecurso);
            if (dtRecurso.Rows.Count == 0)
            {
                return null;
            }
            // This calls ObtenerRepeticion, which adds a third query. RESERVA_REPETICION would be
            // null if the repetition row were missing even though the resource row exists.
            return new RESERVA_REPETICION_TIPO_RECURSO()
            {
                GESTIONADO = Convert.ToBoolean(dtRecurso.Rows[0]["GESTIONADO"]),
                TIPO_RECURSO = new TIPO_RECURSO() { ID_TIPO_RECURSO = idTipoRecurso, DESC_TIPO_RECURSO = dtRecurso.Rows[0]["DESC_TIPO_RECURSO"].ToString() },
                RESERVA_REPETICION = ObtenerRepeticion(numRepeticion)
            };
        }

        /// <summary>
        /// Pasa la repetición pendiente a reservada
        /// </summary>
        public void AceptaReservaExternamente(RESERVA_REPETICION repeticion)
        {
            CambiaEstado(repeticion, 'R');
        }

        /// <summary>
        /// Pasa la repetición pendiente a cancelada
        /// </summary>
        public void CancelaReservaExternamente(RESERVA_REPETICION repeticion)
        {
            CambiaEstado(repeticion, 'C');
        }

        /// <summary>
        /// Marca como gestionada la solicitud del tipo de recurso
        /// </summary>
        public void GestionaRecurso(RESERVA_REPETICION_TIPO_RECURSO recurso)
        {
            // Because of the GESTIONADO = 0 condition, the update touches no row when the request
            // was already handled or does not exist, and that zero count is reported as an
            // already-done error. recurso.GESTIONADO is set only after the update succeeds.
            if (BD.Ejecuta("UPDATE RESERVA_REPETICION_TIPO_RECURSO SET GESTIONADO = 1 WHERE ID_RESERVA = @p0 AND NUM_REPETICION = @p1 AND ID_TIPO_RECURSO = @p2 AND GESTIONADO = 0",
                           ID_RESERVA, recurso.RESERVA_REPETICION.NUM_REPETICION, recurso.TIPO_RECURSO.ID_TIPO_RECURSO) == 0)
            {
                throw new BusinessException(Resources.Resource.ErrorGestionyaRealizada);
            }
            recurso.GESTIONADO = true;
        }

        //Sólo se gestiona una repetición que sigue pendiente
        private void CambiaEstado(RESERVA_REPETICION repeticion, char estado)
        {
            // ESTADO is passed as a one-character string. Only a row still in 'P' matches, so
            // accepting and then cancelling the same repetition fails on the second call. The
            // in-memory ESTADO changes only after the database update matched a row.
            if (BD.Ejecuta("UPDATE RESERVA_REPETICION SET ESTADO = @p0 WHERE ID_RESERVA = @p1 AND NUM_REPETICION = @p2 AND ESTADO = 'P'",
                           estado.ToString(), ID_RESERVA, repeticion.NUM_REPETICION) == 0)
            {
                throw new BusinessException(Resources.Resource.ErrorGestionyaRealizada);
            }
            repeticion.ESTADO = estado;
        }
    }

    /// <summary>
    /// A plain data holder filled by ObtenerRepeticion; setting its fields changes nothing in the
    /// database.
    /// </summary>
    public class RESERVA_REPETICION
    {
        public int NUM_REPETICION { get; set; }
        public DateTime FECHA { get; set; }
        public TimeSpan HORA_INI { get; set; }
        public TimeSpan HORA_FIN { get; set; }
        public char ESTADO { get; set; }
        public SALA SALA { get; set; }
        public RESERVA RESERVA { get; set; }
    }

    public class RESERVA_REPETICION_TIPO_RECURSO
    {
        public bool GESTIONADO { get; set; }
        public TIPO_RECURSO TIPO_RECURSO { get; set; }
        public RESERVA_REPETICION RESERVA_REPETICION { get; set; }
    }
}
