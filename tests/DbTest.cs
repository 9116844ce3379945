/*
 * Gives every test class the same starting state, plus small helpers that each commit or read
 * through their own UnitOfWork. xUnit builds a new instance for each test, so the constructor runs
 * before every test. It resets five region options, empties the four SMEVServiceClient lists, sets
 * both version fields to "2.1.1" and clears the inspectorate settings in Current. All of that
 * state is static and shared, so parallel test runs are turned off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IS.Core.Data;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.Platform.BLL.Param;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GISGMP.Tests
{
    // Base of the tests: the database of GISGMP_DB with default options, an empty SMEV stand-in and a plain user.
    public abstract class DbTest
    {
        /// <summary>
        /// Shared by all tests and incremented atomically in NewUin.
        /// </summary>
        private static int counter;
        protected static readonly List<UserRights> Rights = new List<UserRights>();
        protected static readonly BaseParamValidate NoParam = new BaseParamValidate();
        /// <summary>
        /// Query parameters with the external service switched off, for tests that do not exercise
        /// it.
        /// </summary>
        protected static readonly QueryParamDeserialize NoService = new QueryParamDeserialize("{\"isEnabledService\":false}");

        protected DbTest()
        {
            foreach (var option in new Dictionary<long, string>() { { 108, "0" }, { 131, "0" }, { 221, "2.1.1" }, { 223, "0" }, { 393, "" } })
            {
                SetOption(option.Key, option.Value);
            }
            SMEVServiceClient.Payments.Clear();
            SMEVServiceClient.Quittances.Clear();
            SMEVServiceClient.PaymentRequests.Clear();
            SMEVServiceClient.PayerIdentifierRequests.Clear();
            SMEVServiceClient.VersionGISGMP = "2.1.1";
            Current.VersionGISGMP = "2.1.1";
            Current.Inspectorate_Id = null;
            Current.IsMain = false;
        }

        protected static QueryParamDeserialize Param(string json)
        {
            return new QueryParamDeserialize(json);
        }

        protected static string NewUin()
        {
            // Ten digits from the current time, then the counter padded to ten digits. That makes
            // 20 characters, and no two calls in one run return the same value because the counter
            // part always grows.
            return DateTime.Now.ToString("MMddHHmmss") + Interlocked.Increment(ref counter).ToString("D10");
        }

        protected static T Add<T>(T entity) where T : class
        {
            using (var uow = new UnitOfWork())
            {
                // Each Add commits in its own unit of work, so the returned entity already carries
                // the Id that later helpers and asserts use.
                uow.Context.Add(entity);
                uow.SaveChanges();
            }
            return entity;
        }

        protected static T Load<T>(long id) where T : class
        {
            using (var uow = new UnitOfWork())
            {
                // A fresh unit of work reads the stored row, not a copy tracked by the caller. The
                // result is null when no row has that Id.
                return uow.Context.Find<T>(id);
            }
        }

        protected static void SetOption(long id, string value)
        {
            using (var uow = new UnitOfWork())
            {
                // The option row must already exist: if Find returns null, this assignment throws.
                uow.Context.Find<RegionOption>(id).ValueData = value;
                uow.SaveChanges();
            }
        }

        // A stored charge of today for 100 with a new UIN and a new legal entity as owner.
        protected static GISGMPCharge AddCharge(Action<GISGMPCharge> setup = null)
        {
            var charge = new GISGMPCharge() { BillSupplierBillID = NewUin(), BillDate = DateTime.Today, Money = 100m, Person_Id = Add(new Person()).Id };
            if (setup != null)
            {
                // setup runs before the single insert, so it can replace the UIN, status,
                // operation or owner.
                setup(charge);
            }
            return Add(charge);
        }

        protected static Operation AddOperation(long inspectorateCode = 1, long operationType_Id = 1)
        {
            // Each call adds a new inspectorate with a unique name, even when the code repeats.
            var inspectorate = Add(new Inspectorate() { Code = inspectorateCode, Name = "Инспекция " + NewUin() });
            return Add(new Operation() { OperationType_Id = operationType_Id, Inspectorate_Id = inspectorate.Id });
        }
    }
}
