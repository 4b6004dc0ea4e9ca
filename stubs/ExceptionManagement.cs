// Sustituto de Ralsara.ExceptionManagement, la gestión de excepciones del fabricante (no disponible en ningún registro).
using System;

namespace Ralsara.ExceptionManagement
{
    /// <summary>
    /// Excepción que lanzan los componentes de negocio cuando se incumple una regla
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(string mensaje) : base(mensaje) { }
    }
}
