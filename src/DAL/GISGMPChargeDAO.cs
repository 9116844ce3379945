/*
 * Looks charges up by UIN, taking the newest row by Id when several share one, and resets a sent
 * charge's change status so that it is sent again.
 */
using System;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.GISGMP.Interface;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.GISGMP
{
    /// <summary>
    /// DAO начислений ГИС ГМП
    /// </summary>
    public class GISGMPChargeDAO : AbstractDAO<GISGMPCharge>, IGISGMPChargeDAO
    {
        public GISGMPChargeDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public GISGMPCharge GetByUIN(string billSupplierBillID)
        {
            return Set.Where(x => x.BillSupplierBillID == billSupplierBillID).OrderByDescending(x => x.Id).FirstOrDefault();
        }

        public long? GetChargeIdByBillSupplierBillID(string billSupplierBillID)
        {
            // The cast to long? makes a missing UIN give null instead of 0.
            return Set.Where(x => x.BillSupplierBillID == billSupplierBillID).OrderByDescending(x => x.Id).Select(x => (long?)x.Id).FirstOrDefault();
        }

        /// <summary>
        /// Отправленное начисление уходит повторно: статус "2" (уточнение), либо "4" (деаннулирование) при снятии статуса "3"
        /// в версии с новой схемой; статус "3" остаётся. Неотправленное начисление не меняется.
        /// </summary>
        public void ChangeStatusBeforeSaving(GISGMPCharge item, string version, string storedChangeStatus)
        {
            if (!item.IsSended)
            {
                return;
            }
            if (item.ChangeStatus != "3")
            {
                // Example: a stored "3" with the item now "" and version "2.1.1" gives "4"; the
                // same with version "1.16", or with a stored null, gives "2".
                item.ChangeStatus = storedChangeStatus == "3" && GISGMPHelper.VersionCheckingForNewChangeScheme(version) ? "4" : "2";
            }
            item.ChangeDate = DateTime.Now;
            // Clearing IsSended marks the charge as unsent, so it goes out again with the new
            // status.
            item.IsSended = false;
        }
    }
}
