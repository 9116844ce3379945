/*
 * Provides CRUD over the GIS GMP service catalog through the generic base, with both DAO hooks
 * taken from the factory as GISGMPServiceCatalogDAO. Deletion is refused because the delete step
 * only writes an error into the result.
 */
using System.Collections.Generic;
using IS.GTNExpert.BLL.NSI;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.DAL.GISGMP.Interface;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.DAL.SMEV;
using System.Runtime.CompilerServices;

namespace IS.GTNExpert.BLL.GISGMP
{
    public class GISGMPServiceCatalogBLL : AbstractCRUDBLL<GISGMPServiceCatalog>
    {
        public GISGMPServiceCatalogBLL(List<UserRights> userRights, UnitOfWorkBase uow)
            : base(userRights, uow)
        {
        }

        protected override IAbstractGetAllDAO GetAllDAO()
        {
            return this.GetDAOFactory().GetDAO<GISGMPServiceCatalogDAO, IAbstractGetAllDAO>();
        }

        public override IAbstractDAO<GISGMPServiceCatalog> GetCRUDDAO()
        {
            return this.GetDAOFactory().GetDAO<GISGMPServiceCatalogDAO, IAbstractDAO<GISGMPServiceCatalog>>();
        }

        /// <summary>
        /// Overrides the delete save step without calling the base, so no record is removed and
        /// every delete returns the given ResultSave marked with an error.
        /// </summary>
        protected override ResultSave DeleteSaveContext(PrepareItemResult<GISGMPServiceCatalog> prepareItemResult, BaseParamValidate baseParamValidate, ResultSave resultSave)
        {
            resultSave.SetError("Нельзя удалять услуги из каталога!");
            return resultSave;
        }
    }
}
