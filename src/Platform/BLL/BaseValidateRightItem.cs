using IS.GTNExpert.Platform.Core.Data;

namespace IS.GTNExpert.Platform.BLL.Validate
{
    /// <summary>
    /// Проверка прав по инспекции элемента
    /// </summary>
    public class BaseValidateRightItem : ICheckRightItem
    {
        /// <summary>
        /// Истина, если у элемента нет инспекции или она совпадает с инспекцией инспектора
        /// </summary>
        public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            itemInspectorate_Id = null;
            var property = item.GetType().GetProperty("Inspectorate_Id");
            if (property != null)
            {
                itemInspectorate_Id = (long?)property.GetValue(item);
            }
            return !itemInspectorate_Id.HasValue || (inspector != null && inspector.Inspectorate_Id == itemInspectorate_Id);
        }

        public string GetErrorMessage()
        {
            return "Отсутствуют права на действия с записью другой инспекции";
        }
    }
}
