using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.Platform.BLL.Interface;
using IS.GTNExpert.Platform.BLL.Validate;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Core.Data;
using IS.Core.Data;

namespace IS.GTNExpert.BLL.GISGMP
{
    public class GISGMPChargeValidateRightItem:ICheckRightItem
    {
        /// <summary>
        /// Проверка инспекции на право действий с начислением
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inspector"></param>
        /// <param name="item"></param>
        /// <param name="itemInspectorate_Id"></param>
        /// <returns></returns>
        public bool CheckInspectorateCRUDRights<T>(Inspector inspector, T item, out long? itemInspectorate_Id)
        {
            itemInspectorate_Id = null;

             // The base check's result is discarded; only the inspectorate id it sets is used.
             new BaseValidateRightItem().CheckInspectorateCRUDRights(inspector, item, out itemInspectorate_Id);

            if (!itemInspectorate_Id.HasValue)
            {
                // Fallback lookup by charge id when the base check gives no inspectorate. Item
                // must be a GISGMPCharge, otherwise the cast yields null and Id throws.
                itemInspectorate_Id = new GISGMPChargeViewDAO(new UnitOfWork()).GetInspectorateIdById((item as GISGMPCharge).Id);
            }
            // Final rights decision compares the charge's inspectorate with the current user's
            // inspectorate and main-office flag.
            return GISGMPHelper.CheckCanRights(itemInspectorate_Id, Current.Inspectorate_Id, Current.IsMain);
        }

        /// <summary>
        /// Сообщение об отсутствии прав на выбранные действия с начислением
        /// </summary>
        /// <returns></returns>
        public string GetErrorMessage()
        {
            return "Отсутствуют права на редактирование, удаление начисления";
        }
    }
}
