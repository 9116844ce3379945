namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// Лицо (юридическое, если не физическое)
    /// </summary>
    public class Person
    {
        public long Id { get; set; }
    }

    /// <summary>
    /// Физическое лицо
    /// </summary>
    public class PhysicalPerson : Person
    {
        public long? PhysicalPersonType_Id { get; set; }

        public string IdentityDocumentNumber { get; set; }

        public string DriverLicense { get; set; }

        public long? IdentityDocumentType_Id { get; set; }

        public IdentityDocumentType IdentityDocumentType { get; set; }
    }

    /// <summary>
    /// Вид удостоверения личности
    /// </summary>
    public class IdentityDocumentType
    {
        public long Id { get; set; }

        /// <summary>
        /// Код по классификатору налоговых органов
        /// </summary>
        public int? Code { get; set; }
    }

    /// <summary>
    /// Данные импорта
    /// </summary>
    public class ImportData
    {
        public long Id { get; set; }

        public string Note { get; set; }
    }
}
