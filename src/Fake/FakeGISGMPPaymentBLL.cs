using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.DAL.GISGMP;

namespace IS.GTNExpert.BLL.GISGMP.Fake
{
    /// <summary>
    /// БЛЛ-класс Платеж ГИС ГМП
    /// </summary>
    public class FakeGISGMPPaymentBLL : BaseBLL<GISGMPPayment>
    {
        /// <summary>
        /// Дао класс для Платеж ГИС ГМП
        /// </summary>
        protected GISGMPPaymentDAO gisgmpPaymentDAO;

        #region конструкторы

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="rights">Права пользователя</param>
        /// <param name="uow">Единица работы</param>
        public FakeGISGMPPaymentBLL(List<Platform.Core.Data.UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
            gisgmpPaymentDAO = new GISGMPPaymentDAO(uow);
        }
        #endregion конструкторы
        /// <summary>
        /// Найти платеж ГИС ГМП по УИП
        /// В случае, когда найдено несколько платежей с одинаковым УИП, возвращается первый из них,
        /// а в сообщение выводятся сведения о найденных платежах
        /// </summary>
        /// <param name="uip">УИП</param>
        /// <param name="message">Сообщение</param>
        public GISGMPPayment GetBySystemIdentifier(string uip, out string message)
        {
            // Cleared first so callers get null whenever exactly zero or one payment matches.
            message = null;
            // The result is enumerated several times below; each Count() and First() may re-run
            // the lookup if it is lazy.
            var gisgmpPaymentList = gisgmpPaymentDAO.GetByUIP(uip);
            //если ничего не найдено - возращаем null
            if (gisgmpPaymentList.Count() == 0)
                return null;

            //если найден один - возращаем найденный
            if (gisgmpPaymentList.Count() == 1)
                return gisgmpPaymentList.First();

            //если найдено несколько
            message = string.Format("Найдено {0} платежей ГИС ГМП с УИП {1}", gisgmpPaymentList.Count(), uip);
            // With duplicates the first match is still returned, so the caller gets a payment plus
            // a warning instead of a failure.
            var result = gisgmpPaymentList.First();

            // Details are listed only when the duplicates differ in amount or payment date;
            // identical copies get just the count, e.g. "Найдено 2 платежей ГИС ГМП с УИП ...".
            if (gisgmpPaymentList.Select(x => new { x.Money, x.PaymentTypePaymentDate }).Distinct().Count() > 1)
            {
                // A duplicate without a payment date is listed with an empty date.
                message += ": " + string.Join(", "
                , gisgmpPaymentList.Select(x => string.Format("с датой оплаты {0} на сумму {1}", x.PaymentTypePaymentDate?.ToShortDateString(), x.Money))
                    .ToArray());
            }

            return result;
        }

        /// <summary>
        /// Один платеж по идентификатору
        /// </summary>
        /// <param name="id">идентификатор платежа</param>
        public GISGMPPayment GetById(long id)
        {
            return gisgmpPaymentDAO.GetById(id);
        }
    }
}
