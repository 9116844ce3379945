/*
 * Checks the service catalog BLL and the static IdentifierVerifier against the database prepared
 * by DbTest. Each test builds its rows with DbTest helpers and runs the code under test in its own
 * UnitOfWork. Results are read from the returned result objects or through a fresh Load. Region
 * options are switched with SetOption between units of work, because the base constructor resets
 * them to their defaults before every test.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data.Enum;
using IS.GTNExpert.Platform.Core.Data.Param;
using Xunit;

namespace GISGMP.Tests
{
    public class CatalogAndIdentifierTests : DbTest
    {
        [Fact]
        public void ServiceCatalogSavesListsAndRefusesDelete()
        {
            // The code gets a fresh 20-character NewUin suffix, so it cannot match a catalog row
            // left by an earlier test in the same run.
            var service = new GISGMPServiceCatalog() { Code = "C-" + NewUin(), Name = "Услуга" };
            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPServiceCatalogBLL(Rights, uow);
                Assert.True(bll.SaveWithPrepareItem(service, ExecuteType.Create, Param(""), NoParam).IsSaved);
                Assert.Contains(bll.GetAll().Cast<GISGMPServiceCatalog>(), x => x.Code == service.Code);
                // The delete is tried with a new object that carries only the Id of the saved
                // service, and the BLL refuses it with the catalog message.
                var deleted = bll.SaveWithPrepareItem(new GISGMPServiceCatalog() { Id = service.Id }, ExecuteType.Delete, Param(""), NoParam);
                Assert.False(deleted.IsSaved);
                Assert.Equal("Нельзя удалять услуги из каталога!", deleted.Message);
            }
            // This read uses a new unit of work after the first is disposed, which shows that the
            // refused delete left the row stored.
            Assert.NotNull(Load<GISGMPServiceCatalog>(service.Id));
        }

        [Fact]
        public void ControlSumUsesShiftedWeightsWhenFirstPassGivesTen()
        {
            // Expected sums for two fixed 24-digit inputs: a single leading 1 followed by zeros,
            // and all ones. Any non-digit character makes GetControlSum throw ApplicationException
            // instead of returning a value.
            Assert.Equal(1, IdentifierVerifier.GetControlSum("100000000000000000000000", false));
            Assert.Equal(7, IdentifierVerifier.GetControlSum(new string('1', 24), false));
            Assert.Throws<ApplicationException>(() => IdentifierVerifier.GetControlSum("1000000000000000000000A0", false));
        }

        [Fact]
        public void UniquenessOfUinIsCheckedAgainstStoredCharges()
        {
            var operation = AddOperation(1, PlatformOperationTypeConsts.ProtocolResolution);
            var param = new ParamSmevAgent() { Operation_Id = operation.Id, UserRights = Rights, RegionCode = 77, ResolutionSerie = "1234", ResolutionNumber = 5 };
            // CheckUniquenessOfBillSupplierBillID must derive this same identifier (24 digits plus
            // the control digit) from param, or it would not find the charge stored below.
            var uin = "000000267701201234000005";
            uin += IdentifierVerifier.GetControlSum(uin, false);
            using (var uow = new UnitOfWork())
            {
                // With no stored charge of that UIN, the check passes and Data stays null.
                var result = IdentifierVerifier.CheckUniquenessOfBillSupplierBillID(param, "1A", uow);
                Assert.True(result.IsValidate, result.ErrorMessage);
                Assert.Null(result.Data);
            }
            // A sent charge with this UIN and no ChangeStatus makes the next check fail with the
            // duplicate message.
            var charge = AddCharge(x => { x.BillSupplierBillID = uin; x.IsSended = true; });
            using (var uow = new UnitOfWork())
            {
                var result = IdentifierVerifier.CheckUniquenessOfBillSupplierBillID(param, "1A", uow);
                Assert.False(result.IsValidate);
                Assert.Equal("Начисление с УИН: " + uin + " уже существует и не аннулировано, невозможно создать ещё одно начисление с таким же УИН.", result.ErrorMessage);
                // Setting param.Id to the stored charge's Id makes the check pass, so a charge is
                // not counted as a duplicate of itself.
                param.Id = charge.Id;
                Assert.True(IdentifierVerifier.CheckUniquenessOfBillSupplierBillID(param, "1A", uow).IsValidate);
            }
            param.Id = 0;
            // An annulled copy (ChangeStatus "3") is added beside the active one. Only Data is
            // asserted afterwards, and it carries the UIN.
            AddCharge(x => { x.BillSupplierBillID = uin; x.IsSended = true; x.ChangeStatus = "3"; });
            using (var uow = new UnitOfWork())
            {
                Assert.Equal(uin, IdentifierVerifier.CheckUniquenessOfBillSupplierBillID(param, "1A", uow).Data);
            }
        }

        [Fact]
        public void UinVerificationIsNecessaryForProtocolUnderOption131()
        {
            var protocol = AddCharge(x => x.Operation_Id = AddOperation(1, PlatformOperationTypeConsts.ProtocolResolution).Id);
            var other = AddCharge(x => x.Operation_Id = AddOperation().Id);
            using (var uow = new UnitOfWork())
            {
                // Option 131 is still "0" here, as the base constructor set it.
                Assert.False(IdentifierVerifier.IsUniquenessOfBillSupplierBillIDVerificationNecessary(protocol, Rights, uow).IsValidationInProcess);
            }
            SetOption(131, "1");
            using (var uow = new UnitOfWork())
            {
                Assert.True(IdentifierVerifier.IsUniquenessOfBillSupplierBillIDVerificationNecessary(protocol, Rights, uow).IsValidationInProcess);
                // Under option 131, only the protocol-resolution operation calls for the check. A
                // charge under an operation of type 1 does not, and neither does one with no
                // operation at all.
                Assert.False(IdentifierVerifier.IsUniquenessOfBillSupplierBillIDVerificationNecessary(other, Rights, uow).IsValidationInProcess);
                Assert.False(IdentifierVerifier.IsUniquenessOfBillSupplierBillIDVerificationNecessary(new GISGMPCharge(), Rights, uow).IsValidationInProcess);
            }
        }

        [Fact]
        public void CheckedSaveRefusesValueLongerThanItsColumn()
        {
            var uin = NewUin();
            // NewUin gives 20 characters, so this value is 30 long. Add's SaveChanges throws
            // ValidationException instead of writing it.
            Assert.Throws<ValidationException>(() => AddCharge(x => x.BillSupplierBillID = uin + "1234567890"));
            using (var uow = new UnitOfWork())
            {
                // No stored UIN starts with this prefix, so nothing from the refused insert
                // reached the database.
                Assert.False(uow.Context.Set<GISGMPCharge>().Any(x => x.BillSupplierBillID.StartsWith(uin)));
            }
        }
    }
}
