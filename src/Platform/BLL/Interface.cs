/*
 * Exposes the read-by-id and prepare-and-save entry points of the CRUD business layer, as
 * implemented by AbstractCRUDBLL.
 */
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Platform.BLL.Interface
{
    /// <summary>
    /// Интерфейс БЛЛ с операциями чтения и сохранения
    /// </summary>
    public interface IAbstractCRUDBLL<T> where T : class, new()
    {
        T GetById(long id);

        /// <summary>
        /// Delete is chosen by executeType, not by a separate method.
        /// </summary>
        ResultSave SaveWithPrepareItem(T item, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize, BaseParamValidate baseParamValidate);
    }
}
