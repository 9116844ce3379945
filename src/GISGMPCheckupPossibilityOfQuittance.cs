/*
 * Decides whether a charge view may be quittanced, starting either from the charge or from a
 * payment. Each check tests its conditions in a fixed order. It returns an empty string when
 * quittancing is allowed and otherwise the first user-facing reason that applies. Exceptions are
 * rethrown wrapped.
 */
using IS.GTNExpert.Core.Data;
using System;

namespace IS.GTNExpert.BLL.GISGMP
{
    public static class GISGMPCheckupPossibilityOfQuittance
    {
        /// <summary>
        /// Проверка возможности квитирования по начислению
        /// </summary>
        /// <param name="view"></param>
        /// <param name="isExistingPaymentWithSameUniquePaymentIdentifire">вспомогательное свойство - существует ли платеж с указанным уникальным идентификатором начисления</param>
        /// <returns></returns>
        public static string CheckPossibilityOfQuittanceByCharge(GISGMPChargeView view, bool isExistingPaymentWithSameUniquePaymentIdentifire)
        {
            try
            {
                // Quittancing is allowed only once the charge is sent and its PackageId is empty.
                // For example, a sent charge that still has a package, or an unsent charge without
                // one, both stop here.
                if (!(string.IsNullOrEmpty(view.PackageId)) || (!view.IsSended))
                {
                    return "Невозможно квитировать начисление, пока нет подтверждения от ГИС ГМП.";
                }

                // Already quittanced means a non-blank status text other than "Не сквитировано"
                // (case ignored), unless Annulment is true. A null Annulment counts as not
                // annulled.
                if (!(string.IsNullOrWhiteSpace(view.QuittanceStatusTextNew)) && (!string.Equals(view.QuittanceStatusTextNew, @"Не сквитировано", StringComparison.CurrentCultureIgnoreCase)) && ((view.Annulment != true)))
                {
                    return "Начисление уже сквитировано, для повторного квитирования отмените предыдущее квитирование.";
                }

                // The caller supplies whether a payment with the charge's identifier still exists.
                // A charge created from a payment whose identifier has no match is refused.
                if (!(string.IsNullOrEmpty(view.PaymentTypePaymentIdentificationDataTypeSystemIdentifier)) && !isExistingPaymentWithSameUniquePaymentIdentifire)
                {
                    return "Платёж, по которому создано начисление, был удалён из системы.";
                }

                return string.Empty;
            }

            catch (Exception e)
            {
                throw new Exception(@"Ошибка в методе проверки возможности квитирования:", e);
            }            
        }

        /// <summary>
        /// Проверка возможности квитирования по платежу
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static string CheckPossibilityOfQuittanceByPayment(GISGMPChargeView view)
        {
            try
            {
                if (!view.IsSended)
                {
                    // For an unsent charge the message is chosen in order: error text wins, then
                    // an empty PackageId means never sent, and otherwise the charge is still being
                    // processed.
                    if (!string.IsNullOrEmpty(view.ErrorText))
                    {
                        return "Нельзя квитировать с выбранным начислением. Начисление имеет статус \"Ошибка\"!";
                    }
                    else if (string.IsNullOrEmpty(view.PackageId))
                    {
                        return "Нельзя квитировать с выбранным начислением. Начисление не отправленно!";
                    }
                    else
                    {
                        return "Нельзя квитировать с выбранным начислением. Начисление в обработке!";
                    }
                }
                // Unlike the by-charge check, a sent charge that has a PackageId is not refused
                // here; only the already-quittanced rule follows.
                if (!(string.IsNullOrWhiteSpace(view.QuittanceStatusTextNew)) && (!string.Equals(view.QuittanceStatusTextNew, @"Не сквитировано", StringComparison.CurrentCultureIgnoreCase)) && ((view.Annulment != true)))
                {
                    return "Нельзя квитировать с выбранным начислением. Начисление уже сквитировано, для повторного квитирования отмените предыдущее квитирование.";
                }   

                return string.Empty;
            }
            catch (Exception e)
            {
                throw new Exception(@"Ошибка в методе проверки возможности квитирования:", e);
            }            
        }
    }
}
