using System.Collections.Generic;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.Platform.BLL
{
    /// <summary>
    /// Базовый БЛЛ-класс
    /// </summary>
    public class BaseBLL<T> where T : class
    {
        /// <summary>
        /// Права пользователя
        /// </summary>
        protected List<UserRights> _userRights;
        /// <summary>
        /// Единица работы
        /// </summary>
        protected UnitOfWorkBase uow;
        private DAOFactory daoFactory;

        public BaseBLL(List<UserRights> userRights, UnitOfWorkBase uow)
        {
            this._userRights = userRights;
            this.uow = uow;
        }

        /// <summary>
        /// Фабрика DAO над единицей работы
        /// </summary>
        protected DAOFactory GetDAOFactory()
        {
            if (daoFactory == null)
            {
                daoFactory = new DAOFactory(uow);
            }
            return daoFactory;
        }
    }
}
