/*
 * Exercises GISGMPChargeBLL against the database. It covers saving, validation refusals,
 * option-dependent rules, lookup by UIN, status handling for sent charges, payer document data,
 * operation links, the bank account lookup and inspectorate rights. Each test prepares rows
 * through DbTest and uses one BLL per UnitOfWork. It checks both the returned ResultSave or
 * validation result and a fresh Load, so what was committed is verified and not only what was
 * returned. Options 108, 221, 223 and 393 change which rules apply, so tests set them before
 * opening the unit of work that depends on them.
 */
using System;
using System.Linq;
using IS.Core.Data;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.Core.Data.Enum;
using Xunit;

namespace GISGMP.Tests
{
    public class GISGMPChargeBLLTests : DbTest
    {
        [Fact]
        public void SaveCreatesAndUpdatesCharge()
        {
            // Built directly rather than with AddCharge, so the insert goes through the BLL's
            // Create path and its validation.
            var charge = new GISGMPCharge() { BillSupplierBillID = NewUin(), BillDate = DateTime.Today, Money = 150m, Person_Id = Add(new Person()).Id };
            ResultSave created;
            using (var uow = new UnitOfWork())
            {
                created = new GISGMPChargeBLL(Rights, uow).SaveWithPrepareItem(charge, ExecuteType.Create, NoService, NoParam);
            }
            Assert.True(created.IsSaved, created.Message);
            // The update works on a freshly loaded copy in a new unit of work, the way an edit of
            // a stored charge would.
            var item = Load<GISGMPCharge>(created.Id);
            item.Money = 250m;
            item.SrvCode = "S2";
            using (var uow = new UnitOfWork())
            {
                Assert.True(new GISGMPChargeBLL(Rights, uow).SaveWithPrepareItem(item, ExecuteType.Update, NoService, NoParam).IsSaved);
            }
            var stored = Load<GISGMPCharge>(created.Id);
            Assert.Equal(250m, stored.Money);
            Assert.Equal("S2", stored.SrvCode);
            // The update leaves the UIN as it was created.
            Assert.Equal(charge.BillSupplierBillID, stored.BillSupplierBillID);
        }

        [Fact]
        public void SaveRefusesChargeBreakingRules()
        {
            var uin = NewUin();
            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPChargeBLL(Rights, uow);
                // A charge with a PguId, sent with query parameters that lack isEnabledService, is
                // refused with a message that names that key.
                var result = bll.SaveWithPrepareItem(new GISGMPCharge() { BillSupplierBillID = uin, Money = 1m, PguId = "p" }, ExecuteType.Create, Param("{}"), NoParam);
                Assert.False(result.IsSaved);
                Assert.Contains("isEnabledService", result.Message);

                // Three faults at once: a PackageId, zero Money and no Person_Id. All three
                // messages appear in one Message, so validation gathers errors instead of stopping
                // at the first.
                result = bll.SaveWithPrepareItem(new GISGMPCharge() { BillSupplierBillID = uin, PackageId = "pkg" }, ExecuteType.Create, NoService, NoParam);
                Assert.Contains("в обработке", result.Message);
                Assert.Contains("Сумма должна быть больше 0!", result.Message);
                Assert.Contains("Не заполнено поле Владелец!", result.Message);

                SetOption(108, "1");
                // With option 108 on and the service enabled, a charge with no SrvCode gets
                // exactly the missing-service message and nothing else.
                result = new GISGMPChargeBLL(Rights, new UnitOfWork()).SaveWithPrepareItem(new GISGMPCharge() { BillSupplierBillID = uin, Money = 1m, PguId = "p" }, ExecuteType.Create, Param("{\"isEnabledService\":true}"), NoParam);
                Assert.Equal("Не заполнено поле Услуга!", result.Message);
            }
            using (var uow = new UnitOfWork())
            {
                // None of the three refused attempts stored a charge under the UIN, so
                // GetByBillSupplierBillID returns null.
                Assert.Null(new GISGMPChargeBLL(Rights, uow).GetByBillSupplierBillID(uin));
            }
        }

