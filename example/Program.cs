/*
 * Walks once through the GIS GMP layer. It creates an inspectorate and an operation and points the
 * static Current context at them. It saves a service, a person and a charge through their BLL
 * classes, cancels and re-sends the charge, loads a matching payment and quittance, and prints the
 * charge and payment summaries. All BLL objects share one unit of work and one empty rights list,
 * and later steps read Ids filled by earlier saves, so the steps must keep their order.
 */
using System;
using System.Collections.Generic;
using IS.Core.Data;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.BLL.NSI;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace GISGMP.Example
{
    /// <summary>
    /// Проходит основные действия слоя ГИС ГМП на созданных им данных в базе GISGMP_DB
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var rights = new List<UserRights>();
            using (var uow = new UnitOfWork())
            {
                var inspectorate = new Inspectorate() { Code = 7, Name = "Инспекция №7" };
                uow.Context.Add(inspectorate);
                // Saved before the operation is built, because the operation needs
                // inspectorate.Id.
                uow.SaveChanges();
                var operation = new Operation() { OperationType_Id = 1, Inspectorate_Id = inspectorate.Id };
                uow.Context.Add(operation);
                uow.SaveChanges();
                Current.Inspectorate_Id = inspectorate.Id;
                // VersionVerifier.CheckServiceVersion compares the SMEV service version with this
                // value; "2.1.1" begins with "2.", so GISGMPHelper treats it as the new change
                // scheme.
                Current.VersionGISGMP = "2.1.1";

                var service = new GISGMPServiceCatalog() { Code = "SRV-1", Name = "Регистрация машины", PersonTypeGroup = 3 };
                var result = new GISGMPServiceCatalogBLL(rights, uow).SaveWithPrepareItem(service, ExecuteType.Create, new QueryParamDeserialize(""), new BaseParamValidate());
                Console.WriteLine("Service saved: " + result.IsSaved + ", Id " + result.Id);
                var person = new PhysicalPerson() { IdentityDocumentNumber = "45 01 123456" };
                result = new PhysicalPersonBLL(rights, uow).SaveWithPrepareItem(person, ExecuteType.Create, new QueryParamDeserialize(""), new BaseParamValidate());
                Console.WriteLine("Person saved: " + result.IsSaved + ", Id " + result.Id);

                // The UIN is the fixed 12-digit prefix plus the time of day as HHmmssff, 20
                // characters in all and within the 25 allowed; at 14:05:09.37 it ends in 14050937,
                // so runs at different moments of the day get different UINs.
                var uin = "188100000000" + DateTime.Now.ToString("HHmmssff");
                var charge = new GISGMPCharge() { BillSupplierBillID = uin, BillDate = DateTime.Today, Money = 1500m, SrvCode = service.Code, Person_Id = person.Id, Operation_Id = operation.Id };
                result = new GISGMPChargeBLL(rights, uow, new GISGMPChargeValidateRightItem()).SaveWithPrepareItem(charge, ExecuteType.Create, new QueryParamDeserialize("{\"isEnabledService\":true}"), new BaseParamValidate());
                Console.WriteLine("Charge " + uin + " saved: " + result.IsSaved + ", Id " + result.Id);

                string error;
                var command = new GISGMPChargeCommand();
                Console.WriteLine("Charge cancelled: " + command.GISGMPChargeCancellation(charge.Id, out error) + " " + error);
                Console.WriteLine("Charge re-sent: " + command.ReSendCharge(charge.Id, out error) + " " + error);

                // The UIP is the UIN left-padded with zeros to 32 characters. Its date and sum
                // equal the charge's, so by CheckLoadPaymentByPeriod's rule (date not before the
                // bill date, sum not below the charge) the payment covers the charge.
                var payments = new List<GISGMPPayment>() { new GISGMPPayment() { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = uin.PadLeft(32, '0'), PaymentTypeSupplierBillID = uin, PaymentTypePaymentDate = DateTime.Today, Money = 1500m } };
                // Status 1 is not 3, so CheckLoadPaymentByPeriodForEPGU counts this quittance as
                // matched.
                var quittances = new List<GISGMPQuittance>() { new GISGMPQuittance() { SupplierBillID = uin, Status = 1 } };
                List<GISGMPQuittance> quittanceList;
                List<GISGMPPayment> paymentList;
                int paymentsCreatedCount;
                new GISGMPPaymentBLL(rights, uow, new RegionOptionBLL(rights, uow)).LoadGISGMPPaymentByCharge(payments, quittances, uin, false, out quittanceList, out paymentList, out paymentsCreatedCount);
                Console.WriteLine("Payments loaded: " + paymentList.Count + ", quittances loaded: " + quittanceList.Count);

                // The BillDate bounds are inclusive, so today's charge falls in the range.
                foreach (var row in new GISGMPChargeViewBLL(rights, uow).GISGMPChargeSummaryReport(DateTime.Today, DateTime.Today.AddDays(1)))
                {
                    Console.WriteLine("Charges of " + row.Name + ": " + row.Count + " for " + row.Amount);
                }
                foreach (var row in new GISGMPPaymentViewBLL(rights, uow).GISGMPChargeSummaryReport(null, null))
                {
                    Console.WriteLine("Payments of " + row.Name + ": " + row.Count + " for " + row.Amount);
                }
            }
        }
    }
}
