using System;
using IS.GTNExpert.Platform.BLL.GetItemStrategy;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.DAL.GISGMP.Interface;

namespace IS.GTNExpert.BLL.GISGMP.CreateStrategy.GISGMPCharge
{
    using IS.GTNExpert.Core.Data;

    /// <summary>
    /// Стратегия получения существующего начисления жил. фонда
    /// </summary>
    public class EditGISGMPChargeGetItemStrategy : EditItemStrategy<GISGMPCharge>
    {
        private IGetOption optionBLL;

        /// <summary>
        /// Конструктора стратегии. 
        /// </summary>
        /// <param name="dao"></param>
        /// <param name="uow"></param>
        public EditGISGMPChargeGetItemStrategy(IAbstractDAO<GISGMPCharge> dao, UnitOfWorkBase uow, IGetOption optionBll)
            : base(dao, uow)
        {
            optionBLL = optionBll;
        }

        /// <summary>
        /// Получить существующий элемент
        /// </summary>
        /// <param name="item">текущий элемент</param>        
        protected override GISGMPCharge CreateItem(GISGMPCharge item)
        {
            var entity = base.CreateItem(item);  // Выгружаем из БД
            // Blocks edits only while the charge stays cancelled in both the stored and incoming
            // versions, so clearing the flag in the same save is allowed.
            if (entity.ChangeStatus == "3" && item.ChangeStatus == "3")  // "3" - Аннулирование начисления
                throw new Exception("Запрещено изменять аннулированные начисления." + Environment.NewLine +
                                    " Для изменения начисления снимите признак 'Аннулировано'.");
            // Option 221 holds the GIS GMP version, which decides the new status; the stored status
            // is passed so the DAO can compare old and new values.
            string versionGISGMP = optionBLL.GetOptionString(221L);  // Версия ГИС ГМП
            ((IGISGMPChargeDAO)dao).ChangeStatusBeforeSaving(item, versionGISGMP, entity.ChangeStatus);
            // The loaded entity is returned while the status change was applied to the incoming
            // item.
            return entity;
        }

    }
}