        [Fact]
        public void SaveSetsMultiplierOfEpguChargeUnderOption223()
        {
            SetOption(223, "1");
            var personId = Add(new Person()).Id;
            // Traced cases, each starting from MultiplierSize 5: PguId "pgu" with payment group 2
            // ends at 0, and with group 1 at 30. A PguId containing ExamineePassword with group 2
            // keeps its 5.
            foreach (var (pguId, group, expected) in new[] { ("pgu", 2, (int?)0), ("pgu", 1, 30), ("x?ExamineePassword=1", 2, 5) })
            {
                using (var uow = new UnitOfWork())
                {
                    var charge = new GISGMPCharge() { BillSupplierBillID = NewUin(), BillDate = DateTime.Today, Money = 1m, Person_Id = personId, PguId = pguId, MultiplierSize = 5 };
                    // paymentGroupId reaches the BLL only through these query parameters, never
                    // through the charge.
                    var result = new GISGMPChargeBLL(Rights, uow).SaveWithPrepareItem(charge, ExecuteType.Create, Param("{\"isEnabledService\":false,\"paymentGroupId\":" + group + "}"), NoParam);
                    Assert.Equal(expected, Load<GISGMPCharge>(result.Id).MultiplierSize);
                }
            }
        }

        [Fact]
        public void SaveChecksServiceAgainstPersonTypeUnderOption108()
        {
            SetOption(108, "1");
            var code = "FL-" + NewUin();
            // A catalog service with PersonTypeGroup 3, used by all three cases below.
            Add(new GISGMPServiceCatalog() { Code = code, Name = "ФЛ", PersonTypeGroup = 3 });
            var legal = Add(new Person());
            var physical = Add(new PhysicalPerson() { PhysicalPersonType_Id = 1 });
            var statement = Add(new EPGUStatementView() { PguId = "st-" + code, IsPhysical = false });
            // A legal-entity Person is refused and a PhysicalPerson of type 1 is accepted. With no
            // owner, the EPGUStatementView found by PguId (IsPhysical false) is refused too, so
            // the person type then comes from the statement.
            foreach (var (personId, pguId, expected) in new[] { (legal.Id, (string)null, false), (physical.Id, null, true), ((long?)null, statement.PguId, false) })
            {
                using (var uow = new UnitOfWork())
                {
                    var charge = new GISGMPCharge() { BillSupplierBillID = NewUin(), BillDate = DateTime.Today, Money = 1m, SrvCode = code, Person_Id = personId, PguId = pguId };
                    var result = new GISGMPChargeBLL(Rights, uow).SaveWithPrepareItem(charge, ExecuteType.Create, Param("{\"isEnabledService\":true}"), NoParam);
                    Assert.Equal(expected, result.IsSaved);
                    if (!expected)
                    {
                        Assert.Equal("Услуга не соответствует типу лица!", result.Message);
                    }
                }
            }
        }

