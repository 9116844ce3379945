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
    /// DAO платежей ГИС ГМП
    /// </summary>
    public class GISGMPPaymentDAO : AbstractDAO<GISGMPPayment>, IGISGMPPaymentDAO
    {
        /// <summary>
        /// Статус заявления ЕПГУ "Оплачено"
        /// </summary>
        public const int PaidStatusCode = 21;

        public GISGMPPaymentDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public List<GISGMPPayment> GetByUIP(string uip)
        {
            return Set.Where(x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier == uip).OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// Добавить копию платежа в единицу работы
        /// </summary>
        public GISGMPPayment CreateGISGMPPayment(UnitOfWorkBase uow, GISGMPPayment payment)
        {
            var newPayment = new GISGMPPayment();
            Mapper.CopyObjectProperties(payment, newPayment);
            newPayment.Id = 0;
            uow.Context.Add(newPayment);
            return newPayment;
        }

        /// <summary>
        /// 21, если платеж оплачивает начисление в его периоде (не раньше даты начисления и не меньше суммы), иначе 0.
        /// Заявлению ЕПГУ начисления без статуса 21 он проставляется, и CreatedPayment = 1.
        /// </summary>
        public int CheckLoadPaymentByPeriod(GISGMPCharge charge, GISGMPPayment payment, ref CheckResult checkResult)
        {
            checkResult.CreatedPayment = 0;
            if (!payment.PaymentTypePaymentDate.HasValue || payment.PaymentTypePaymentDate.Value.Date < charge.BillDate.Date || payment.Money < charge.Money)
            {
                return 0;
            }
            if (AddPaidStatus(charge, false))
            {
                checkResult.CreatedPayment = 1;
            }
            return PaidStatusCode;
        }

        /// <summary>
        /// Проставить заявлению ЕПГУ начисления статус 21 по сквитированному (статус не 3) квитированию его УИН
        /// </summary>
        public void CheckLoadPaymentByPeriodForEPGU(GISGMPCharge charge, List<GISGMPQuittance> quittances, bool isEnd)
        {
            if (charge != null && quittances.Any(x => x.SupplierBillID == charge.BillSupplierBillID && x.Status != 3))
            {
                AddPaidStatus(charge, isEnd);
            }
        }

        private bool AddPaidStatus(GISGMPCharge charge, bool isEnd)
        {
            var statuses = uow.Context.Set<EPGUStatementStatus>();
            if (string.IsNullOrEmpty(charge.PguId) || statuses.Any(x => x.PguId == charge.PguId && x.StatusCode == PaidStatusCode))
            {
                return false;
            }
            statuses.Add(new EPGUStatementStatus() { PguId = charge.PguId, StatusCode = PaidStatusCode, StatusDate = DateTime.Now, IsEnd = isEnd });
            uow.SaveChanges();
            return true;
        }
    }
}
