using System;
using System.Collections.Generic;
using IS.Core.Data;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.BLL.NSI;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

// Goes through the main jobs of the GIS GMP layer on data that it creates in the database of GISGMP_DB.
var rights = new List<UserRights>();
using (var uow = new UnitOfWork())
{
    var inspectorate = new Inspectorate() { Code = 7, Name = "Инспекция №7" };
    uow.Context.Add(inspectorate);
    uow.SaveChanges();
    var operation = new Operation() { OperationType_Id = 1, Inspectorate_Id = inspectorate.Id };
    uow.Context.Add(operation);
    uow.SaveChanges();
    Current.Inspectorate_Id = inspectorate.Id;
    Current.IsMain = false;
    Current.VersionGISGMP = "2.1.1";

    var service = new GISGMPServiceCatalog() { Code = "SRV-1", Name = "Регистрация машины", PersonTypeGroup = 3 };
    var serviceResult = new GISGMPServiceCatalogBLL(rights, uow).SaveWithPrepareItem(service, ExecuteType.Create, new QueryParamDeserialize(""), new BaseParamValidate());
    Console.WriteLine("Service saved: " + serviceResult.IsSaved + ", Id " + serviceResult.Id);

    var person = new PhysicalPerson() { IdentityDocumentNumber = "45 01 123456" };
    var personResult = new PhysicalPersonBLL(rights, uow).SaveWithPrepareItem(person, ExecuteType.Create, new QueryParamDeserialize(""), new BaseParamValidate());
    Console.WriteLine("Person saved: " + personResult.IsSaved + ", Id " + personResult.Id);

    var uin = "188100000000000" + DateTime.Now.ToString("HHmmssfff").Substring(0, 5);
    var chargeBLL = new GISGMPChargeBLL(rights, uow, new GISGMPChargeValidateRightItem());
    var charge = new GISGMPCharge() { BillSupplierBillID = uin, BillDate = DateTime.Today, Money = 1500m, SrvCode = service.Code, Person_Id = person.Id, Operation_Id = operation.Id };
    var chargeResult = chargeBLL.SaveWithPrepareItem(charge, ExecuteType.Create, new QueryParamDeserialize("{\"isEnabledService\":true}"), new BaseParamValidate());
    Console.WriteLine("Charge " + uin + " saved: " + chargeResult.IsSaved + ", Id " + chargeResult.Id + " " + chargeResult.Message);

    string error;
    var command = new GISGMPChargeCommand();
    Console.WriteLine("Cancelled: " + command.GISGMPChargeCancellation(chargeResult.Id, out error) + " " + error);
    Console.WriteLine("Re-sent: " + command.ReSendCharge(chargeResult.Id, out error) + " " + error);

    var payments = new List<GISGMPPayment>() { new GISGMPPayment() { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = "1".PadLeft(32, '0'), PaymentTypeSupplierBillID = uin, PaymentTypePaymentDate = DateTime.Today, Money = 1500m } };
    var quittances = new List<GISGMPQuittance>() { new GISGMPQuittance() { SupplierBillID = uin, Status = 1 } };
    List<GISGMPQuittance> quittanceList;
    List<GISGMPPayment> paymentList;
    int paymentsCreatedCount;
    new GISGMPPaymentBLL(rights, uow, new IS.GTNExpert.Platform.BLL.RegionOptionBLL(rights, uow))
        .LoadGISGMPPaymentByCharge(payments, quittances, uin, false, out quittanceList, out paymentList, out paymentsCreatedCount);
    Console.WriteLine("Payments loaded: " + paymentList.Count + ", quittances: " + quittanceList.Count);

    var viewBLL = new GISGMPChargeViewBLL(rights, uow);
    foreach (var row in viewBLL.GISGMPChargeSummaryReport(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)))
    {
        Console.WriteLine("Charge summary: " + row.Name + ": " + row.Count + " charges, " + row.Amount);
    }
    foreach (var row in new GISGMPPaymentViewBLL(rights, uow).GISGMPChargeSummaryReport(null, null))
    {
        Console.WriteLine("Payment summary: " + row.Name + ": " + row.Count + " payments, " + row.Amount);
    }
}
