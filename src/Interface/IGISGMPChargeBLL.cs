using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.BLL.Interface;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.BLL.GISGMP.Interface
{
    /// <summary>
    /// Интерфейс бизнес-логического слоя (БЛЛ) для сущности "Начисление ГИС ГМП" 
    /// </summary>
    /// <typeparam name="T">Тип класса начисления</typeparam>
    public interface IGISGMPChargeBLL<T> : IAbstractCRUDBLL<T>
        where T : GISGMPCharge, new()
    {
        /// <summary>
        /// Получить идентификатор начисления выставленного Поставщиком услуг для Плательщика услуг
        /// </summary>
        /// <param name="billSupplierBillID">Уникальный номер начисления в ГИС ГМП</param>
        /// <returns>Идентификатор начисления (null если не нашли)</returns>
        long? GetChargeIdByBillSupplierBillID(string billSupplierBillID);

        /// <summary>
        /// Получить начисление Поставщиком услуг по идентификатору
        /// </summary>
        /// <param name="billSupplierBillID">Уникальный номер начисления в ГИС ГМП</param>
        /// <returns>Начисление если нашли и null если не нашли</returns>
        T GetByBillSupplierBillID(string billSupplierBillID);

        /// <summary>
        /// Обновить поставщика, плательщика в кодах бюджетной классификации если код бюджетной классификации = '03526000000000000000' и выставил поставщик услуг
        /// </summary>
        /// <param name="item">
        /// Начисление жилищного фонда
        /// </param>
        /// <param name="person_Id">
        /// Идентификатор плательщика
        /// </param>
        /// <returns>
        /// Возвращает результат операции результата  
        /// </returns>
        ValidateResult UpdateBudgetIndex(T item, long person_Id);
    }
}