        [Fact]
        public void FindsChargeByUin()
        {
            var first = AddCharge();
            // Two charges share one UIN, and both lookups return the one added last.
            var latest = AddCharge(x => x.BillSupplierBillID = first.BillSupplierBillID);
            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPChargeBLL(Rights, uow);
                Assert.Equal(latest.Id, bll.GetByBillSupplierBillID(first.BillSupplierBillID).Id);
                Assert.Equal(latest.Id, bll.GetChargeIdByBillSupplierBillID(first.BillSupplierBillID));
                // An unknown UIN gives null from both lookups rather than an exception.
                Assert.Null(bll.GetByBillSupplierBillID("unknown"));
                Assert.Null(bll.GetChargeIdByBillSupplierBillID("unknown"));
            }
        }

        [Fact]
        public void UpdateOfSentChargeMakesItSentAgainWithChangeStatus()
        {
            var sent = AddCharge(x => x.IsSended = true);
            var annulled = AddCharge(x => { x.IsSended = true; x.ChangeStatus = "3"; });
            var unsent = AddCharge(x => x.ChangeStatus = "3");
            // Loads a fresh copy, sets ChangeStatus, saves it as an update in its own unit of work
            // and returns what was stored.
            Func<GISGMPCharge, string, GISGMPCharge> update = (charge, status) =>
            {
                var item = Load<GISGMPCharge>(charge.Id);
                item.ChangeStatus = status;
                using (var uow = new UnitOfWork())
                {
                    Assert.True(new GISGMPChargeBLL(Rights, uow).SaveWithPrepareItem(item, ExecuteType.Update, NoService, NoParam).IsSaved);
                }
                return Load<GISGMPCharge>(charge.Id);
            };

            // A sent charge with no status becomes "2", is marked unsent so it goes out again, and
            // gets a ChangeDate.
            var stored = update(sent, null);
            Assert.Equal("2", stored.ChangeStatus);
            Assert.False(stored.IsSended);
            Assert.NotNull(stored.ChangeDate);
            // A sent annulled charge ("3") becomes "4".
            Assert.Equal("4", update(annulled, null).ChangeStatus);
            // An unsent charge whose status is cleared is stored with no status and no ChangeDate.
            stored = update(unsent, null);
            Assert.Null(stored.ChangeStatus);
            Assert.Null(stored.ChangeDate);
            // With option 221 set to "1.16.3", a sent annulled charge updated with an empty status
            // becomes "2", not "4".
            SetOption(221, "1.16.3");
            Assert.Equal("2", update(AddCharge(x => { x.IsSended = true; x.ChangeStatus = "3"; }), "").ChangeStatus);

            // An unsent charge that still carries status "3" into the update is refused with a
            // plain Exception, not a ResultSave.
            var cancelled = Load<GISGMPCharge>(AddCharge(x => x.ChangeStatus = "3").Id);
            using (var uow = new UnitOfWork())
            {
                var error = Assert.Throws<Exception>(() => new GISGMPChargeBLL(Rights, uow).SaveWithPrepareItem(cancelled, ExecuteType.Update, NoService, NoParam));
                Assert.StartsWith("Запрещено изменять аннулированные начисления.", error.Message);
            }
        }

        [Fact]
        public void UpdateBudgetIndexFillsPayerDocument()
        {
            var passport = Add(new IdentityDocumentType() { Code = 21 });
            var unknown = Add(new IdentityDocumentType() { Code = 99 });
            // Each case gives the owner, the expected BudgetIndexStatus and the expected
            // BudgetIndexTaxDocNumber. Document type code 21 with "45 01 123456" gives "24" and
            // "01;4501123456", with the spaces dropped. An IP with license "77 АВ 123456" gives
            // "08" and "22;77АВ123456". Unknown code 99 gives "00;123". A plain Person gives "08"
            // and "0".
            var cases = new[]
            {
                (Add(new PhysicalPerson() { PhysicalPersonType_Id = 1, IdentityDocumentNumber = "45 01 123456", IdentityDocumentType_Id = passport.Id }), "24", "01;4501123456"),
                (Add(new PhysicalPerson() { PhysicalPersonType_Id = PhysicalPersonTypeConsts.IP, DriverLicense = "77 АВ 123456" }), "08", "22;77АВ123456"),
                (Add(new PhysicalPerson() { PhysicalPersonType_Id = 1, IdentityDocumentNumber = "123", IdentityDocumentType_Id = unknown.Id }), "24", "00;123"),
                (Add(new Person()), "08", "0"),
            };
            foreach (var (person, status, document) in cases)
            {
                using (var uow = new UnitOfWork())
                {
                    var charge = new GISGMPCharge();
                    var result = new GISGMPChargeBLL(Rights, uow).UpdateBudgetIndex(charge, person.Id);
                    Assert.True(result.IsValidate);
                    // UpdateBudgetIndex also sets the charge's owner to the given person.
                    Assert.Equal(person.Id, charge.Person_Id);
                    Assert.Equal(status, charge.BudgetIndexStatus);
                    Assert.Equal(document, charge.BudgetIndexTaxDocNumber);
                    // Only the unknown document code produces a message, and the result still
                    // counts as valid.
                    Assert.Equal(document.StartsWith("00") ? "Неизвестный код удостоверения личности: 99" : null, result.Message);
                }
            }
            using (var uow = new UnitOfWork())
            {
                // A PhysicalPerson with neither an identity document nor a license is the only
                // case refused.
                var result = new GISGMPChargeBLL(Rights, uow).UpdateBudgetIndex(new GISGMPCharge(), Add(new PhysicalPerson()).Id);
                Assert.False(result.IsValidate);
                Assert.Equal("Заполните номер документа, удостоверяющий личность!", result.Message);
            }
        }

        [Fact]
        public void DeleteOperationReferenceDetachesOnlyAnnulledCharge()
        {
            SetOption(108, "1");
            Add(new GISGMPServiceCatalog() { Code = NewUin(), PersonTypeGroup = 3 });
            var operation = AddOperation();
            var annulled = AddCharge(x => { x.Operation_Id = operation.Id; x.IsSended = true; x.ChangeStatus = "3"; });
            var active = AddCharge(x => { x.Operation_Id = operation.Id; x.IsSended = true; });
            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPChargeBLL(Rights, uow);
                // Only an annulled charge can be detached. The active one is refused and keeps its
                // Operation_Id.
                Assert.True(bll.DeleteOperationReference(annulled.Id).IsSaved);
                var refused = bll.DeleteOperationReference(active.Id);
                Assert.False(refused.IsSaved);
                Assert.Equal("Нельзя отвязать начисление от операции, т. к. оно не аннулировано!", refused.Message);
                // Detaching the same charge a second time reports that it has no link.
                Assert.Equal("У данного начисления отсутствует связь с операцией.", bll.DeleteOperationReference(annulled.Id).Message);
            }
            // The changes are stored without a separate save call, as the fresh Load shows.
            Assert.Null(Load<GISGMPCharge>(annulled.Id).Operation_Id);
            Assert.Equal(operation.Id, Load<GISGMPCharge>(active.Id).Operation_Id);
        }

        [Fact]
        public void BindChargesToOperationMovesCharges()
        {
            var oldOperation = AddOperation();
            var newOperation = AddOperation();
            var old = new[] { AddCharge(x => x.Operation_Id = oldOperation.Id), AddCharge(x => x.Operation_Id = oldOperation.Id) };
            var bound = new[] { AddCharge(), AddCharge() };
            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPChargeBLL(Rights, uow);
                // The first array is bound to the new operation and the second is detached.
                // IsChangeWithoutSave is false afterwards, so nothing is left pending.
                bll.BindChargesToOperation(bound.Select(x => x.Id).ToArray(), old.Select(x => x.Id).ToArray(), newOperation.Id);
                Assert.False(bll.IsChangeWithoutSave);
            }
            Assert.All(old, x => Assert.Null(Load<GISGMPCharge>(x.Id).Operation_Id));
            Assert.All(bound, x => Assert.Equal(newOperation.Id, Load<GISGMPCharge>(x.Id).Operation_Id));

            using (var uow = new UnitOfWork())
            {
                // With nothing to bind, the detach list still applies, even to a charge linked to
                // the target operation.
                new GISGMPChargeBLL(Rights, uow).BindChargesToOperation(new long[0], new[] { bound[0].Id }, newOperation.Id);
            }
            Assert.Null(Load<GISGMPCharge>(bound[0].Id).Operation_Id);
        }

        [Fact]
        public void GetCorrespondentBankAccountReadsOption393()
        {
            using (var uow = new UnitOfWork())
            {
                var bll = new GISGMPChargeBLL(Rights, uow);
                // With option 393 empty, the first account is refused with the option message
                // while the second passes without it. A null account yields an error message
                // instead of an exception.
                var result = bll.GetCorrespondentBankAccount("03100643000000017300");
                Assert.False(result.IsValidate);
                Assert.Equal("Заполните номер единого казначейского счета в опциях!", result.Message);
                Assert.True(bll.GetCorrespondentBankAccount("40702810000000000001").IsValidate);
                Assert.StartsWith("Произошла ошибка при получении", bll.GetCorrespondentBankAccount(null).Message);
            }
            SetOption(393, "40102810545370000003");
            using (var uow = new UnitOfWork())
            {
                var result = new GISGMPChargeBLL(Rights, uow).GetCorrespondentBankAccount("03100643000000017300");
                Assert.True(result.IsValidate);
                // Once option 393 is set, its value is returned as Data for the first account.
                Assert.Equal("40102810545370000003", result.Data);
            }
        }

        [Fact]
        public void RightsCheckRefusesChargeOfAnotherInspectorate()
        {
            var operation = AddOperation();
            var charge = AddCharge(x => x.Operation_Id = operation.Id);
            Func<ResultSave> save = () =>
            {
                using (var uow = new UnitOfWork())
                {
                    // The rights item is passed only here, so the rights check applies. Each call
                    // saves a fresh copy in its own unit of work.
                    return new GISGMPChargeBLL(Rights, uow, new GISGMPChargeValidateRightItem()).SaveWithPrepareItem(Load<GISGMPCharge>(charge.Id), ExecuteType.Update, NoService, NoParam);
                }
            };
            // A different inspectorate in Current is refused unless IsMain is set. The charge's
            // own inspectorate is allowed without IsMain.
            Current.Inspectorate_Id = AddOperation().Inspectorate_Id;
            var refused = save();
            Assert.False(refused.IsSaved);
            Assert.Equal("Отсутствуют права на редактирование, удаление начисления", refused.Message);
            Current.IsMain = true;
            Assert.True(save().IsSaved);
            Current.IsMain = false;
            Current.Inspectorate_Id = operation.Inspectorate_Id;
            Assert.True(save().IsSaved);
        }
    }
}
