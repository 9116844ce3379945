/*
 * Prepares, validates and updates charge records, and links charges to accounting operations. It
 * fills payer budget index fields from a person record and checks that a charge's service matches
 * the payer type. Helper business and data objects are created lazily on first property access and
 * share this instance's user rights and unit of work. Each constructor replaces the Update item
 * strategy with EditGISGMPChargeGetItemStrategy. DeleteOperationReference briefly installs a
 * different Update strategy and restores the edit strategy in its finally block, so the factory's
 * Update strategy is state shared by every update made through this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using IS.Core.Data;
using IS.GTNExpert.BLL.GISGMP.CreateStrategy.GISGMPCharge;
using IS.GTNExpert.BLL.GISGMP.Interface;
using IS.GTNExpert.BLL.NSI;
using IS.GTNExpert.BLL.NSI.Interface;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.EPGU;
using IS.GTNExpert.DAL.EPGU.Interface;
using IS.GTNExpert.DAL.GISGMP;
using IS.GTNExpert.DAL.GISGMP.Interface;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.BLL.GetItemStrategy;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;
namespace IS.GTNExpert.BLL.GISGMP
{
  /// <summary>
  /// Начисление
  /// </summary>
  public class GISGMPChargeBLL : AbstractCRUDBLL<GISGMPCharge>, IGISGMPChargeBLL<GISGMPCharge>
  {
    /// <summary>
    /// Работа с персоной
    /// </summary>
    protected IPersonBLL<Person> personBLL = null;
    /// <summary>
    /// Работа с отображением персоны
    /// </summary>
    protected IPersonViewBLL personViewBLL = null;
    /// <summary>
    /// Связь с физ лицом
    /// </summary>
    protected IPhysicalPersonBLL<PhysicalPerson> physicalPersonBLL = null;
    /// <summary>
    /// Интерфейс для работы с опциями
    /// </summary>
    protected IGetOption regionOptionBLL = null;
    /// <summary>
    /// Карта
    /// </summary>
    protected IAbstractDAO<GISGMPCharge> gisgmpChargeDAO = null;
    /// <summary>
    /// Работа с персоной
    /// </summary>
    protected virtual IPersonBLL<Person> PersonBLL
    {
      get
      {
        // The helper is built on the first call and cached in the field, so later calls reuse it
        // in the same unit of work. The property is virtual, so a subclass can supply a different
        // implementation.
        if (personBLL == null)
        {
          this.personBLL = new PersonBLL(this._userRights, uow) { IsDeleteWithoutSave = true };
        }
        return personBLL;
      }
    }

    /// <summary>
    /// Отображения физ лица
    /// </summary>
    protected IPersonViewBLL PersonViewBLL
    {
      get
      {
        if (personViewBLL == null)
        {
          this.personViewBLL = new PersonViewBLL(this._userRights, uow);
        }
        return this.personViewBLL;
      }
    }

    /// <summary>
    /// Связь с физ лицом
    /// </summary>
    protected virtual IPhysicalPersonBLL<PhysicalPerson> PhysicalPersonBLL
    {
      get
      {
        if (physicalPersonBLL == null)
        {
          this.physicalPersonBLL = new PhysicalPersonBLL(this._userRights, uow) { IsDeleteWithoutSave = true };
        }
        return this.physicalPersonBLL;
      }
    }

    /// <summary>
    /// Интерфейс для работы с опциями
    /// </summary>
    protected virtual IGetOption RegionOptionBLL
    {
      get
      {
        if (regionOptionBLL == null)
        {
          regionOptionBLL = new RegionOptionBLL(this._userRights, uow);
        }
        return regionOptionBLL;
      }
    }

    /// <summary>
    /// Карта
    /// </summary>
    protected IAbstractDAO<GISGMPCharge> GISGMPChargeDAO
    {
      get
      {
        // Resolved through the virtual GetCRUDDAO and cached, so the typed DAO lookups below and
        // the item strategies all use one DAO instance.
        if (gisgmpChargeDAO == null)
        {
          this.gisgmpChargeDAO = this.GetCRUDDAO();
        }
        return this.gisgmpChargeDAO;
      }
    }

    public GISGMPChargeBLL(List<UserRights> userRights, UnitOfWorkBase uow) : base(userRights, uow)
    {
      // Passing GISGMPChargeDAO and RegionOptionBLL here creates both helpers during construction,
      // because the strategy receives them immediately.
      GetItemStrategyFactory().ReplaceStrategy(ExecuteType.Update, new EditGISGMPChargeGetItemStrategy(GISGMPChargeDAO, uow, RegionOptionBLL));
    }

    public GISGMPChargeBLL(List<UserRights> userRights, UnitOfWorkBase uow, ICheckRightItem checkRightItem) : base(userRights, uow, checkRightItem)
    {
      GetItemStrategyFactory().ReplaceStrategy(ExecuteType.Update, new EditGISGMPChargeGetItemStrategy(GISGMPChargeDAO, uow, RegionOptionBLL));
    }

    public GISGMPChargeBLL(List<UserRights> userRights, UnitOfWorkBase uow, Inspector inspector, Inspectorate inspectorate) : base(userRights, uow, inspector, inspectorate)
    {
      GetItemStrategyFactory().ReplaceStrategy(ExecuteType.Update, new EditGISGMPChargeGetItemStrategy(GISGMPChargeDAO, uow, RegionOptionBLL));
    }

    public override IAbstractDAO<GISGMPCharge> GetCRUDDAO()
    {
      return GetDAOFactory().GetDAO<GISGMPChargeDAO, IAbstractDAO<GISGMPCharge>>();
    }

    /// <summary>
    /// Получить идентификатор начисления по идентификатору привязанного ЕНП
    /// </summary>
    /// <param name="billSupplierBillID"></param>
    /// <returns></returns>
    public long? GetChargeIdByBillSupplierBillID(string billSupplierBillID)
    {
      // The cast needs the DAO from GetCRUDDAO to implement IGISGMPChargeDAO; a DAO that does not
      // would raise InvalidCastException.
      var dao = (IGISGMPChargeDAO)GISGMPChargeDAO;
      return dao.GetChargeIdByBillSupplierBillID(billSupplierBillID);
    }

    protected override PrepareItemResult<GISGMPCharge> GetNewItemWithMapping(GISGMPCharge jsonItem, ExecuteType executeType, QueryParamDeserialize queryParamDeserialize)
    {
      // Only Create and Update get the extra checks; every other execute type goes straight to the
      // base mapping.
      if (executeType == ExecuteType.Create || executeType == ExecuteType.Update)
      {
        PrepareItemResult<GISGMPCharge> result = new PrepareItemResult<GISGMPCharge>() { IsSuccessPrepare = true };
        // Region option 223 applies only when PguId is non-blank and does not contain
        // "ExamineePassword=". In that case a paymentGroupId of 2 sets MultiplierSize to 0 and any
        // other value sets it to 30. For example, paymentGroupId 5 gives 30.
        if (RegionOptionBLL.GetOptionBoolean(223) && !string.IsNullOrWhiteSpace(jsonItem.PguId) && jsonItem.PguId.IndexOf("ExamineePassword=") == -1)
        {
          var paymentGroupId = queryParamDeserialize.GetLong("paymentGroupId");
          jsonItem.MultiplierSize = (paymentGroupId == 2 ? 0 : 30);
        }
        var isEnabledService = queryParamDeserialize.GetBool("isEnabledService");
        // A missing flag adds an error but does not return at once, so the option 108 check below
        // can add its own error and both are reported together.
        if (!isEnabledService.HasValue)
        {
          result.AddError("Не указан обязательный параметр для сохранения - isEnabledService!");
        }
        if (RegionOptionBLL.GetOptionBoolean(108))
        {
          // Under option 108, only a new charge (Id 0) with isEnabledService true must have
          // SrvCode. A null flag makes the comparison false and skips this check.
          if (jsonItem.Id == 0 && isEnabledService == true && string.IsNullOrEmpty(jsonItem.SrvCode))
          {
            result.AddError("Не заполнено поле Услуга!");
          }
        }
        // When the checks above have made the result unsuccessful, the errors are returned and the
        // base mapping is not run.
        if (!result.IsSuccessPrepare)
        {
          return result;
        }
      }
      return base.GetNewItemWithMapping(jsonItem, executeType, queryParamDeserialize);
    }

    public override ValidateResult IsValidate(GISGMPCharge item, BaseParamValidate baseParamValidate)
    {
      // Checks here only add errors to the base result and never clear errors the base already
      // added.
      var result = base.IsValidate(item, baseParamValidate);
      // A non-blank PackageId blocks any change, whatever else is valid.
      if (!String.IsNullOrWhiteSpace(item.PackageId))
      {
        result.AddError("Нельзя изменять начисление, т.к. оно находится в статусе \"в обработке\". Дождитесь окончания обработки начисления в ГИС ГМП!");
      }
      if (item.Money <= 0)
      {
        result.AddError("Сумма должна быть больше 0!");
      }
      if (item.Person_Id == null && String.IsNullOrWhiteSpace(item.PguId))
      {
        result.AddError("Не заполнено поле Владелец!");
        // Returns early because the service and payer-type check below needs either Person_Id or
        // PguId to find the payer.
        return result;
      }
      if (RegionOptionBLL.GetOptionBoolean(108) && !CheckServiceByPersonType(item))
      {
        result.AddError("Услуга не соответствует типу лица!");
      }
      return result;
    }

    /// <summary>
    /// Получить начисление по идентификатору ЕНП
    /// </summary>
    /// <param name="billSupplierBillID"></param>
    /// <returns></returns>
    public GISGMPCharge GetByBillSupplierBillID(string billSupplierBillID)
    {
      // Looks the charge up by UIN, using the given bill identifier as that UIN.
      var dao = (IGISGMPChargeDAO)GISGMPChargeDAO;
      return dao.GetByUIN(billSupplierBillID);
    }

    /// <summary>
    /// Обновить информацию о плательщике по идентификатору персоны
    /// </summary>
    public ValidateResult UpdateBudgetIndex(GISGMPCharge item, long person_Id)
    {
      // Warnings keep the result valid; only the missing-document branch adds an error.
      var validateResult = new ValidateResult() { IsValidate = true };
      var person = PersonBLL.GetById(person_Id);
      // Both the navigation property and the foreign key are taken from the loaded person, so they
      // stay consistent.
      item.Person = person;
      item.Person_Id = person.Id;
      // Only the PhysicalPerson subtype gets a document number; any other person type gets "0" and
      // status "08".
      var personIndividual = person as PhysicalPerson;
      if (personIndividual != null)
      {
        // The IP physical person type gets status "08"; every other physical person type gets
        // "24".
        if (personIndividual.PhysicalPersonType_Id == PhysicalPersonTypeConsts.IP)
        {
          item.BudgetIndexStatus = "08";
        }
        else
        {
          item.BudgetIndexStatus = "24";
        }
        // The source is chosen in order: identity document first, then driver license, and an
        // error only when both are blank.
        if (!String.IsNullOrWhiteSpace(personIndividual.IdentityDocumentNumber))
        {
          var identityDocumentNumber = personIndividual.IdentityDocumentNumber.Replace(" ", "");
          // The document type code comes from a separate PhysicalPersonBLL load, and the helper
          // then maps it to a code.
          var identityDocumentCode = (int)PhysicalPersonBLL.GetById(person.Id).IdentityDocumentType.Code;
          var gisgmpDocCode = GISGMPHelper.GetGisGmpDocCodeByIdentityCode(identityDocumentCode);
          if (gisgmpDocCode.HasValue)
          {
            // The "{0:00}" format pads the code to two digits. For example, code 7 with number "45
            // 01 123456" gives "07;4501123456".
            item.BudgetIndexTaxDocNumber = String.Format("{0:00};{1}", gisgmpDocCode.Value, identityDocumentNumber);
          }
          else
          {
            // An unmapped code still produces a value, with the prefix "00" and a warning. For
            // example, "00;4501123456".
            gisgmpDocCode = 00;
            validateResult.AddWarning("Неизвестный код удостоверения личности: " + identityDocumentCode);
            item.BudgetIndexTaxDocNumber = String.Format("{0:00};{1}", gisgmpDocCode, identityDocumentNumber);
          }
        }
        else if (!String.IsNullOrWhiteSpace(personIndividual.DriverLicense))
        {
          var license = personIndividual.DriverLicense.Replace(" ", "");
          // Driver licenses use the fixed code 22, so a license "77 AB 123" becomes "22;77AB123".
          item.BudgetIndexTaxDocNumber = String.Format("{0:00};{1}", 22, license); // Бланк водительского удостоверения https://abc.oktmo.online/clf.php?off=4100&id=31&tp=1
        }
        else
        {
          // The status set above is kept on the item even though this branch adds an error.
          validateResult.AddError("Заполните номер документа, удостоверяющий личность!");
        }
      }
      else
      {
        item.BudgetIndexTaxDocNumber = "0";
        item.BudgetIndexStatus = "08";
      }
      return validateResult;
    }


    /// <summary>
    /// Установить выбранному начислению тип очистки Удаление бухгалтерской ссылки 
    /// </summary>
    /// <param name="charge_Id"></param>
    public ResultSave DeleteOperationReference(long charge_Id)
    {
      var result = new ResultSave() { IsSaved = true };
      try
      {
        // The Update save now loads the charge through the delete-reference strategy, which is why
        // a stub carrying only the Id is enough to save.
        GetItemStrategyFactory().ReplaceStrategy(ExecuteType.Update, new DeleteOperationReferenceGISGMPChargeGetItemStrategy(GISGMPChargeDAO, uow));
        // isEnabledService is false so the required-parameter check in GetNewItemWithMapping
        // passes and the option 108 SrvCode check is skipped.
        return SaveWithPrepareItem(new GISGMPCharge() { Id = charge_Id }, ExecuteType.Update, new QueryParamDeserialize("{\"isEnabledService\":false}"), new BaseParamValidate());
      }
      catch (Exception ex)
      {
        // Any exception from the swap or the save is returned as an error result instead of being
        // thrown.
        result.SetError(ExceptionHelper.GetFullMessage(ex));
        return result;
      }
      finally
      {
        // Runs on success and on exception, so later updates on this instance go back to the
        // normal edit strategy.
        GetItemStrategyFactory().ReplaceStrategy(ExecuteType.Update, new EditGISGMPChargeGetItemStrategy(GISGMPChargeDAO, uow, RegionOptionBLL));
      }
    }

    /// <summary>
    /// Проверяет на соответствие услуги типу лица
    /// </summary>
    public bool CheckServiceByPersonType(GISGMPCharge item)
    {
      var dao = GetDAOFactory().GetDAO<GISGMPServiceCatalogDAO, IGISGMPServiceCatalogDAO>();
      // When no catalog entry has a PersonTypeGroup, the whole check is treated as off and every
      // charge passes. This loads all catalog entries.
      if (!(dao.GetAll().Any(x => x.PersonTypeGroup != null)))
      {
        return true;
      }
      var service = dao.GetByCode(item.SrvCode);
      // A charge without a known service has no service to match against the payer type.
      if (service == null)
      {
        return true;
      }

      // A known person takes precedence over the statement PguId.
      if (item.Person_Id != null)
      {
        // The person's group name is read from the person view, not from the person entity.
        var personView = PersonViewBLL.GetById((long)item.Person_Id);
        return CheckServiceByPersonTypeFromPerson(service, personView.PersonGroupName);
      }

      if (item.PguId != null)
      {
        var daoSt = GetDAOFactory().GetDAO<EPGUStatementViewDAO, IEPGUStatementViewDAO>();
        var statementView = daoSt.GetByPguId(item.PguId);
        // A statement that is not physical is treated as juridical; the statement's physical
        // person group decides between IP and other physical persons.
        return CheckServiceByPersonTypeFromStatement(service, !(bool)statementView.IsPhysical, statementView.PhysicalPersonGroup);
      }
      // Reached only when neither Person_Id nor PguId is set; IsValidate returns before calling
      // this method in that case.
      return false;
    }

    private bool CheckServiceByPersonTypeFromPerson(GISGMPServiceCatalog service, string personGroupName)
    {
      // PersonTypeGroup values 2, 4 and 3 each accept fixed group names, and any other value
      // rejects. For example, group 3 with "ИП" returns false.
      if (service.PersonTypeGroup == 2)
      {
        if (personGroupName == "ЮЛ" || personGroupName == "КФХ (ЮЛ)")
        {
          return true;
        }
      }
      if (service.PersonTypeGroup == 4 && personGroupName == "ИП")
      {
        return true;
      }
      if (service.PersonTypeGroup == 3)
      {
        if (personGroupName == "КФХ (ФЛ)" || personGroupName == "ФЛ")
        {
          return true;
        }
      }
      return false;
    }

    private bool CheckServiceByPersonTypeFromStatement(GISGMPServiceCatalog service, bool isJuridical, long? physicalPersonGroup)
    {
      // For group 3, a non-juridical statement passes unless its group is IP; a null group counts
      // as non-IP, so a physical statement with no group passes.
      if (service.PersonTypeGroup == 2 && isJuridical)
      {
        return true;
      }
      if (service.PersonTypeGroup == 4 && physicalPersonGroup == PhysicalPersonTypeConsts.IP)
      {
        return true;
      }
      if (service.PersonTypeGroup == 3 && !isJuridical && physicalPersonGroup != PhysicalPersonTypeConsts.IP)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Выбрать начислениям тип очистки Привязка к бух.проводке
    /// </summary>
    public void BindChargesToOperation(long[] charge_Id, long[] oldCharge_Id, long operation_Id)
    {
      // IsChangeWithoutSave stays true for every Save except the last one across both arrays, and
      // is cleared just before that final Save.
      IsChangeWithoutSave = true;
      if (oldCharge_Id != null)
      {
        for (int i = 0; i < oldCharge_Id.Length; i++)
        {
          var charge = GISGMPChargeDAO.GetById(oldCharge_Id[i]);
          // Unbinding runs before binding, so a charge in both arrays ends up bound to
          // operation_Id.
          charge.Operation_Id = null;
          // The last unbinding clears the flag only when no new charges follow. With old [5,6] and
          // new [], it is cleared before saving 6; with old [5] and new [7,8], it is cleared
          // before saving 8.
          if (i == oldCharge_Id.Length - 1 && (charge_Id == null || charge_Id.Length == 0))
          {
            IsChangeWithoutSave = false;
          }
          Save(charge, new QueryParamDeserialize(""), new BaseParamValidate());
        }
      }
      if (charge_Id != null)
      {
        for (int i = 0; i < charge_Id.Length; i++)
        {
          var charge = GISGMPChargeDAO.GetById(charge_Id[i]);
          charge.Operation_Id = operation_Id;
          if (i == charge_Id.Length - 1)
          {
            IsChangeWithoutSave = false;
          }
          Save(charge, new QueryParamDeserialize(""), new BaseParamValidate());
        }
      }
    }

    public ValidateResult GetCorrespondentBankAccount(string bankAccount)
    {
      ValidateResult validate = new ValidateResult() { IsValidate = true };
      try
      {
        // Reads region option 393 directly through its DAO rather than through RegionOptionBLL.
        var opt393 = GetDAOFactory().GetDAO<RegionOptionDAO, Platform.DAL.Common.Interface.IRegionOptionDAO>().Get(393).ValueData;
        // Only when the option is blank are the account prefixes checked; any other account passes
        // and gets the blank option value back in Data.
        if (string.IsNullOrWhiteSpace(opt393))
        {
          if (bankAccount.StartsWith("03100")
          || bankAccount.StartsWith("03212")
          || bankAccount.StartsWith("03222")
          || bankAccount.StartsWith("03232")
          || bankAccount.StartsWith("03242")
          || bankAccount.StartsWith("03252")
          || bankAccount.StartsWith("03262")
          || bankAccount.StartsWith("03272")
          || bankAccount.StartsWith("03214")
          || bankAccount.StartsWith("03224")
          || bankAccount.StartsWith("03234")
          || bankAccount.StartsWith("03254")
          )
          {
            validate.AddError("Заполните номер единого казначейского счета в опциях!");
            return validate;
          }
        }
        // Data holds the option's raw value, which can be blank when the account's prefix is not
        // in the list.
        validate.Data = opt393;
        return validate;
      }
      catch (Exception ex)
      {
        // Failures, including a failed option lookup, become an error result instead of an
        // exception.
        validate.AddError("Произошла ошибка при получении Номера единого казначейского счета: " + ExceptionHelper.GetFullMessage(ex));
        return validate;
      }
    }

  }
}
