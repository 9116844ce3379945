using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Основные операции DAO над сущностью
    /// </summary>
    public interface IAbstractDAO<T> where T : class
    {
        T GetById(long id);

        List<T> GetAll();

        /// <summary>
        /// Сохранить (новый элемент с Id = 0 добавляется)
        /// </summary>
        void Save(T item);

        void Delete(T item);
    }

    /// <summary>
    /// Получение всех элементов без указания типа
    /// </summary>
    public interface IAbstractGetAllDAO
    {
        IList GetAll();
    }

    /// <summary>
    /// Базовый DAO над набором сущностей единицы работы
    /// </summary>
    public class AbstractDAO<T> : IAbstractDAO<T>, IAbstractGetAllDAO where T : class
    {
        protected UnitOfWorkBase uow;

        public AbstractDAO(UnitOfWorkBase uow)
        {
            this.uow = uow;
        }

        protected DbSet<T> Set
        {
            get { return uow.Context.Set<T>(); }
        }

        public T GetById(long id)
        {
            return Set.Find(id);
        }

        public List<T> GetAll()
        {
            return Set.ToList();
        }

        IList IAbstractGetAllDAO.GetAll()
        {
            return GetAll();
        }

        public void Save(T item)
        {
            // A detached item is attached: added when its key is not set, otherwise marked modified.
            if (uow.Context.Entry(item).State == EntityState.Detached)
            {
                Set.Update(item);
            }
        }

        public void Delete(T item)
        {
            Set.Remove(item);
        }
    }

    /// <summary>
    /// Фабрика DAO, создающая их над единицей работы
    /// </summary>
    public class DAOFactory
    {
        private readonly UnitOfWorkBase uow;

        public DAOFactory(UnitOfWorkBase uow)
        {
            this.uow = uow;
        }

        public TInterface GetDAO<TDao, TInterface>() where TDao : TInterface
        {
            return (TInterface)Activator.CreateInstance(typeof(TDao), uow);
        }
    }
}
