namespace IS.GTNExpert.Platform.Core.Data.Enum
{
    /// <summary>
    /// Тип действия над элементом
    /// </summary>
    public enum ExecuteType
    {
        Create,
        Update,
        Edit,
        Delete
    }
}
