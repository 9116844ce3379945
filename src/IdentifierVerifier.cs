/*
 * Static checks for GIS GMP identifiers, each reporting problems in a result object instead of
 * throwing. Two methods test only the form of a payment or payer identifier. One decides, from a
 * region option and the charge's operation, whether a bill ID uniqueness check applies. Another
 * builds the bill ID for an operation, appends the check digit from GetControlSum and looks for an
 * existing charge with that ID. GetControlSum computes that digit as a weighted sum modulo 11.
 */
using IS.GTNExpert.BLL.Common;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.BLL;
using IS.GTNExpert.Platform.BLL.Common;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Param;
using System;
using System.Collections.Generic;

namespace IS.GTNExpert.BLL.GISGMP
{
    public static class IdentifierVerifier
    {
        public static ValidateResult CheckUniquePaymentIdentifier(string upi)
        {
            ValidateResult validateResult = new ValidateResult() { IsValidate = true };

            // null, blank, and any length but 32 fail alike; a 31- or 33-character value gets the
            // same error.
            if (string.IsNullOrWhiteSpace(upi) || upi.Length != 32)
            {
                validateResult.AddError("Заполните УИП. УИП должен состоять из 32 символов.", MessageType.Error);
            }

            return validateResult;
        }

        public static ValidateResult CheckUniquePayerIdentifier(string payerIdentifier)
        {
            ValidateResult validateResult = new ValidateResult() { IsValidate = true };

            // Only the length is checked: exactly 22 non-blank characters, with no test of
            // content.
            if (string.IsNullOrWhiteSpace(payerIdentifier) || payerIdentifier.Length != 22)
            {
                validateResult.AddError("Идентификатор плательщика сформирован некорректно. Идентификатор должен состоять из 22 символов.", MessageType.Error);
            }

            return validateResult;
        }

        /// <summary>
        /// Gives a valid result in every non-error case. IsValidationInProcess is set only when
        /// region option 131 is on, the charge has a non-zero Operation_Id, and that operation's
        /// type is ProtocolResolution. Any exception from the lookups becomes an error on the
        /// result.
        /// </summary>
        public static ValidateResult IsUniquenessOfBillSupplierBillIDVerificationNecessary(GISGMPCharge charge, List<UserRights> userRights, UnitOfWork uow)
        {
            ValidateResult validateResult = new ValidateResult() { IsValidate = true };
            try
            {
                var regionOptionBLL = new IS.GTNExpert.Platform.BLL.RegionOptionBLL(userRights, uow);

                if (!regionOptionBLL.GetOptionBoolean(131L))
                {
                    return validateResult;
                }

                if (!charge.Operation_Id.HasValue || charge.Operation_Id == 0)
                {
                    return validateResult;
                }

                var operationBLL = new IS.GTNExpert.BLL.Operation.OperationBLL(userRights, uow);
                var operation = operationBLL.GetById((long)charge.Operation_Id);

                if (operation.OperationType_Id != PlatformOperationTypeConsts.ProtocolResolution)
                {
                    return validateResult;
                }

                validateResult.IsValidationInProcess = true;
                return validateResult;
            }
            catch (Exception exception)
            {
                validateResult.AddError(ExceptionHelper.GetFullMessage(exception), MessageType.Error);
                return validateResult;
            }
        }

        /// <summary>
        /// Builds the bill ID the given operation would get and reports a clash with another
        /// charge. No charge with that ID, or the same charge, is valid. A sent charge with
        /// ChangeStatus "3" is valid and returns the ID in Data. Anything else is invalid with a
        /// message, and exceptions become an invalid result with the full exception text.
        /// </summary>
        public static ValidateResultSmevAgent CheckUniquenessOfBillSupplierBillID(ParamSmevAgent param, string codeParty, UnitOfWork uow)
        {
            ValidateResultSmevAgent validateResult = new ValidateResultSmevAgent { IsValidate = true };

            try
            {
                IS.GTNExpert.Platform.Core.Data.Operation op = null;
                // The OperationBLL with an explicit inspector and inspectorate is used only when
                // both are present; the charge lookup below follows the same rule.
                if (param.Inspector == null || param.Inspectorate == null)
                    op = new IS.GTNExpert.BLL.Operation.OperationBLL(param.UserRights, uow).GetById(param.Operation_Id);
                else
                    op = new IS.GTNExpert.BLL.Operation.OperationBLL(param.UserRights, uow, param.Inspector, param.Inspectorate).GetById(param.Operation_Id);

                // codeParty is read as hexadecimal and written back in decimal, left-padded to 8
                // digits: "1A" becomes 26 and then "00000026".
                long gisGmpPartyUniqueCode = Int32.Parse(codeParty, System.Globalization.NumberStyles.HexNumber);
                string uniqueGisGmpPartyUniqueCode = gisGmpPartyUniqueCode.ToString().PadLeft(8, '0');

                // The ID is the party code, region code, operation type, a literal 0, series and
                // number; the formats zero-pad numbers, so type 12 gives 012 and number 345 gives
                // 000345. GetControlSum reads the first 24 characters, so a shorter result fails
                // there.
                string billIDWithOutControlSum = string.Format("{0}{1:00}{2:000}0{3}{4:000000}", uniqueGisGmpPartyUniqueCode, param.RegionCode, op.OperationType_Id, param.ResolutionSerie, param.ResolutionNumber);
                var controlSum = IdentifierVerifier.GetControlSum(billIDWithOutControlSum, false);
                // Appended as one character, since GetControlSum returns only 0 to 9.
                var billSupplierBillID = billIDWithOutControlSum + controlSum.ToString();

                GISGMPCharge charge = null;

                if (param.Inspector == null || param.Inspectorate == null)
                {
                    charge = new GISGMPChargeBLL(param.UserRights, uow).GetByBillSupplierBillID(billSupplierBillID);
                }
                else
                {
                    charge = new GISGMPChargeBLL(param.UserRights, uow, param.Inspector, param.Inspectorate).GetByBillSupplierBillID(billSupplierBillID);
                }

                // Matching Id lets a charge pass the check against its own stored bill ID.
                if (charge == null || charge.Id == param.Id)
                {
                    return validateResult;
                }

                if (charge.IsSended && charge.ChangeStatus == "3")
                {
                    validateResult.Data = billSupplierBillID;
                }
                else
                {
                    validateResult.IsValidate = false;
                    validateResult.ErrorMessage = "Начисление с УИН: "+ billSupplierBillID + " уже существует и не аннулировано, невозможно создать ещё одно начисление с таким же УИН.";
                }
                
                return validateResult;
            }
            catch (Exception ex)
            {
                validateResult.IsValidate = false;
                validateResult.ErrorMessage = ExceptionHelper.GetFullMessage(ex);
                return validateResult;
            }
        }

