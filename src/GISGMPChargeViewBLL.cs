/*
 * Reads charge views for reports and lookups through a lazily obtained view DAO. The summary
 * report fetches charges for a date range and groups them by inspectorate code. It writes one row
 * per group into a five-column array and puts the group with code 0 in the final row. The other
 * two methods pass their arguments straight to the DAO.
 */
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using System.Data;
using System.Linq;

namespace IS.GTNExpert.BLL.GISGMP
{
    public class GISGMPChargeViewBLL : AbstractCRUDBLL<GISGMPChargeView>
    {
        protected IGISGMPChargeViewDAO chargesViewDAO;

        protected IGISGMPChargeViewDAO ChargesViewDAO
        {
            get
            {                
                // The DAO is resolved once from the factory and cached. Because the field is
                // protected, a subclass that sets it first bypasses the factory.
                if (chargesViewDAO == null)
                {
                    chargesViewDAO = (IGISGMPChargeViewDAO)GetCRUDDAO();
                }
                return chargesViewDAO;
            }
        }

        public GISGMPChargeViewBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public override IAbstractDAO<GISGMPChargeView> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<GISGMPChargeViewDAO, IAbstractDAO<GISGMPChargeView>>();
        }             

        /// <summary>
        /// Получить фактичесикие начисления (отправленные и не аннулированные) и принятые байзпилинговые квитанции
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public object[,] GetGisGmpChargeQuitanceSummaryReport(DateTime beginDate, DateTime endDate)
        {
            var groupCharges = ChargesViewDAO.GetAll(beginDate, endDate, null, false, false, null).GroupBy(charge => charge.InspectorateCode, charge => charge);
            // There is one row per group, code 0 included. Rows for the non-zero codes come first
            // in grouping order, and the code-0 group, when present, fills the last row; e.g.
            // codes 5, 7, 0 give rows for 5, 7, then 0. The columns are name, count, total amount,
            // quittanced count and quittanced amount.
            object[,] reportRows = new object[groupCharges.Count(), 5];
            int i = 0;

            foreach (var chargeGroups in groupCharges.Where(x => x.Key != 0))
            {
                // First always finds an element, because GroupBy yields no empty groups; the name
                // comes from the group's first charge.
                reportRows[i, 0] = chargeGroups.Select(x => x.InspectorateName).First();
                reportRows[i, 1] = chargeGroups.Count();
                reportRows[i, 2] = chargeGroups.Sum(x => x.BillTotalAmountMoney);
                // A charge counts as quittanced when its status text is non-blank and not exactly
                // "Не сквитировано". This comparison is case-sensitive, unlike the one in the
                // quittance checks.
                var chargesWithStatus = chargeGroups.Where(x => !(string.IsNullOrWhiteSpace(x.QuittanceStatusText) || x.QuittanceStatusText.Equals("Не сквитировано")));
                reportRows[i, 4] = chargesWithStatus.Sum(x => x.BillTotalAmountMoney);
                reportRows[i, 3] = chargesWithStatus.Count();
                i++;
            }

            // After the loop, i equals the number of non-zero groups, which is the index of the
            // last row.
            var analyzeChargesByInspector = groupCharges.FirstOrDefault(x => x.Key == 0);
            if (analyzeChargesByInspector != null)
            {
                reportRows[i, 0] = analyzeChargesByInspector.Select(x => x.InspectorateName).First();
                reportRows[i, 2] = analyzeChargesByInspector.Sum(x => x.BillTotalAmountMoney);
                reportRows[i, 1] = analyzeChargesByInspector.Count();
                var chargesByInspectorWithStatus = analyzeChargesByInspector.Where(x => !(string.IsNullOrWhiteSpace(x.QuittanceStatusText) || x.QuittanceStatusText.Equals("Не сквитировано")));
                reportRows[i, 4] = chargesByInspectorWithStatus.Sum(x => x.BillTotalAmountMoney);
                reportRows[i, 3] = chargesByInspectorWithStatus.Count();
            }
            return reportRows;
        }

        public List<GISGMPObjectSummaryReportView> GISGMPChargeSummaryReport(DateTime beginDate, DateTime endDate)
        {
            return ChargesViewDAO.GISGMPChargeSummaryReport(beginDate, endDate);
        }

        /// <summary>
        /// Получить начисления по идентификатору работы( выбираются все начисления деъеденной работой)
        /// </summary>
        /// <param name="operationId"></param>
        /// <returns></returns>
        public List<GISGMPChargeView> GetAllByOperationId(long operationId)
        {
            return ChargesViewDAO.GetAllByOperationId(operationId, false, false);
        }
    }
}
