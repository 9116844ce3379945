using IS.GTNExpert.Platform.BLL.GetItemStrategy;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.Common.Utils.Mapping;

namespace IS.GTNExpert.BLL.GISGMP.CreateStrategy.GISGMPCharge
{
    using IS.GTNExpert.Core.Data;

    /// <summary>
    /// Стратегия удаления связи операции с аннулированным начислением
    /// </summary>
    public class DeleteOperationReferenceGISGMPChargeGetItemStrategy : EditItemStrategy<GISGMPCharge>
    {
        /// <summary>
        /// Конструктор, задающий Dao сущности Начисление ГИС ГМП и единицу работы
        /// </summary>
        /// <param name="dao">DAO начисление ГИС ГМП(жил.фонд) </param>
        /// <param name="uow">Единица работы</param>
        public DeleteOperationReferenceGISGMPChargeGetItemStrategy(IAbstractDAO<GISGMPCharge> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }
        /// <summary>
        /// Получить существующий элемент
        /// </summary>
        /// <param name="item">текущий элемент</param>        
        protected override GISGMPCharge CreateItem(GISGMPCharge item)
        {
            // The session copy is the one checked and returned; the incoming item only receives
            // its values.
            var entity = base.CreateItem(item); //позволит обратиться к этому же БД-объекту, но  уже из контекста сессии
            if ( !entity.Operation_Id.HasValue )
                throw new System.Exception("У данного начисления отсутствует связь с операцией.");

            // Only a charge that was sent and has change status "3" may be detached; an unsent or
            // active charge is rejected.
            if (!entity.IsSended || !string.Equals(entity.ChangeStatus, "3", System.StringComparison.InvariantCultureIgnoreCase))
                throw new System.Exception("Нельзя отвязать начисление от операции, т. к. оно не аннулировано!");

            // Overwrites the incoming item with the stored values, so any other edits made in it
            // are discarded.
            Mapper.CopyObjectProperties(entity, item);

            // Both the navigation property and the key are cleared so neither restores the link on
            // save.
            item.Operation = null;
            item.Operation_Id = null;
            return entity;
        }
    }
}
