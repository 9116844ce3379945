using System;
using System.ComponentModel.DataAnnotations;
using IS.GTNExpert.Platform.Core.Data;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// Начисление ГИС ГМП
    /// </summary>
    public class GISGMPCharge
    {
        public long Id { get; set; }

        /// <summary>
        /// УИН
        /// </summary>
        [StringLength(25)]
        public string BillSupplierBillID { get; set; }

        public DateTime BillDate { get; set; }

        public decimal Money { get; set; }

        /// <summary>
        /// Код услуги
        /// </summary>
        public string SrvCode { get; set; }

        /// <summary>
        /// Заявление ЕПГУ
        /// </summary>
        public string PguId { get; set; }

        public int? MultiplierSize { get; set; }

        /// <summary>
        /// Пакет, в котором начисление обрабатывается
        /// </summary>
        public string PackageId { get; set; }

        public bool IsSended { get; set; }

        /// <summary>
        /// Статус изменения: "2" уточнение, "3" аннулирование, "4" деаннулирование
        /// </summary>
        public string ChangeStatus { get; set; }

        public DateTime? ChangeDate { get; set; }

        public string ErrorText { get; set; }

        public string BudgetIndexStatus { get; set; }

        public string BudgetIndexTaxDocNumber { get; set; }

        public long? Person_Id { get; set; }

        public Person Person { get; set; }

        public long? Operation_Id { get; set; }

        public Operation Operation { get; set; }

        /// <summary>
        /// УИП платежа, по которому создано начисление
        /// </summary>
        [StringLength(32)]
        public string PaymentTypePaymentIdentificationDataTypeSystemIdentifier { get; set; }
    }

    /// <summary>
    /// Платеж ГИС ГМП
    /// </summary>
    public class GISGMPPayment
    {
        public long Id { get; set; }

        /// <summary>
        /// УИП
        /// </summary>
        [StringLength(32)]
        public string PaymentTypePaymentIdentificationDataTypeSystemIdentifier { get; set; }

        /// <summary>
        /// УИН оплаченного начисления
        /// </summary>
        public string PaymentTypeSupplierBillID { get; set; }

        public DateTime? PaymentTypePaymentDate { get; set; }

        public decimal Money { get; set; }
    }

    /// <summary>
    /// Квитирование ГИС ГМП
    /// </summary>
    public class GISGMPQuittance
    {
        public long Id { get; set; }

        public string SupplierBillID { get; set; }

        /// <summary>
        /// Статус (3 - не сквитировано)
        /// </summary>
        public int? Status { get; set; }
    }

    /// <summary>
    /// Услуга каталога ГИС ГМП
    /// </summary>
    public class GISGMPServiceCatalog
    {
        public long Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Тип лица: 2 - ЮЛ, 3 - ФЛ, 4 - ИП
        /// </summary>
        public int? PersonTypeGroup { get; set; }
    }

    /// <summary>
    /// Статус заявления ЕПГУ
    /// </summary>
    public class EPGUStatementStatus
    {
        public long Id { get; set; }

        public string PguId { get; set; }

        public int StatusCode { get; set; }

        public DateTime StatusDate { get; set; }

        public bool IsEnd { get; set; }
    }

    /// <summary>
    /// Результат проверки загруженного платежа
    /// </summary>
    public class CheckResult
    {
        /// <summary>
        /// Создан ли статус оплаты заявления
        /// </summary>
        public int? CreatedPayment { get; set; }
    }
}
