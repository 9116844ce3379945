namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>
    /// Права пользователя
    /// </summary>
    public class UserRights
    {
    }

    /// <summary>
    /// Инспектор
    /// </summary>
    public class Inspector
    {
        public long Id { get; set; }

        public long? Inspectorate_Id { get; set; }
    }

    /// <summary>
    /// Инспекция
    /// </summary>
    public class Inspectorate
    {
        public long Id { get; set; }

        public long? Code { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Операция (работа)
    /// </summary>
    public class Operation
    {
        public long Id { get; set; }

        public long OperationType_Id { get; set; }

        public long? Inspectorate_Id { get; set; }
    }

    /// <summary>
    /// Опция региона
    /// </summary>
    public class RegionOption
    {
        public long Id { get; set; }

        public string ValueData { get; set; }
    }

    /// <summary>
    /// Проверка прав на действия с элементом
    /// </summary>
    public interface ICheckRightItem
    {
        bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id);

        string GetErrorMessage();
    }
}
