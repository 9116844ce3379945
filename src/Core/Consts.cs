namespace IS.GTNExpert.Core.Data.Consts
{
    /// <summary>
    /// Типы физических лиц
    /// </summary>
    public static class PhysicalPersonTypeConsts
    {
        /// <summary>
        /// Индивидуальный предприниматель
        /// </summary>
        public const long IP = 2;
    }

    /// <summary>
    /// Типы операций
    /// </summary>
    public static class PlatformOperationTypeConsts
    {
        /// <summary>
        /// Протокол-постановление
        /// </summary>
        public const long ProtocolResolution = 12;
    }

    /// <summary>
    /// Типы запроса платежей по начислению
    /// </summary>
    public static class GisGmpTypeQueryByChargeConst
    {
        /// <summary>
        /// Начисления ЕПГУ
        /// </summary>
        public const long Epgu = 1;
    }
}
