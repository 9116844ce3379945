/*
 * Runs the generic read, save and delete flow for one entity type over a shared unit of work.
 * SaveWithPrepareItem picks an item strategy by action type and copies the incoming values onto
 * the item it gets back. It then either deletes that item or passes it to Save, which checks
 * rights, saves through a DAO and flushes the unit of work unless told not to. All DAOs wrap the
 * same context and its change tracker.
 */
using System.Collections;
using System.Collections.Generic;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.BLL.GetItemStrategy;
using IS.GTNExpert.Platform.BLL.Interface;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Common.Utils.Mapping;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.Platform.BLL
{
    /// <summary>
    /// Базовый БЛЛ-класс с чтением, сохранением и удалением элементов
    /// </summary>
    public abstract class AbstractCRUDBLL<T> : BaseBLL<T>, IAbstractCRUDBLL<T> where T : class, new()
    {
        /// <summary>
        /// Null unless the three-argument constructor set it; while null, IsValidate passes every
        /// item.
        /// </summary>
        private readonly ICheckRightItem checkRightItem;
        private readonly Inspector inspector;
        /// <summary>
        /// Built on first use and then kept, so a strategy swapped in with ReplaceStrategy stays in
        /// force for this instance.
        /// </summary>
        private ItemStrategyFactory<T> itemStrategyFactory;

        /// <summary>
        /// Не сохранять единицу работы после сохранения элемента
        /// </summary>
        public bool IsChangeWithoutSave { get; set; }

        /// <summary>
        /// Не сохранять единицу работы после удаления элемента
        /// </summary>
        public bool IsDeleteWithoutSave { get; set; }

        public AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        /// <param name="checkRightItem">Проверка прав на элемент при сохранении</param>
        public AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem)
            : base(userRights, uow)
        {
            this.checkRightItem = checkRightItem;
        }

        public AbstractCRUDBLL(List<UserRights> userRights, UnitOfWorkBase uow, Inspector inspector, Inspectorate inspectorate)
            : base(userRights, uow)
        {
            this.inspector = inspector;
        }

        /// <summary>
        /// Each call builds a new DAO, but all of them wrap the same unit of work.
        /// </summary>
        public virtual IAbstractDAO<T> GetCRUDDAO()
        {
            return GetDAOFactory().GetDAO<AbstractDAO<T>, IAbstractDAO<T>>();
        }

        protected virtual IAbstractGetAllDAO GetAllDAO()
        {
            return GetDAOFactory().GetDAO<AbstractDAO<T>, IAbstractGetAllDAO>();
        }

        public IList GetAll()
        {
            return GetAllDAO().GetAll();
        }

        public T GetById(long id)
        {
            return GetCRUDDAO().GetById(id);
        }

        /// <summary>
        /// Стратегии получения элемента по типу действия
        /// </summary>
        protected ItemStrategyFactory<T> GetItemStrategyFactory()
        {
            if (itemStrategyFactory == null)
            {
                itemStrategyFactory = new ItemStrategyFactory<T>(GetCRUDDAO(), uow);
            }
            return itemStrategyFactory;
        }

        /// <summary>
        /// Подготовить элемент и сохранить (или удалить) его
        /// </summary>
        public virtual ResultSave SaveWithPrepareItem(T item, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize, BaseParamValidate baseParamValidate)
        {
            var resultSave = new ResultSave();
            // For Create this is the incoming item itself. For Update, Edit and Delete it is the
            // stored entity loaded by the item's Id, and a missing row throws instead of returning
            // a failed result.
            var prepareItemResult = GetNewItemWithMapping(item, executeType, queryParamDeserialize);
            if (!prepareItemResult.IsSuccessPrepare)
            {
                resultSave.SetError(prepareItemResult.Message);
                return resultSave;
            }
            if (executeType == ExecuteType.Delete)
            {
                return DeleteSaveContext(prepareItemResult, baseParamValidate, resultSave);
            }
            return Save(prepareItemResult.Item, queryParamDeserialize, baseParamValidate);
        }

        /// <summary>
        /// Получить сохраняемый элемент по стратегии и перенести в него значения пришедшего
        /// </summary>
        protected virtual PrepareItemResult<T> GetNewItemWithMapping(T jsonItem, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
        {
            var entity = GetItemStrategyFactory().GetStrategy(executeType).GetItem(jsonItem);
            if (!ReferenceEquals(entity, jsonItem))
            {
                // Copies every writable value-type and string property, Id included. A property
                // left at its default in the incoming item, such as a long of 0, overwrites the
                // stored value, and change tracking picks it up on SaveChanges.
                Mapper.CopyObjectProperties(jsonItem, entity);
            }
            return new PrepareItemResult<T>() { IsSuccessPrepare = true, Item = entity };
        }

        protected virtual ResultSave DeleteSaveContext(PrepareItemResult<T> prepareItemResult, BaseParamValidate baseParamValidate, ResultSave resultSave)
        {
            GetCRUDDAO().Delete(prepareItemResult.Item);
            // With IsDeleteWithoutSave the removal stays pending in the context until SaveChanges
            // is called elsewhere, yet IsSaved is still reported true.
            if (!IsDeleteWithoutSave)
            {
                uow.SaveChanges();
            }
            resultSave.IsSaved = true;
            return resultSave;
        }

        /// <summary>
        /// Проверить и сохранить элемент
        /// </summary>
        public virtual ResultSave Save(T item, QueryParamDeserialize queryParamDeserialize, BaseParamValidate baseParamValidate)
        {
            var resultSave = new ResultSave();
            var validateResult = IsValidate(item, baseParamValidate);
            if (!validateResult.IsValidate)
            {
                resultSave.SetError(validateResult.Message);
                return resultSave;
            }
            // A detached item is attached as added or modified; a tracked one, such as an entity
            // loaded by an edit strategy, is left to change tracking.
            GetCRUDDAO().Save(item);
            if (!IsChangeWithoutSave)
            {
                // When the unit of work validates entities this can throw, so such a failure
                // arrives as an exception rather than as an error in ResultSave.
                uow.SaveChanges();
            }
            resultSave.IsSaved = true;
            // T must have a long Id property. After SaveChanges a new row's key is known; with
            // IsChangeWithoutSave it is read before any save, so it need not be the final key.
            resultSave.Id = uow.Context.Entry(item).Property<long>("Id").CurrentValue;
            return resultSave;
        }

        /// <summary>
        /// Проверить права на элемент (если задана проверка)
        /// </summary>
        public virtual ValidateResult IsValidate(T item, BaseParamValidate baseParamValidate)
        {
            var result = new ValidateResult() { IsValidate = true };
            long? itemInspectorate_Id;
            // Example with BaseValidateRightItem: an item of inspectorate 5 passes for an
            // inspector of inspectorate 5 and fails for one of 7. An item without Inspectorate_Id
            // passes. The returned inspectorate id is not used here.
            if (checkRightItem != null && !checkRightItem.CheckInspectorateCRUDRights(inspector, item, out itemInspectorate_Id))
            {
                result.AddError(checkRightItem.GetErrorMessage());
            }
            return result;
        }
    }
}
