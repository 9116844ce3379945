/*
 * Database-backed tests for the GIS GMP charge and payment view logic. Each test seeds operations,
 * charges, quittances or payments through the DbTest helpers, then opens a UnitOfWork, queries the
 * view BLL classes and checks report cells or the messages from the static quittance-possibility
 * checks.
 */
using System;
using System.Linq;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using Xunit;
using static IS.GTNExpert.BLL.GISGMP.GISGMPCheckupPossibilityOfQuittance;

namespace GISGMP.Tests
{
    public class GISGMPViewTests : DbTest
    {
        [Fact]
        public void ChargeReportsCountSentNotAnnulledChargesPerInspectorate()
        {
            var day = new DateTime(1990, 1, 10);
            var main = AddOperation(0);
            var other = AddOperation(5);
            // Adds a charge dated on the shared day for the given operation. When a status is
            // passed, it also adds a quittance with that status for the charge's supplier bill id.
            Func<long, decimal, bool, string, int?, GISGMPCharge> charge = (operationId, money, isSended, status, quittance) =>
            {
                var added = AddCharge(x => { x.Operation_Id = operationId; x.Money = money; x.BillDate = day; x.IsSended = isSended; x.ChangeStatus = status; });
                if (quittance.HasValue)
                {
                    Add(new GISGMPQuittance() { SupplierBillID = added.BillSupplierBillID, Status = quittance });
                }
                return added;
            };
            charge(main.Id, 20m, true, null, null);
            var matched = charge(other.Id, 100m, true, null, 3);
            // This charge now has quittances with status 3 and status 1, while the 50 charge has
            // only status 3. That difference is what the matched columns are expected to show.
            Add(new GISGMPQuittance() { SupplierBillID = matched.BillSupplierBillID, Status = 1 });
            charge(other.Id, 50m, true, null, 3);
            charge(other.Id, 70m, false, null, 1);
            charge(other.Id, 30m, true, "3", 1);

            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPChargeViewBLL(Rights, uow);
                var report = bll.GetGisGmpChargeQuitanceSummaryReport(day.AddDays(-1), day.AddDays(1));
                Assert.Equal(2, report.GetLength(0));
                // Row 0 expects count 2 and sum 150, from the 100 and 50 charges. The unsent 70
                // charge and the 30 charge with ChangeStatus "3" are left out, and only the 100
                // charge counts as matched.
                Assert.Equal(new object[] { 2, 150m, 1, 100m }, new[] { report[0, 1], report[0, 2], report[0, 3], report[0, 4] });
                Assert.Equal(new object[] { 1, 20m, 0, 0m }, new[] { report[1, 1], report[1, 2], report[1, 3], report[1, 4] });
                Assert.StartsWith("Инспекция", (string)report[1, 0]);

                // Ordering by Amount fixes the row order, so the 20 row comes first and the 250
                // row second.
                var summary = bll.GISGMPChargeSummaryReport(day.AddDays(-1), day.AddDays(1)).OrderBy(x => x.Amount).ToList();
                // Unlike the quittance report, this summary counts all four charges of the other
                // operation: 100 + 50 + 70 + 30 = 250.
                Assert.Equal(new[] { 1, 4 }, summary.Select(x => x.Count));
                Assert.Equal(new[] { 20m, 250m }, summary.Select(x => x.Amount));
                Assert.Equal(4, bll.GetAllByOperationId(other.Id).Count);
            }
        }

        [Fact]
        public void PaymentReportCountsPaymentsPerChargeInspectorate()
        {
            var day = new DateTime(1991, 2, 3);
            var charge = AddCharge(x => x.Operation_Id = AddOperation().Id);
            Add(new GISGMPPayment() { PaymentTypeSupplierBillID = charge.BillSupplierBillID, PaymentTypePaymentDate = day, Money = 10m });
            Add(new GISGMPPayment() { PaymentTypeSupplierBillID = charge.BillSupplierBillID, PaymentTypePaymentDate = day, Money = 15m });
            using (var uow = new UnitOfWork())
            {
                // Both payments share one supplier bill id, so they are expected to fold into a
                // single row: 10 + 15 = 25.
                var row = Assert.Single(new GISGMPPaymentViewBLL(Rights, uow).GISGMPChargeSummaryReport(day, day));
                Assert.Equal(2, row.Count);
                Assert.Equal(25m, row.Amount);
                Assert.StartsWith("Инспекция", row.Name);
            }
        }

        [Fact]
        public void QuittanceIsPossibleOnlyForConfirmedUnmatchedCharge()
        {
            var charge = AddCharge(x => x.IsSended = true);
            Add(new GISGMPQuittance() { SupplierBillID = charge.BillSupplierBillID, Status = 1 });
            GISGMPChargeView view;
            using (var uow = new UnitOfWork())
            {
                // The view is read inside the unit of work, and the checks below only use that
                // object after the unit of work is disposed.
                view = new GISGMPChargeViewBLL(Rights, uow).GetById(charge.Id);
            }
            Assert.Equal("Сквитировано", view.QuittanceStatusTextNew);
            Assert.StartsWith("Начисление уже сквитировано", CheckPossibilityOfQuittanceByCharge(view, true));
            Assert.StartsWith("Нельзя квитировать с выбранным начислением. Начисление уже сквитировано", CheckPossibilityOfQuittanceByPayment(view));
            // Later steps reuse and mutate this one view, so each expected message depends on the
            // fields set in the steps before it.
            view.Annulment = true;
            Assert.Equal("", CheckPossibilityOfQuittanceByCharge(view, true));
            Assert.Equal("", CheckPossibilityOfQuittanceByPayment(view));
            view.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = "uip";
            Assert.Equal("Платёж, по которому создано начисление, был удалён из системы.", CheckPossibilityOfQuittanceByCharge(view, false));

            // Overwrites the loaded status text to act as an unmatched charge. PackageId is set
            // here so the charge check rejects it, while the payment check still returns an empty
            // string.
            view.QuittanceStatusTextNew = "не сквитировано";
            view.PackageId = "pkg";
            Assert.StartsWith("Невозможно квитировать начисление", CheckPossibilityOfQuittanceByCharge(view, true));
            Assert.Equal("", CheckPossibilityOfQuittanceByPayment(view));
            view.IsSended = false;
            Assert.EndsWith("Начисление в обработке!", CheckPossibilityOfQuittanceByPayment(view));
            // With IsSended still false, removing the package id switches the message from in
            // processing to not sent. Setting ErrorText next switches it again to the error status
            // message.
            view.PackageId = null;
            Assert.EndsWith("Начисление не отправленно!", CheckPossibilityOfQuittanceByPayment(view));
            view.ErrorText = "error";
            Assert.EndsWith("Начисление имеет статус \"Ошибка\"!", CheckPossibilityOfQuittanceByPayment(view));
        }
    }
}
