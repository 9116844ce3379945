using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;

namespace IS.GTNExpert.DAL.SMEV
{
    /// <summary>
    /// Агент запросов к ГИС ГМП через сервис СМЭВ
    /// </summary>
    public class SMEVAgent
    {
        /// <summary>
        /// Клиент сервиса СМЭВ (закрывает вызывающий)
        /// </summary>
        public SMEVServiceClient GetSMEVServiceClient()
        {
            return new SMEVServiceClient();
        }

        /// <summary>
        /// Запросить платежи по УИН начисления
        /// </summary>
        public List<GISGMPPayment> RequestPaymentsByCharge(string supplierBillID, long? typeQuery, long? inspector_Id)
        {
            var client = GetSMEVServiceClient();
            try
            {
                return client.RequestPaymentsByCharge(supplierBillID, typeQuery, inspector_Id);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Запросить квитирования по УИН начисления
        /// </summary>
        public List<GISGMPQuittance> RequestQuittancesByCharge(string supplierBillID, long? typeQuery)
        {
            var client = GetSMEVServiceClient();
            try
            {
                return client.RequestQuittancesByCharge(supplierBillID, typeQuery);
            }
            finally
            {
                client.Close();
            }
        }
    }
}
