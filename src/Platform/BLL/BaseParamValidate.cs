namespace IS.GTNExpert.Platform.BLL.Param
{
    /// <summary>
    /// Параметры проверки при сохранении
    /// </summary>
    public class BaseParamValidate
    {
    }
}
