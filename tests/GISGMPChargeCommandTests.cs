/*
 * Runs GISGMPChargeCommand, which takes only ids, and reads its effects back with Load. Cancelling
 * sets status "3", clears IsSended and stamps ChangeDate, and a second cancel is refused.
 * ReSendCharge clears PackageId so the charge can be cancelled again. A charge with status "4"
 * cannot be resent and keeps its PackageId.
 */
using System;
using IS.GTNExpert.BLL.GISGMP;
using IS.GTNExpert.Core.Data;
using Xunit;

namespace GISGMP.Tests
{
    public class GISGMPChargeCommandTests : DbTest
    {
        [Fact]
        public void CancellationAndReSendingAreStored()
        {
            var charge = AddCharge(x => { x.IsSended = true; x.PackageId = "pkg"; });
            var command = new GISGMPChargeCommand();
            string error;
            Assert.True(command.GISGMPChargeCancellation(charge.Id, out error));
            var stored = Load<GISGMPCharge>(charge.Id);
            Assert.Equal("3", stored.ChangeStatus);
            Assert.False(stored.IsSended);
            Assert.NotNull(stored.ChangeDate);

            Assert.False(command.GISGMPChargeCancellation(charge.Id, out error));
            Assert.Equal("Начисление уже имеет статус аннулировано", error);

            Assert.True(command.ReSendCharge(charge.Id, out error));
            Assert.Null(Load<GISGMPCharge>(charge.Id).PackageId);
            Assert.True(command.GISGMPChargeCancellation(charge.Id, out error));

            var sentAnnulled = AddCharge(x => { x.IsSended = true; x.ChangeStatus = "4"; x.PackageId = "pkg"; });
            Assert.False(command.ReSendCharge(sentAnnulled.Id, out error));
            Assert.Equal("Смена статуса недоступна.", error);
            Assert.Equal("pkg", Load<GISGMPCharge>(sentAnnulled.Id).PackageId);

            // An id with no charge throws rather than returning false.
            Assert.Throws<Exception>(() => command.GISGMPChargeCancellation(-1, out error));
        }
    }
}
