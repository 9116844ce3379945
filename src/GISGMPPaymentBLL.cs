/*
 * Loads GIS GMP payments and quittances into the database and sends single payment queries through
 * the SMEV service. LoadGISGMPPaymentByCharge either takes lists from the caller or asks an
 * SMEVAgent for them. It stores each record through the DAOs in one unit of work, adds up the
 * payments the period check reports for the charge, and then runs the EPGU check over the
 * quittances. The two import-data entry points validate an identifier, check the service version,
 * send the request through a client that the protected Request methods close, and then put a note
 * on the ImportData record. The value of region option 221 is read on each call and gates which
 * requests are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.BLL.Common;
using IS.GTNExpert.BLL.NSI;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.DAL.GISGMP.Interface;
using IS.GTNExpert.DAL.SMEV;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.BLL.Interface;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using System.Runtime.CompilerServices;
using IS.Core.Data;

namespace IS.GTNExpert.BLL.GISGMP
{
    /// <summary>
    /// Business logic over GISGMPPayment. The constructor builds its DAOs on the shared unit of
    /// work, while the by-charge load saves through whichever unit it is given.
    /// </summary>
    public class GISGMPPaymentBLL : BaseBLL<GISGMPPayment>
    {
        protected IS.GTNExpert.DAL.GISGMP.Interface.IGISGMPPaymentDAO gisgmpPaymentDAO;

        /// <summary>
        /// Region option source, supplied by the caller rather than built on the unit of work.
        /// </summary>
        protected IGetOption regionOptionDAO;
        protected IS.GTNExpert.DAL.GISGMP.Interface.IGISGMPChargeDAO gisgmpChargesDAO;

        protected IS.GTNExpert.DAL.GISGMP.Interface.IGISGMPQuittanceDAO gisgmpQuittanceDAO;
        /// <summary>
        /// Reads and saves the ImportData records whose note the import entry points update.
        /// </summary>
        protected IS.GTNExpert.BLL.NSI.IImportDataBLL<ImportData> importDataCRUDBLL;

        public GISGMPPaymentBLL(List<UserRights> userRights, UnitOfWorkBase uow, IGetOption igetOption)
            : base(userRights, uow)
        {
            this.importDataCRUDBLL = new IS.GTNExpert.BLL.NSI.ImportDataBLL(userRights, this.uow);
            this.gisgmpPaymentDAO = new GISGMPPaymentDAO(this.uow);
            this.regionOptionDAO = igetOption;
            this.gisgmpChargesDAO = new GISGMPChargeDAO(this.uow);
            this.gisgmpQuittanceDAO = new GISGMPQuittanceDAO(this.uow);
        }

        /// <summary>
        /// Handles the charge whose UIN is chargeIdentifier in three steps, each wrapped so a
        /// failure surfaces as an ApplicationException with its own message: first payments, then
        /// quittances, then the EPGU check. A null input list means that data is requested from the
        /// service. A non-null list, even an empty one, is stored as given and no request is made.
        /// isTypePayment false or null requests the EPGU query type, and true sends no type.
        /// </summary>
        public void LoadGISGMPPaymentByCharge(List<GISGMPPayment> paymentlistIn, List<GISGMPQuittance> quittancelistIn, string chargeIdentifier, bool isEndStatusStatement, out List<GISGMPQuittance> quittanceList, out List<GISGMPPayment> resultList,out int paymentsCreatedCount,bool? isManual=null, bool? isTypePayment=false, IS.GTNExpert.DAL.Common.UnitOfWork uowForSave = null)
        {
            // Stays null when both lists are supplied; the request branches below test the same
            // conditions as its creation, so they only run when it exists.
            SMEVAgent smevAgent = null;

            // Every version check in this method reads this one value, so agent creation and each
            // request follow the same option setting.
            string GISGMPModificationParam = this.regionOptionDAO.Get(221L).ValueData;

            // When no unit is passed a new one is made; either way the using block disposes it
            // when the method ends, including a unit the caller passed in.
            if (uowForSave.IsNull())
                uowForSave = new IS.GTNExpert.DAL.Common.UnitOfWork();

            using (uowForSave)
            {
                try
                {
                    // The service agent is created when payments or quittances are to be requested
                    // and the configured version allows a request, either always or only for a manual
                    // request.
                    if (paymentlistIn==null || quittancelistIn==null)
                    {
                        if ((GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam,true,false,false))
                            ||
                            (GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, false, true, false) && (isManual.HasValue && isManual.Value))
                           )
                        {
                            smevAgent = new SMEVAgent();
                        }
                    }

                    resultList = new List<GISGMPPayment>();
                    if (paymentlistIn==null)
                    {
                        if ((GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, true, false, false))
                            ||
                            (GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, false, true, false) && (isManual.HasValue && isManual.Value))
                           )
                        {
                            // When the version check fails here, resultList stays the empty list
                            // made above and no payment is stored.
                            resultList =smevAgent.RequestPaymentsByCharge(
                                chargeIdentifier,
                                (!isTypePayment.HasValue || !isTypePayment.Value) ? GisGmpTypeQueryByChargeConst.Epgu: (long?)null,
                                Current.Inspector_Id);
                        }
                       
                    }
                    else
                    {
                        resultList = paymentlistIn;
                    }

                    paymentsCreatedCount = 0;

                    CheckResult checkResult = new CheckResult();

                    foreach (GISGMPPayment gisgmpPayment in resultList)
                    {
                        // Each payment is saved right away, before its charge check, rather than
                        // in one batch at the end.
                        GISGMPPayment newPayment=gisgmpPaymentDAO.CreateGISGMPPayment(uowForSave, gisgmpPayment);
                        uowForSave.SaveChanges();

                        // The charge check runs only under the first version check. Payments
                        // stored on the manual path, or from a supplied list under another
                        // version, leave paymentsCreatedCount at 0.
                        if ((GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, true, false, false)))
                        {
                            // The charge is found by the payment's supplier bill ID; a payment
                            // with no matching charge is stored but adds nothing to the count.
                            GISGMPCharge charge = gisgmpChargesDAO.GetByUIN(newPayment.PaymentTypeSupplierBillID);
                            if (charge != null)
                            {
                                // checkResult is one object shared across the loop and passed by
                                // ref, so the count reads whatever the DAO left in it on this
                                // call.
                                var resultCheckLoad = gisgmpPaymentDAO.CheckLoadPaymentByPeriod(charge, newPayment,ref checkResult);
                                // Only a paid check result adds to the created count; the count
                                // grows by the number the check reports, not by one per loop.
                                if (resultCheckLoad == GISGMPPaymentDAO.PaidStatusCode)
                                {
                                    // For example, two paid payments whose checks report
                                    // CreatedPayment 1 and 2 give a count of 3, and a null
                                    // CreatedPayment adds 0.
                                    paymentsCreatedCount += (checkResult.CreatedPayment ?? 0);
                                }
                              
                            }
                        }
                         
                    }
                }
                catch (Exception exception)
                {
                    // The inner exception's full text is folded into the message instead of being
                    // kept as InnerException, unlike the two later steps.
                    throw new System.ApplicationException(
                        "Ошибка при запросе платежей из ГИС ГМП!" + Environment.NewLine +
                        ExceptionHelper.GetFullMessage(exception));
                }

                // Starts empty so an empty list is returned when no quittances are requested.
                quittanceList = new List<GISGMPQuittance>();

                try
                {
                    // Confirmations are requested only when none were supplied, under the same
                    // version and manual rules as the payments.
                    if (quittancelistIn == null)
                    {
                        if ((GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, true, false, false))
                            ||
                            (GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, false, true, false) && (isManual.HasValue && isManual.Value))
                           )
                        {
                            // Unlike payments, quittances are always requested with the EPGU query
                            // type, whatever isTypePayment says.
                            quittanceList = smevAgent.RequestQuittancesByCharge(chargeIdentifier, GisGmpTypeQueryByChargeConst.Epgu);
                        }
                    }
                    else
                    {
                        quittanceList = quittancelistIn;
                    }

                    foreach (GISGMPQuittance quittance in quittanceList)
                    {
                        gisgmpQuittanceDAO.CreateGISGMPQuittance(uowForSave, quittance);
                        uowForSave.SaveChanges();
                    }
                }
                catch (Exception exception)
                {
                    throw new System.ApplicationException(
                        "Ошибка при загрузке квитирований из ГИС ГМП.",
                        exception);
                }

                try
                {
                    // && binds tighter than ||, so this runs when the first version check passes,
                    // or when the second passes and at least one quittance is present; isManual
                    // plays no part here.
                    if (GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, true, false, false) ||
                         GISGMPHelper.CheckVersionGisGmpFromVersionSmev(GISGMPModificationParam, false, true, false) && quittanceList.Count>0)
                    {
                        // Looked up once by chargeIdentifier itself, not per payment as in the
                        // first step.
                        GISGMPCharge charge = gisgmpChargesDAO.GetByUIN(chargeIdentifier);
                        gisgmpPaymentDAO.CheckLoadPaymentByPeriodForEPGU(charge, quittanceList, isEndStatusStatement);
                    }
                }
                catch (Exception exception)
                {
                    throw new System.ApplicationException(
                        "Ошибка при создании статусов заявлений ЕПГУ.",
                        exception);
                }
            }
        }


        /// <summary>
        /// Sends a payment query by UIP and notes on the ImportData item that an answer is awaited.
        /// Validation failures, a version mismatch and any exception come back as an error
        /// ResultSave rather than being thrown. Only a successful request reaches the final save,
        /// whose result is returned.
        /// </summary>
        public ResultSave LoadGISGMPPaymentByPayment(long importData_Id, string upi)
        {
            ResultSave result = new ResultSave();
            ValidateResult validateResult = new ValidateResult();

            try
            {
                // Only the form is checked: the UIP must be non-blank and exactly 32 characters.
                validateResult = IdentifierVerifier.CheckUniquePaymentIdentifier(upi);
                if (!validateResult.IsValidate)
                {
                    result.SetError(validateResult.Message);
                    return result;
                }

                // The client is created before the version check and closed when that check fails.
                SMEVServiceClient smevServiceClient = new SMEVAgent().GetSMEVServiceClient();

                validateResult = VersionVerifier.CheckServiceVersion();
                if (!validateResult.IsValidate)
                {
                    smevServiceClient.Close();
                    result.SetError(validateResult.Message);
                    return result;
                }

                // Loaded before the request but changed only after the request succeeds.
                ImportData importData = importDataCRUDBLL.GetImportData(importData_Id);

                // The request reports failure through result rather than by throwing, so
                // MessageType is checked here; the client is already closed when it returns.
                RequestPaymentsByPayment(upi, result, smevServiceClient);
                if (result.MessageType == MessageType.Error)
                {
                    return result;
                }

                importData.Note = "Запрос платежа завершен. Ожидайте ответа от ГИС ГМП!";

                // Saved as an edit with an empty query parameter and a default validator; this
                // ResultSave replaces the local result.
                return importDataCRUDBLL.SaveWithPrepareItem(importData, ExecuteType.Edit, new QueryParamDeserialize(""), new BaseParamValidate());
            }
            catch (Exception exception)
            {
                result.SetError(exception.Message);
                return result;
            }
        }

        /// <summary>
        /// Same flow as LoadGISGMPPaymentByPayment, keyed on a payer identifier built from the
        /// identity document number and type code.
        /// </summary>
        public ResultSave LoadGISGMPPaymentByIdentityDocument(long importData_Id, string identityDocumentTypeNumber, string identityDocumentTypeCode)
        {
            ResultSave result = new ResultSave();
            ValidateResult validateResult = new ValidateResult();
            try
            {
                if (string.IsNullOrWhiteSpace(identityDocumentTypeNumber))
                {
                    result.SetError("Не заполнено поле \"Номер удостоверения личности\".");
                    return result;
                }

                int identityDocumentType = 0;
                // The type code must parse as an int: "21" gives 21, while a blank code or "21a"
                // is rejected.
                if (string.IsNullOrWhiteSpace(identityDocumentTypeCode) || !int.TryParse(identityDocumentTypeCode, out identityDocumentType))
                {
                    result.SetError("Некорректно указан вид удостоверения личности.");
                    return result;
                }

                // Built with the configured GIS GMP version and the fixed value 643; the next
                // check accepts only a 22-character result.
                string payerIdentifier = GISGMPHelper.GetPhysicalIdentifierDocument(identityDocumentTypeNumber, identityDocumentType, 643, Current.VersionGISGMP);

                validateResult = IdentifierVerifier.CheckUniquePayerIdentifier(payerIdentifier);
                if (!validateResult.IsValidate)
                {
                    result.SetError(validateResult.Message);
                    return result;
                }

                // As in the by-payment load, the client is closed here on a version mismatch and
                // otherwise by the request method.
                SMEVServiceClient smevServiceClient = new SMEVAgent().GetSMEVServiceClient();

                validateResult = VersionVerifier.CheckServiceVersion();
                if (!validateResult.IsValidate)
                {
                    smevServiceClient.Close();
                    result.SetError(validateResult.Message);
                    return result;
                }

                ImportData importData = importDataCRUDBLL.GetImportData(importData_Id);

                RequestPaymentsByPayerIdentifier(payerIdentifier, result, smevServiceClient);
                if (result.MessageType == MessageType.Error)
                {
                    return result;
                }

                importData.Note = "Запрос платежа завершен. Ожидайте ответа от ГИС ГМП!";

                return importDataCRUDBLL.SaveWithPrepareItem(importData, ExecuteType.Edit, new QueryParamDeserialize(""), new BaseParamValidate());
            }
            catch (Exception exception)
            {
                result.SetError(exception.Message);
                return result;
            }
        }

        /// <summary>
        /// Sends the request only for versions that support the new scheme, otherwise it sets an
        /// error; the client is closed either way.
        /// </summary>
        protected void RequestPaymentsByPayment(string payment_Id, ResultSave resultSave, SMEVServiceClient client)
        {
            // Re-read on every call; the error message below quotes this value.
            string versionGISGMP = regionOptionDAO.Get(221L).ValueData;

            try
            {
                if (GISGMPHelper.VersionCheckingForNewChangeScheme(versionGISGMP))
                {
                    // On success resultSave is left untouched; the finally block still closes the
                    // client.
                    client.RequestPaymentsByPayment(payment_Id, Current.Inspector_Id);
                    return;
                }

                resultSave.SetError("Версия ГИС ГМП " + versionGISGMP + " не поддерживает метод запроса платежей по УИП.");
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Counterpart of RequestPaymentsByPayment for payer identifiers. It sends only when the
        /// version supports the new scheme, otherwise sets an error, and closes the client it was
        /// given in both cases.
        /// </summary>
        protected void RequestPaymentsByPayerIdentifier(string payerIdentifier, ResultSave resultSave, SMEVServiceClient client)
        {
            string versionGISGMP = regionOptionDAO.Get(221L).ValueData;

            try
            {
                if (GISGMPHelper.VersionCheckingForNewChangeScheme(versionGISGMP))
                {
                    client.RequestPaymentsByPayerIdentifier(payerIdentifier, Current.Inspector_Id);
                    return;
                }

                resultSave.SetError("Версия ГИС ГМП " + versionGISGMP + " не поддерживает метод запроса платежей по документу, удостоверяющему личность.");
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Returns null when no payment has this UIP, the sole match when there is one, and
        /// otherwise the first match. message is set only in the duplicate case.
        /// </summary>
        public GISGMPPayment GetBySystemIdentifier(string uip,out string message)
        {
            message = null;

            List<GISGMPPayment> list = this.gisgmpPaymentDAO.GetByUIP(uip);
            if (list.Count() == 0)
            {
                return null;
            }

            if (list.Count() == 1)
            {
                return list.First();
            }

            message = string.Format("Найдено {0} платежей ГИС ГМП с УИП {1}", list.Count(), uip);
            var payment = list.First();

            // The anonymous type compares by value, so details are added only when matches differ
            // in amount or payment date. Two payments of 100 on one date give only the count,
            // while 100 and 150 list both.
            if (list.Select(x => new { Sum = x.Money, Date = x.PaymentTypePaymentDate }).Distinct().Count() > 1)
            {
                // A payment without a payment date is listed with an empty date.
                message += (": " + string.Join(", ", list.Select(x => string.Format("с датой оплаты {0} на сумму {1}", x.PaymentTypePaymentDate?.ToShortDateString(), x.Money)).ToArray()));

            } 

            return payment;
        }
    }
}
