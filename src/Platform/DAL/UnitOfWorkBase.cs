using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Единица работы над контекстом данных
    /// </summary>
    public abstract class UnitOfWorkBase : IDisposable
    {
        private readonly bool isCheck;

        /// <summary>
        /// Контекст данных
        /// </summary>
        public DbContext Context { get; private set; }

        /// <param name="context">Контекст данных</param>
        /// <param name="isCheck">Проверять ли сущности при SaveChanges</param>
        protected UnitOfWorkBase(DbContext context, bool isCheck)
        {
            this.Context = context;
            this.isCheck = isCheck;
        }

        /// <summary>
        /// Сохранить изменения, проверив добавленные и изменённые сущности (если проверка включена)
        /// </summary>
        public void SaveChanges()
        {
            if (isCheck)
            {
                var errors = new List<ValidationResult>();
                foreach (var entry in Context.ChangeTracker.Entries().Where(x => x.State == EntityState.Added || x.State == EntityState.Modified))
                {
                    Validator.TryValidateObject(entry.Entity, new ValidationContext(entry.Entity), errors, true);
                }
                if (errors.Count > 0)
                {
                    throw new ValidationException(string.Join(Environment.NewLine, errors.Select(x => x.ErrorMessage)));
                }
            }
            Context.SaveChanges();
        }

        /// <summary>
        /// Сохранить изменения без проверки
        /// </summary>
        public void SaveChangesWithoutCheck()
        {
            Context.SaveChanges();
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
