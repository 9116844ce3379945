/*
 * Gives platform operations the shared CRUD business logic, built either from rights and a unit of
 * work alone or also with an inspector and an inspectorate.
 */
using System.Collections.Generic;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.BLL.Operation
{
    /// <summary>
    /// БЛЛ операции
    /// </summary>
    public class OperationBLL : AbstractCRUDBLL<Platform.Core.Data.Operation>
    {
        public OperationBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        public OperationBLL(List<UserRights> userRights, UnitOfWorkBase uow, Inspector inspector, Inspectorate inspectorate)
            : base(userRights, uow, inspector, inspectorate)
        {
        }
    }
}
