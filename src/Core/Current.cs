namespace IS.Core.Data
{
    /// <summary>
    /// Контекст текущего пользователя; задаётся вызывающим приложением
    /// </summary>
    public static class Current
    {
        public static long? Inspector_Id { get; set; }

        public static long? Inspectorate_Id { get; set; }

        /// <summary>
        /// Пользователь центрального аппарата
        /// </summary>
        public static bool IsMain { get; set; }

        /// <summary>
        /// Версия ГИС ГМП, с которой работает система
        /// </summary>
        public static string VersionGISGMP { get; set; }
    }
}
