using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// Отображение начисления ГИС ГМП
    /// </summary>
    public class GISGMPChargeView
    {
        public long Id { get; set; }

        public DateTime BillDate { get; set; }

        public string SrvCode { get; set; }

        public string PackageId { get; set; }

        public bool IsSended { get; set; }

        public string ErrorText { get; set; }

        public bool? Annulment { get; set; }

        public decimal BillTotalAmountMoney { get; set; }

        public string QuittanceStatusText { get; set; }

        public string QuittanceStatusTextNew { get; set; }

        public string PaymentTypePaymentIdentificationDataTypeSystemIdentifier { get; set; }

        public long? Operation_Id { get; set; }

        public long? Inspectorate_Id { get; set; }

        public long? InspectorateCode { get; set; }

        public string InspectorateName { get; set; }
    }

    /// <summary>
    /// Отображение платежа ГИС ГМП
    /// </summary>
    public class GISGMPPaymentView
    {
        public long Id { get; set; }

        public DateTime? PaymentTypePaymentDate { get; set; }

        public decimal Money { get; set; }

        /// <summary>
        /// Инспекция начисления, оплаченного платежом
        /// </summary>
        public string InspectorateName { get; set; }
    }

    /// <summary>
    /// Отображение лица
    /// </summary>
    public class PersonView
    {
        public long Id { get; set; }

        /// <summary>
        /// "ЮЛ", "ФЛ" или "ИП"
        /// </summary>
        public string PersonGroupName { get; set; }
    }

    /// <summary>
    /// Отображение заявления ЕПГУ
    /// </summary>
    public class EPGUStatementView
    {
        public long Id { get; set; }

        public string PguId { get; set; }

        public bool? IsPhysical { get; set; }

        public long? PhysicalPersonGroup { get; set; }
    }

    /// <summary>
    /// Строка сводного отчёта: инспекция, количество и сумма
    /// </summary>
    public class GISGMPObjectSummaryReportView
    {
        public string Name { get; set; }

        public int Count { get; set; }

        public decimal Amount { get; set; }
    }
}
