/*
 * Holds the DAOs for quittances, the service catalog and the charge and payment views. The
 * quittance DAO only stages copies in a unit of work for the caller to save. The view DAOs build
 * filtered LINQ queries over their sets and group charges or payments by inspectorate name into
 * summary rows with a count and a sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.GISGMP.Interface;
using IS.GTNExpert.Platform.Common.Utils.Mapping;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.GISGMP
{
    /// <summary>
    /// DAO квитирований ГИС ГМП
    /// </summary>
    public class GISGMPQuittanceDAO : AbstractDAO<GISGMPQuittance>, IGISGMPQuittanceDAO
    {
        public GISGMPQuittanceDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// Добавить копию квитирования в единицу работы
        /// </summary>
        public GISGMPQuittance CreateGISGMPQuittance(UnitOfWorkBase uow, GISGMPQuittance quittance)
        {
            var newQuittance = new GISGMPQuittance();
            // Copying and then zeroing Id means the copy carries no key from the source and goes
            // in as a new row; it is only added here and is written by the caller's SaveChanges.
            Mapper.CopyObjectProperties(quittance, newQuittance);
            newQuittance.Id = 0;
            uow.Context.Add(newQuittance);
            return newQuittance;
        }
    }

    /// <summary>
    /// DAO каталога услуг ГИС ГМП
    /// </summary>
    public class GISGMPServiceCatalogDAO : AbstractDAO<GISGMPServiceCatalog>, IGISGMPServiceCatalogDAO
    {
        public GISGMPServiceCatalogDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public GISGMPServiceCatalog GetByCode(string code)
        {
            // Returns null when the code is absent; there is no ordering, so duplicate codes give
            // an unfixed match.
            return Set.FirstOrDefault(x => x.Code == code);
        }
    }

    /// <summary>
    /// DAO отображения начислений ГИС ГМП
    /// </summary>
    public class GISGMPChargeViewDAO : AbstractDAO<GISGMPChargeView>, IGISGMPChargeViewDAO
    {
        public GISGMPChargeViewDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public List<GISGMPChargeView> GetAll(DateTime beginDate, DateTime endDate, long? inspectorate_Id, bool withNotSended, bool withAnnulled, string srvCode)
        {
            // The flags are negated for Filter, so withNotSended false means only sent rows.
            // Example: GetAll(d, d, null, false, false, null) returns the sent, not annulled
            // charges whose BillDate equals d exactly, because both bounds are inclusive.
            var query = Filter(Set.Where(x => x.BillDate >= beginDate && x.BillDate <= endDate), !withNotSended, !withAnnulled);
            if (inspectorate_Id.HasValue)
            {
                query = query.Where(x => x.Inspectorate_Id == inspectorate_Id);
            }
            if (srvCode != null)
            {
                query = query.Where(x => x.SrvCode == srvCode);
            }
            return query.ToList();
        }

        public List<GISGMPChargeView> GetAllByOperationId(long operationId, bool onlySended, bool onlyNotAnnulled)
        {
            return Filter(Set.Where(x => x.Operation_Id == operationId), onlySended, onlyNotAnnulled).ToList();
        }

        private static IQueryable<GISGMPChargeView> Filter(IQueryable<GISGMPChargeView> query, bool onlySended, bool onlyNotAnnulled)
        {
            if (onlySended)
            {
                query = query.Where(x => x.IsSended);
            }
            if (onlyNotAnnulled)
            {
                // Keeps rows whose Annulment is false or null.
                query = query.Where(x => x.Annulment != true);
            }
            return query;
        }

        /// <summary>
        /// Инспекция начисления (через его операцию)
        /// </summary>
        public long? GetInspectorateIdById(long id)
        {
            // Null both when no charge has this Id and when the charge has no inspectorate.
            return Set.Where(x => x.Id == id).Select(x => x.Inspectorate_Id).FirstOrDefault();
        }

        /// <summary>
        /// Количество и сумма начислений периода по инспекциям
        /// </summary>
        public List<GISGMPObjectSummaryReportView> GISGMPChargeSummaryReport(DateTime beginDate, DateTime endDate)
        {
            // Charges without an inspectorate name form one group under a null Name.
            return Set.Where(x => x.BillDate >= beginDate && x.BillDate <= endDate).GroupBy(x => x.InspectorateName)
                .Select(x => new GISGMPObjectSummaryReportView() { Name = x.Key, Count = x.Count(), Amount = x.Sum(y => y.BillTotalAmountMoney) }).ToList();
        }
    }

    /// <summary>
    /// DAO отображения платежей ГИС ГМП
    /// </summary>
    public class GISGMPPaymentViewDAO : AbstractDAO<GISGMPPaymentView>, IGISGMPPaymentViewDAO
    {
        public GISGMPPaymentViewDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// Количество и сумма платежей по дате оплаты (пустые границы не применяются) по инспекциям
        /// </summary>
        public List<GISGMPObjectSummaryReportView> GISGMPPaymentSummaryReport(DateTime? beginDate, DateTime? endDate)
        {
            // Each bound applies only when given, so (null, null) covers all payments; once a
            // bound is set, rows without a payment date drop out.
            var query = Set.AsQueryable();
            if (beginDate.HasValue)
            {
                query = query.Where(x => x.PaymentTypePaymentDate >= beginDate);
            }
            if (endDate.HasValue)
            {
                query = query.Where(x => x.PaymentTypePaymentDate <= endDate);
            }
            // Same grouping as the charge summary: one row per inspectorate name with its count
            // and the sum of Money.
            return query.GroupBy(x => x.InspectorateName)
                .Select(x => new GISGMPObjectSummaryReportView() { Name = x.Key, Count = x.Count(), Amount = x.Sum(y => y.Money) }).ToList();
        }
    }
}
