using IS.Core.Data;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.BLL.Common;

namespace IS.GTNExpert.BLL.Common
{
    /// <summary>
    /// Результат проверки для агента СМЭВ
    /// </summary>
    public class ValidateResultSmevAgent
    {
        public bool IsValidate { get; set; }

        public string ErrorMessage { get; set; }

        public object Data { get; set; }
    }

    /// <summary>
    /// Проверка версии ГИС ГМП сервиса СМЭВ
    /// </summary>
    public static class VersionVerifier
    {
        /// <summary>
        /// Ошибка, если версия ГИС ГМП сервиса отличается от версии системы
        /// </summary>
        public static ValidateResult CheckServiceVersion()
        {
            var result = new ValidateResult() { IsValidate = true };
            var client = new SMEVAgent().GetSMEVServiceClient();
            var serviceVersion = client.GetVersionGISGMP();
            client.Close();
            if (serviceVersion != Current.VersionGISGMP)
            {
                result.AddError("Версия ГИС ГМП сервиса СМЭВ (" + serviceVersion + ") не совпадает с версией ГИС ГМП системы (" + Current.VersionGISGMP + ").");
            }
            return result;
        }
    }
}
