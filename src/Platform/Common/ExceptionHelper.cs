using System;
using System.Collections.Generic;

namespace IS.GTNExpert.Platform.Common
{
    /// <summary>
    /// Работа с исключениями
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Сообщение исключения вместе с сообщениями вложенных исключений
        /// </summary>
        public static string GetFullMessage(Exception exception)
        {
            var messages = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }
            return string.Join(Environment.NewLine, messages);
        }
    }

    /// <summary>
    /// Расширения объектов
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }
    }
}
