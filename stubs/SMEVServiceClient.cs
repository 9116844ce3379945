// Stand-in for the SMEV agent service and its generated client: no SMEV or GIS GMP can be reached here.
// It holds what GIS GMP would hold: payments and quittances, empty (nothing paid) until a test's own call
// adds one, and the GIS GMP version the service speaks. It answers requests by charge from what it holds
// and records the requests by payment identifier (UIP) and by payer identifier that it is sent.
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;

namespace IS.GTNExpert.DAL.Common.SMEVServiceReference
{
    /// <summary>
    /// Заменитель клиента сервиса СМЭВ
    /// </summary>
    public class SMEVServiceClient
    {
        /// <summary>
        /// Платежи, известные ГИС ГМП
        /// </summary>
        public static readonly List<GISGMPPayment> Payments = new List<GISGMPPayment>();

        /// <summary>
        /// Квитирования, известные ГИС ГМП
        /// </summary>
        public static readonly List<GISGMPQuittance> Quittances = new List<GISGMPQuittance>();

        /// <summary>
        /// Отправленные запросы платежей по УИП
        /// </summary>
        public static readonly List<string> PaymentRequests = new List<string>();

        /// <summary>
        /// Отправленные запросы платежей по идентификатору плательщика
        /// </summary>
        public static readonly List<string> PayerIdentifierRequests = new List<string>();

        /// <summary>
        /// Версия ГИС ГМП, с которой работает сервис
        /// </summary>
        public static string VersionGISGMP = "2.1.1";

        public List<GISGMPPayment> RequestPaymentsByCharge(string supplierBillID, long? typeQuery, long? inspector_Id)
        {
            return Payments.Where(x => x.PaymentTypeSupplierBillID == supplierBillID).ToList();
        }

        public List<GISGMPQuittance> RequestQuittancesByCharge(string supplierBillID, long? typeQuery)
        {
            return Quittances.Where(x => x.SupplierBillID == supplierBillID).ToList();
        }

        public void RequestPaymentsByPayment(string uip, long? inspector_Id)
        {
            PaymentRequests.Add(uip);
        }

        public void RequestPaymentsByPayerIdentifier(string payerIdentifier, long? inspector_Id)
        {
            PayerIdentifierRequests.Add(payerIdentifier);
        }

        public string GetVersionGISGMP()
        {
            return VersionGISGMP;
        }

        public void Close()
        {
        }
    }
}
