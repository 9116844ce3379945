namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Общие правила ГИС ГМП: версии, документы плательщика, права
    /// </summary>
    public static class GISGMPHelper
    {
        /// <summary>
        /// Истина, если версия 2.x и isVersion2, 1.16.x и isVersion116, или более ранняя и isOlder
        /// </summary>
        public static bool CheckVersionGisGmpFromVersionSmev(string version, bool isVersion2, bool isVersion116, bool isOlder)
        {
            if (IsVersion(version, "2"))
            {
                return isVersion2;
            }
            if (IsVersion(version, "1.16"))
            {
                return isVersion116;
            }
            return isOlder;
        }

        /// <summary>
        /// Поддерживает ли версия новую схему изменений (версия 2.x)
        /// </summary>
        public static bool VersionCheckingForNewChangeScheme(string version)
        {
            return IsVersion(version, "2");
        }

        private static bool IsVersion(string version, string prefix)
        {
            return version != null && (version.Trim() == prefix || version.Trim().StartsWith(prefix + "."));
        }

        /// <summary>
        /// Код документа ГИС ГМП по коду удостоверения личности классификатора налоговых органов (null, если кода нет)
        /// </summary>
        public static int? GetGisGmpDocCodeByIdentityCode(int identityCode)
        {
            switch (identityCode)
            {
                case 21: return 1;
                case 3: return 2;
                case 26: return 3;
                case 24: return 4;
                case 7: return 5;
                case 14: return 6;
                case 23: return 7;
                case 10: return 8;
                case 12: return 9;
                case 15: return 10;
                case 13: return 11;
                case 1: return 13;
                default: return null;
            }
        }

        /// <summary>
        /// Идентификатор плательщика - физ. лица: "1", код документа (2 знака), номер без пробелов, дополненный нулями до 19 знаков;
        /// для версий до 2.x в конце код страны (3 знака)
        /// </summary>
        public static string GetPhysicalIdentifierDocument(string number, int docCode, int countryCode, string version)
        {
            var identifier = "1" + docCode.ToString("00") + number.Replace(" ", "").PadLeft(19, '0');
            if (!VersionCheckingForNewChangeScheme(version))
            {
                identifier += countryCode.ToString("000");
            }
            return identifier;
        }

        /// <summary>
        /// Есть ли права на элемент: у центрального аппарата, для элемента без инспекции и для своей инспекции
        /// </summary>
        public static bool CheckCanRights(long? itemInspectorate_Id, long? currentInspectorate_Id, bool isMain)
        {
            return isMain || !itemInspectorate_Id.HasValue || itemInspectorate_Id == currentInspectorate_Id;
        }
    }
}
