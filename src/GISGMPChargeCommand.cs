/*
 * Cancels a charge or prepares it for re-sending. Each public entry loads the charge by id in its
 * own unit of work, runs a check-and-mutate method on the loaded entity, and saves only when that
 * method returns true. The check methods are public and change the entity in place, so a caller
 * using them directly must save afterwards. Any exception from loading, checking or saving is
 * rethrown wrapped, with the original as its inner exception.
 */
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.Platform.BLL.Validate;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using System;

namespace IS.GTNExpert.BLL.GISGMP
{
    public class GISGMPChargeCommand
    {
        /// <summary>
        /// Присвоить начислению статус аннулирован
        /// </summary>
        /// <param name="id"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool GISGMPChargeCancellation(long id, out string error)
        {
            try
            {
                using (var uow = new UnitOfWork(false))
                {
                    var chargeDao = new GISGMPChargeDAO(uow);
                    var charge = chargeDao.GetById(id);
                    // The check edits the tracked entity directly, so the save that follows writes
                    // those edits; on false nothing was changed and the unit of work is disposed
                    // unsaved.
                    if (CancellationCheckAndInstallValues(charge, out error))
                    {
                        uow.SaveChangesWithoutCheck();
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new Exception(@"Произошла ошибка при простановкие статуса аннулировано: ", e);
            }
        }

        /// <summary>
        /// Проверка выбранного начиcления, перед простановкой статуса Аннулировано
        /// </summary>
        /// <param name="charge"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool CancellationCheckAndInstallValues(GISGMPCharge charge, out string error)
        {
            error = string.Empty;
            if (charge.ChangeStatus == "3")
            {
                // The condition reduces to IsSended or a non-blank PackageId. A charge with status
                // "3" that is sent or has a package is rejected; one with status "3" that is
                // unsent and has no package falls through and is stamped again.
                if ((!charge.IsSended && !string.IsNullOrWhiteSpace(charge.PackageId)) || charge.IsSended)
                {
                    error = "Начисление уже имеет статус аннулировано";
                    return false;

                }
            }            
            charge.ChangeStatus = "3";
            charge.ChangeDate = DateTime.Now;
            // This leaves the charge unsent, so the quittance checks refuse it until it is sent
            // again.
            charge.IsSended = false;
            return true;
        }

        /// <summary>
        /// Переотправка выбранного начисления
        /// </summary>
        /// <param name="id"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool ReSendCharge(long id,  out string error)
        {
            try
            {
                using (var uow = new UnitOfWork(false))
                {
                    var chargeDao = new GISGMPChargeDAO(uow);
                    var charge = chargeDao.GetById(id);
                    if (ReSendCheckAndInstallValues(charge, out error))
                    {
                        uow.SaveChangesWithoutCheck();
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new Exception(@"Произошла ошибка при переотправки начисления: ", e);
            }
        }
        /// <summary>
        /// Проверка выбранного начисления,перед переотправкой
        /// </summary>
        /// <param name="charge"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool ReSendCheckAndInstallValues(GISGMPCharge charge, out string error)
        {
            error = string.Empty;
            if (charge.IsSended)
            {
                // Refused only when the charge is sent and its status is "3" or "4"; an unsent
                // charge always passes. A null ChangeStatus on a sent charge throws here, and
                // ReSendCharge wraps that exception.
                if (charge.ChangeStatus.Equals("3") || charge.ChangeStatus.Equals("4"))
                {
                    error = @"Смена статуса недоступна.";
                    return false;
                }
            }
            // Only PackageId is cleared. An unsent charge without a package is what
            // CheckPossibilityOfQuittanceByPayment reports as not sent.
            charge.PackageId = null;
            return true;
        }
    }
}
