using System.Collections.Generic;
using IS.GTNExpert.BLL.NSI.Interface;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Interface;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.BLL.NSI.Interface
{
    /// <summary>
    /// Интерфейс БЛЛ лица
    /// </summary>
    public interface IPersonBLL<T> : IAbstractCRUDBLL<T> where T : Person, new()
    {
    }

    /// <summary>
    /// Интерфейс БЛЛ физического лица
    /// </summary>
    public interface IPhysicalPersonBLL<T> : IAbstractCRUDBLL<T> where T : PhysicalPerson, new()
    {
    }

    /// <summary>
    /// Интерфейс БЛЛ отображения лица
    /// </summary>
    public interface IPersonViewBLL : IAbstractCRUDBLL<PersonView>
    {
    }
}

namespace IS.GTNExpert.BLL.NSI
{
    /// <summary>
    /// Интерфейс БЛЛ данных импорта
    /// </summary>
    public interface IImportDataBLL<T> : IAbstractCRUDBLL<T> where T : ImportData, new()
    {
        T GetImportData(long id);
    }

    /// <summary>
    /// БЛЛ лица
    /// </summary>
    public class PersonBLL : AbstractCRUDBLL<Person>, IPersonBLL<Person>
    {
        public PersonBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }
    }

    /// <summary>
    /// БЛЛ физического лица
    /// </summary>
    public class PhysicalPersonBLL : AbstractCRUDBLL<PhysicalPerson>, IPhysicalPersonBLL<PhysicalPerson>
    {
        public PhysicalPersonBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }
    }

    /// <summary>
    /// БЛЛ отображения лица
    /// </summary>
    public class PersonViewBLL : AbstractCRUDBLL<PersonView>, IPersonViewBLL
    {
        public PersonViewBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }
    }

    /// <summary>
    /// БЛЛ данных импорта
    /// </summary>
    public class ImportDataBLL : AbstractCRUDBLL<ImportData>, IImportDataBLL<ImportData>
    {
        public ImportDataBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public ImportData GetImportData(long id)
        {
            return GetById(id);
        }
    }
}
