/*
 * Decides which object an incoming item turns into before it is saved or deleted.
 * ItemStrategyFactory maps each action type to a strategy. Create keeps the incoming object, while
 * Update, Edit and Delete load the stored entity by the incoming item's Id. GetItem is the fixed
 * entry point and CreateItem the override point for custom strategies.
 */
using System;
using System.Collections.Generic;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.Platform.BLL.GetItemStrategy
{
    /// <summary>
    /// Стратегия получения элемента для сохранения: по умолчанию берётся пришедший элемент
    /// </summary>
    public class BaseGetItemStrategy<T> where T : class
    {
        protected IAbstractDAO<T> dao;
        protected UnitOfWorkBase uow;

        public BaseGetItemStrategy(IAbstractDAO<T> dao, UnitOfWorkBase uow)
        {
            this.dao = dao;
            this.uow = uow;
        }

        public T GetItem(T item)
        {
            return CreateItem(item);
        }

        protected virtual T CreateItem(T item)
        {
            return item;
        }
    }

    /// <summary>
    /// Стратегия получения сохранённого элемента по идентификатору
    /// </summary>
    public class EditItemStrategy<T> : BaseGetItemStrategy<T> where T : class
    {
        public EditItemStrategy(IAbstractDAO<T> dao, UnitOfWorkBase uow)
            : base(dao, uow)
        {
        }

        protected override T CreateItem(T item)
        {
            // Reads Id through the context's entry for the incoming object, so T must have a long
            // Id property. An Id of 42 with no stored row throws with 42 in the message.
            var id = uow.Context.Entry(item).Property<long>("Id").CurrentValue;
            var entity = dao.GetById(id);
            if (entity == null)
            {
                throw new Exception("Не найдена запись с идентификатором " + id);
            }
            return entity;
        }
    }

    /// <summary>
    /// Стратегии получения элемента по типу действия
    /// </summary>
    public class ItemStrategyFactory<T> where T : class
    {
        /// <summary>
        /// Each factory holds its own strategy instances, bound to one DAO and unit of work.
        /// </summary>
        private readonly Dictionary<ExecuteType, BaseGetItemStrategy<T>> strategies = new Dictionary<ExecuteType, BaseGetItemStrategy<T>>();

        public ItemStrategyFactory(IAbstractDAO<T> dao, UnitOfWorkBase uow)
        {
            strategies[ExecuteType.Create] = new BaseGetItemStrategy<T>(dao, uow);
            strategies[ExecuteType.Update] = new EditItemStrategy<T>(dao, uow);
            strategies[ExecuteType.Edit] = new EditItemStrategy<T>(dao, uow);
            strategies[ExecuteType.Delete] = new EditItemStrategy<T>(dao, uow);
        }

        public void ReplaceStrategy(ExecuteType executeType, BaseGetItemStrategy<T> strategy)
        {
            strategies[executeType] = strategy;
        }

        public BaseGetItemStrategy<T> GetStrategy(ExecuteType executeType)
        {
            // An action type with no entry throws KeyNotFoundException.
            return strategies[executeType];
        }
    }
}
