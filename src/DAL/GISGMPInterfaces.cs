using System;
using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.GISGMP.Interface
{
    /// <summary>
    /// DAO начислений ГИС ГМП
    /// </summary>
    public interface IGISGMPChargeDAO
    {
        /// <summary>
        /// Последнее начисление с этим УИН (null, если нет)
        /// </summary>
        GISGMPCharge GetByUIN(string billSupplierBillID);

        long? GetChargeIdByBillSupplierBillID(string billSupplierBillID);

        /// <summary>
        /// Подготовить статус изменения отправленного начисления перед сохранением
        /// </summary>
        void ChangeStatusBeforeSaving(GISGMPCharge item, string version, string storedChangeStatus);
    }

    /// <summary>
    /// DAO платежей ГИС ГМП
    /// </summary>
    public interface IGISGMPPaymentDAO
    {
        List<GISGMPPayment> GetByUIP(string uip);

        GISGMPPayment CreateGISGMPPayment(UnitOfWorkBase uow, GISGMPPayment payment);

        int CheckLoadPaymentByPeriod(GISGMPCharge charge, GISGMPPayment payment, ref CheckResult checkResult);

        void CheckLoadPaymentByPeriodForEPGU(GISGMPCharge charge, List<GISGMPQuittance> quittances, bool isEnd);
    }

    /// <summary>
    /// DAO квитирований ГИС ГМП
    /// </summary>
    public interface IGISGMPQuittanceDAO
    {
        GISGMPQuittance CreateGISGMPQuittance(UnitOfWorkBase uow, GISGMPQuittance quittance);
    }

    /// <summary>
    /// DAO каталога услуг ГИС ГМП
    /// </summary>
    public interface IGISGMPServiceCatalogDAO : IAbstractDAO<GISGMPServiceCatalog>
    {
        GISGMPServiceCatalog GetByCode(string code);
    }

    /// <summary>
    /// DAO отображения платежей ГИС ГМП
    /// </summary>
    public interface IGISGMPPaymentViewDAO
    {
        List<GISGMPObjectSummaryReportView> GISGMPPaymentSummaryReport(DateTime? beginDate, DateTime? endDate);
    }
}

namespace IS.GTNExpert.DAL.GISGMP
{
    /// <summary>
    /// DAO отображения начислений ГИС ГМП
    /// </summary>
    public interface IGISGMPChargeViewDAO
    {
        /// <summary>
        /// Начисления по дате начисления; без флагов - только отправленные и не аннулированные; пустые фильтры не применяются
        /// </summary>
        List<GISGMPChargeView> GetAll(DateTime beginDate, DateTime endDate, long? inspectorate_Id, bool withNotSended, bool withAnnulled, string srvCode);

        List<GISGMPChargeView> GetAllByOperationId(long operationId, bool onlySended, bool onlyNotAnnulled);

        List<GISGMPObjectSummaryReportView> GISGMPChargeSummaryReport(DateTime beginDate, DateTime endDate);
    }
}
