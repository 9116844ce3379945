/*
 * Carries the outcome of preparing, validating and saving an item, each as a flag plus a message
 * that errors accumulate into.
 */
using System;

namespace IS.GTNExpert.Platform.BLL.Common
{
    /// <summary>
    /// Тип сообщения
    /// </summary>
    public enum MessageType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Результат сохранения
    /// </summary>
    public class ResultSave
    {
        public bool IsSaved { get; set; }

        /// <summary>
        /// Stays 0 when saving fails or for a delete.
        /// </summary>
        public long Id { get; set; }

        public string Message { get; set; }

        public MessageType MessageType { get; set; }

        public void SetError(string message)
        {
            // Marks the result failed and replaces any earlier message instead of appending to it.
            IsSaved = false;
            Message = message;
            MessageType = MessageType.Error;
        }
    }

    /// <summary>
    /// Результат проверки
    /// </summary>
    public class ValidateResult
    {
        /// <summary>
        /// Defaults to false, so callers set it to true before adding errors, as IsValidate in
        /// AbstractCRUDBLL does.
        /// </summary>
        public bool IsValidate { get; set; }

        public string Message { get; set; }

        public object Data { get; set; }

        /// <summary>
        /// Требуется дальнейшая проверка
        /// </summary>
        public bool IsValidationInProcess { get; set; }

        /// <summary>
        /// Добавить сообщение; ошибка делает результат непрошедшим проверку
        /// </summary>
        public void AddError(string message, MessageType messageType = MessageType.Error)
        {
            if (messageType == MessageType.Error)
            {
                IsValidate = false;
            }
            // Messages join with new lines: errors "A" then "B" give "A", a new line and "B". A
            // warning is added the same way but leaves IsValidate unchanged.
            Message = string.IsNullOrEmpty(Message) ? message : Message + Environment.NewLine + message;
        }

        public void AddWarning(string message)
        {
            AddError(message, MessageType.Warning);
        }
    }

    /// <summary>
    /// Результат подготовки элемента к сохранению
    /// </summary>
    public class PrepareItemResult<T>
    {
        public bool IsSuccessPrepare { get; set; }

        public T Item { get; set; }

        public string Message { get; set; }

        public void AddError(string message)
        {
            // Any error marks preparation failed, whatever came before.
            IsSuccessPrepare = false;
            Message = string.IsNullOrEmpty(Message) ? message : Message + Environment.NewLine + message;
        }
    }
}