        /// <summary>
        /// Computes a check digit over the first 24 characters of id, which must all be digits.
        /// Later characters are ignored and a shorter id fails on indexing. Any failure is rethrown
        /// as an ApplicationException wrapping the original.
        /// </summary>
        public static int GetControlSum(string id, bool withMove)
        {
            try
            {
                int sum = 0;
                // Column 0 holds each position's weight, running 1 to 10, again 1 to 10, then 1 to
                // 4. Column 1 receives that position's digit in the loop.
                int[,] coef = new int[24, 2];

                coef[00, 00] = 01; coef[00, 01] = 00;
                coef[01, 00] = 02; coef[01, 01] = 00;
                coef[02, 00] = 03; coef[02, 01] = 00;
                coef[03, 00] = 04; coef[03, 01] = 00;
                coef[04, 00] = 05; coef[04, 01] = 00;
                coef[05, 00] = 06; coef[05, 01] = 00;
                coef[06, 00] = 07; coef[06, 01] = 00;
                coef[07, 00] = 08; coef[07, 01] = 00;
                coef[08, 00] = 09; coef[08, 01] = 00;
                coef[09, 00] = 10; coef[09, 01] = 00;
                coef[10, 00] = 01; coef[10, 01] = 00;
                coef[11, 00] = 02; coef[11, 01] = 00;
                coef[12, 00] = 03; coef[12, 01] = 00;
                coef[13, 00] = 04; coef[13, 01] = 00;
                coef[14, 00] = 05; coef[14, 01] = 00;
                coef[15, 00] = 06; coef[15, 01] = 00;
                coef[16, 00] = 07; coef[16, 01] = 00;
                coef[17, 00] = 08; coef[17, 01] = 00;
                coef[18, 00] = 09; coef[18, 01] = 00;
                coef[19, 00] = 10; coef[19, 01] = 00;
                coef[20, 00] = 01; coef[20, 01] = 00;
                coef[21, 00] = 02; coef[21, 01] = 00;
                coef[22, 00] = 03; coef[22, 01] = 00;
                coef[23, 00] = 04; coef[23, 01] = 00;

                for (int i = 0; i <= 23; i++)
                {
                    int tmp = 0;

                    if (int.TryParse(id[i].ToString(), out tmp))
                        coef[i, 01] = tmp;
                    else
                        throw new System.ApplicationException("УИН не должен содержать буквы: " + id[i].ToString());

                    // The second pass raises each weight by 2 and wraps values above 10, so 1
                    // becomes 3, 9 becomes 1 and 10 becomes 2.
                    if (withMove)
                    {
                        coef[i, 00] = coef[i, 00] + 2;
                        if (coef[i, 00] > 10)
                        {
                            coef[i, 00] = coef[i, 00] - 10;
                        }
                    }

                    sum += (coef[i, 00] * coef[i, 01]);
                }

                int restdivision = sum % 11;

                // A remainder of 10 on the first pass triggers the shifted pass. For example, an
                // id whose only non-zero digit is a 1 at index 9 sums to 1×10 = 10, so the second
                // pass uses weight 2 there and returns 2.
                if ((restdivision == 10) && (!withMove))
                {
                    restdivision = GetControlSum(id, true);
                }

                // A remainder still 10 after the shifted pass becomes 0, keeping the result a
                // single digit.
                if (restdivision == 10)
                {
                    restdivision = 0;
                }

                return restdivision;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при расчете УИН.", ex);
            }
        }
    }
}
