/*
 * Exercises GISGMPPaymentBLL loading payments and quittances by charge UIN, by payment UIP and by
 * payer identity document. Input comes from lists the test passes or, when those are null, from
 * the static SMEVServiceClient lists that the base constructor empties. Requests the BLL sends are
 * recorded in lists of the same class, which the tests compare afterwards. Option 221 and
 * Current.VersionGISGMP decide which version paths are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.Core.Data;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.BLL.GISGMP.Fake;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.BLL;
using Xunit;
using static IS.GTNExpert.DAL.Common.SMEVServiceReference.SMEVServiceClient;

namespace GISGMP.Tests
{
    public class GISGMPPaymentBLLTests : DbTest
    {
        /// <summary>
        /// The BLL and its RegionOptionBLL share one unit of work, so options are read through the
        /// same context.
        /// </summary>
        private static GISGMPPaymentBLL NewBLL(UnitOfWork uow)
        {
            return new GISGMPPaymentBLL(Rights, uow, new RegionOptionBLL(Rights, uow));
        }

        private static GISGMPPayment Payment(string uin, decimal money, DateTime date)
        {
            // Each payment gets its own NewUin as system identifier, so two payments for one
            // charge stay distinct.
            return new GISGMPPayment() { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = NewUin(), PaymentTypeSupplierBillID = uin, PaymentTypePaymentDate = date, Money = money };
        }

        private static int StatementStatuses(string pguId)
        {
            using (var uow = new UnitOfWork())
            {
                // Counts status rows with code 21 for a statement, which shows whether loading
                // marked it.
                return uow.Context.Set<EPGUStatementStatus>().Count(x => x.PguId == pguId && x.StatusCode == 21);
            }
        }

        [Fact]
        public void LoadByChargeStoresSuppliedPaymentsAndPaysEpguStatement()
        {
            var charge = AddCharge(x => x.PguId = "pgu-" + x.BillSupplierBillID);
            // Two payments of 100 each for a charge of 100, plus one quittance with Status 1, are
            // passed in directly with the last flag set to true.
            var payments = new List<GISGMPPayment>() { Payment(charge.BillSupplierBillID, 100m, DateTime.Today), Payment(charge.BillSupplierBillID, 100m, DateTime.Today) };
            var quittances = new List<GISGMPQuittance>() { new GISGMPQuittance() { SupplierBillID = charge.BillSupplierBillID, Status = 1 } };
            List<GISGMPQuittance> quittanceList;
            List<GISGMPPayment> paymentList;
            int created;
            using (var uow = new UnitOfWork())
            {
                NewBLL(uow).LoadGISGMPPaymentByCharge(payments, quittances, charge.BillSupplierBillID, true, out quittanceList, out paymentList, out created);
                // created is 1 for these two payments, and the second one is then found by its
                // system identifier.
                Assert.Equal(1, created);
                string message;
                Assert.NotNull(NewBLL(uow).GetBySystemIdentifier(payments[1].PaymentTypePaymentIdentificationDataTypeSystemIdentifier, out message));
            }
            Assert.Equal(2, paymentList.Count);
            Assert.Single(quittanceList);
            // The charge's statement got exactly one status 21 row.
            Assert.Equal(1, StatementStatuses(charge.PguId));

            var cheap = AddCharge(x => x.PguId = "pgu-" + x.BillSupplierBillID);
            var early = AddCharge(x => x.PguId = "pgu-" + x.BillSupplierBillID);
            // Added to the static service list, because the quittances argument below is null.
            Quittances.Add(new GISGMPQuittance() { SupplierBillID = cheap.BillSupplierBillID, Status = 3 });
            using (var uow = new UnitOfWork())
            {
                var bll = NewBLL(uow);
                // One payment of 99 against a charge of 100, and one dated the day before its
                // charge's BillDate, which AddCharge sets to today.
                bll.LoadGISGMPPaymentByCharge(new List<GISGMPPayment>() { Payment(cheap.BillSupplierBillID, 99m, DateTime.Today), Payment(early.BillSupplierBillID, 100m, DateTime.Today.AddDays(-1)) },
                    null, cheap.BillSupplierBillID, false, out quittanceList, out paymentList, out created);
                Assert.Equal(0, created);
                Assert.Equal(2, paymentList.Count);
                // Exactly one quittance row exists for cheap, and it is the one from the service
                // list with Status 3.
                Assert.Single(uow.Context.Set<GISGMPQuittance>().Where(x => x.SupplierBillID == cheap.BillSupplierBillID));
            }
            Assert.Equal(3, Assert.Single(quittanceList).Status);
            // Neither charge's statement got a status 21 row.
            Assert.Equal(0, StatementStatuses(cheap.PguId) + StatementStatuses(early.PguId));
        }

        [Fact]
        public void LoadByChargeRequestsPaymentsFromService()
        {
            var charge = AddCharge();
            // Only the first payment matches the charge's UIN; the second uses a new, unrelated
            // one.
            Payments.Add(Payment(charge.BillSupplierBillID, 100m, DateTime.Today));
            Payments.Add(Payment(NewUin(), 100m, DateTime.Today));
            Quittances.Add(new GISGMPQuittance() { SupplierBillID = charge.BillSupplierBillID, Status = 1 });
            List<GISGMPQuittance> quittanceList;
            List<GISGMPPayment> paymentList;
            int created;
            using (var uow = new UnitOfWork())
            {
                NewBLL(uow).LoadGISGMPPaymentByCharge(null, null, charge.BillSupplierBillID, false, out quittanceList, out paymentList, out created);
            }
            // With null inputs, the BLL takes the service lists and keeps only the matching
            // payment.
            Assert.Equal(Payments[0].PaymentTypePaymentIdentificationDataTypeSystemIdentifier, Assert.Single(paymentList).PaymentTypePaymentIdentificationDataTypeSystemIdentifier);
            Assert.Single(quittanceList);
            using (var uow = new UnitOfWork())
            {
                // The matching payment is stored once, and the charge view reports the quittance
                // state.
                Assert.Single(uow.Context.Set<GISGMPPayment>().Where(x => x.PaymentTypeSupplierBillID == charge.BillSupplierBillID));
                Assert.Equal("Сквитировано", new GISGMPChargeViewBLL(Rights, uow).GetById(charge.Id).QuittanceStatusText);
            }

            // Under option 221 "1.16.2", the same call returns both lists empty.
            SetOption(221, "1.16.2");
            using (var uow = new UnitOfWork())
            {
                NewBLL(uow).LoadGISGMPPaymentByCharge(null, null, charge.BillSupplierBillID, false, out quittanceList, out paymentList, out created);
            }
            Assert.Empty(paymentList);
            Assert.Empty(quittanceList);
        }

        [Fact]
        public void LoadByPaymentSendsRequestAndNotesImport()
        {
            var importData = Add(new ImportData());
            var uip = "1".PadLeft(32, '0');
            using (var uow = new UnitOfWork())
            {
                var bll = NewBLL(uow);
                // A UIP must be 32 characters, so the 10-character one is refused before any
                // request is queued.
                Assert.Equal("Заполните УИП. УИП должен состоять из 32 символов.", bll.LoadGISGMPPaymentByPayment(importData.Id, "0123456789").Message);
                Assert.Empty(PaymentRequests);
                Assert.True(bll.LoadGISGMPPaymentByPayment(importData.Id, uip).IsSaved);
            }
            // The accepted UIP is recorded once, and the import row gets its note.
            Assert.Equal(new[] { uip }, PaymentRequests);
            Assert.Equal("Запрос платежа завершен. Ожидайте ответа от ГИС ГМП!", Load<ImportData>(importData.Id).Note);

            // Option 221 "1.16.2" refuses the request. Also setting Current.VersionGISGMP to that
            // value gives a different message about the service version, while
            // SMEVServiceClient.VersionGISGMP stays "2.1.1".
            SetOption(221, "1.16.2");
            using (var uow = new UnitOfWork())
            {
                Assert.Equal("Версия ГИС ГМП 1.16.2 не поддерживает метод запроса платежей по УИП.", NewBLL(uow).LoadGISGMPPaymentByPayment(importData.Id, uip).Message);
                Current.VersionGISGMP = "1.16.2";
                Assert.StartsWith("Версия ГИС ГМП сервиса СМЭВ", NewBLL(uow).LoadGISGMPPaymentByPayment(importData.Id, uip).Message);
            }
            // Neither refused call added a request.
            Assert.Single(PaymentRequests);
        }

        [Fact]
        public void LoadByIdentityDocumentSendsPayerIdentifier()
        {
            var importData = Add(new ImportData());
            using (var uow = new UnitOfWork())
            {
                var bll = NewBLL(uow);
                // A blank number and a document type of "x" are each refused with their own
                // message.
                Assert.Equal("Не заполнено поле \"Номер удостоверения личности\".", bll.LoadGISGMPPaymentByIdentityDocument(importData.Id, " ", "1").Message);
                Assert.Equal("Некорректно указан вид удостоверения личности.", bll.LoadGISGMPPaymentByIdentityDocument(importData.Id, "45 01 123456", "x").Message);
                Assert.True(bll.LoadGISGMPPaymentByIdentityDocument(importData.Id, "45 01 123456", "1").IsSaved);
                Current.VersionGISGMP = "1.16.2";
                // With Current.VersionGISGMP at "1.16.2", the payer identifier is refused, so only
                // one request is recorded.
                Assert.StartsWith("Идентификатор плательщика сформирован некорректно.", bll.LoadGISGMPPaymentByIdentityDocument(importData.Id, "45 01 123456", "1").Message);
            }
            // The recorded identifier ends with the document number, spaces removed.
            Assert.Equal(new[] { "1010000000004501123456" }, PayerIdentifierRequests);
        }

        /// <summary>
        /// Matches the out-parameter signature of both GetBySystemIdentifier methods, so one loop
        /// can test both.
        /// </summary>
        private delegate GISGMPPayment FindPayment(string uip, out string message);

        [Fact]
        public void GetBySystemIdentifierReportsDuplicates()
        {
            var single = Add(Payment(NewUin(), 5m, DateTime.Today));
            var same = Add(Payment(NewUin(), 5m, DateTime.Today));
            var uip = same.PaymentTypePaymentIdentificationDataTypeSystemIdentifier;
            // A second payment with the same UIP, date and money as same.
            Add(new GISGMPPayment() { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = uip, PaymentTypePaymentDate = DateTime.Today, Money = 5m });
            var differing = Add(Payment(NewUin(), 5m, new DateTime(2020, 1, 2)));
            var differingUip = differing.PaymentTypePaymentIdentificationDataTypeSystemIdentifier;
            // A second payment with differingUip but a different amount and no date.
            Add(new GISGMPPayment() { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = differingUip, Money = 7m });
            using (var uow = new UnitOfWork())
            {
                var fake = new FakeGISGMPPaymentBLL(Rights, uow);
                Assert.Equal(single.Money, fake.GetById(single.Id).Money);
                foreach (var find in new FindPayment[] { NewBLL(uow).GetBySystemIdentifier, fake.GetBySystemIdentifier })
                {
                    string message;
                    Assert.Null(find("none", out message));
                    Assert.Equal(single.Id, find(single.PaymentTypePaymentIdentificationDataTypeSystemIdentifier, out message).Id);
                    Assert.Null(message);
                    // For duplicates, the payment added first is returned and the message gives
                    // the count. When the duplicates differ, the message continues with
                    // payment-date details.
                    Assert.Equal(same.Id, find(uip, out message).Id);
                    Assert.Equal("Найдено 2 платежей ГИС ГМП с УИП " + uip, message);
                    find(differingUip, out message);
                    Assert.StartsWith("Найдено 2 платежей ГИС ГМП с УИП " + differingUip + ": с датой оплаты ", message);
                }
            }
        }
    }
}
