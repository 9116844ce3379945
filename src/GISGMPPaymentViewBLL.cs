/*
 * Exposes GISGMPPaymentView records through the generic CRUD base, with both DAO hooks taken from
 * the DAO factory as GISGMPPaymentViewDAO. It adds a summary report over a date range, which goes
 * through a DAO reference obtained once from GetCRUDDAO and cast to the payment view interface.
 */
using System;
using System.Collections.Generic;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.DAL.GISGMP.Interface;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Interface;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.BLL.GISGMP
{
    public class GISGMPPaymentViewBLL : AbstractCRUDBLL<GISGMPPaymentView>
    {
        protected IS.GTNExpert.DAL.GISGMP.Interface.IGISGMPPaymentViewDAO paymentViewDAO;

        protected IS.GTNExpert.DAL.GISGMP.Interface.IGISGMPPaymentViewDAO PaymentViewDAO
        {
            get
            {
                // Filled on first use from GetCRUDDAO; the cast throws InvalidCastException if the
                // factory's DAO does not implement the view interface.
                if (this.paymentViewDAO.IsNull())
                    this.paymentViewDAO = (IS.GTNExpert.DAL.GISGMP.Interface.IGISGMPPaymentViewDAO)this.GetCRUDDAO();

                return this.paymentViewDAO;
            }
        }

        public GISGMPPaymentViewBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return this.GetDAOFactory().GetDAO<GISGMPPaymentViewDAO, IAbstractGetAllDAO>();
        }

        public override IAbstractDAO<GISGMPPaymentView> GetCRUDDAO()
        {
            return this.GetDAOFactory().GetDAO<GISGMPPaymentViewDAO, IAbstractDAO<GISGMPPaymentView>>();
        }

        public List<GISGMPObjectSummaryReportView> GISGMPChargeSummaryReport(DateTime? beginDate, DateTime? endDate)
        {
            // Both nullable dates go straight to the DAO's payment summary report.
            return this.PaymentViewDAO.GISGMPPaymentSummaryReport(beginDate, endDate);
        }
    }
}
