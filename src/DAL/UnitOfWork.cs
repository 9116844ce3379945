/*
 * Connects the GIS GMP data model to a PostgreSQL database through Entity Framework Core.
 * UnitOfWork builds a GISGMPContext from the GISGMP_DB environment variable and hands it to
 * UnitOfWorkBase, which owns the context and runs SaveChanges. The context registers the entity
 * types and views, sets their relations and stores every DateTime without a time zone.
 */
using System;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using Microsoft.EntityFrameworkCore;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Единица работы над базой ГИС ГМП (строка подключения из переменной окружения GISGMP_DB)
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        /// <summary>
        /// Entities are validated on SaveChanges by default.
        /// </summary>
        public UnitOfWork()
            : this(true)
        {
        }

        /// <param name="isCheck">Проверять ли сущности при SaveChanges</param>
        public UnitOfWork(bool isCheck)
            : base(new GISGMPContext(Environment.GetEnvironmentVariable("GISGMP_DB")), isCheck)
        {
        }
    }

    /// <summary>
    /// Контекст данных ГИС ГМП: каждая сущность в таблице или представлении с именем её класса
    /// </summary>
    public class GISGMPContext : DbContext
    {
        private readonly string connectionString;

        /// <summary>
        /// The string is only stored here; OnConfiguring applies it when Entity Framework first
        /// configures the context.
        /// </summary>
        public GISGMPContext(string connectionString)
        {
            this.connectionString = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(connectionString);
        }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            // Applies to every DateTime property of every entity, so no per-property column type
            // is needed.
            configurationBuilder.Properties<DateTime>().HaveColumnType("timestamp without time zone");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            foreach (var type in new[] { typeof(RegionOption), typeof(Inspectorate), typeof(Operation), typeof(IdentityDocumentType), typeof(Person),
                typeof(PhysicalPerson), typeof(GISGMPCharge), typeof(GISGMPPayment), typeof(GISGMPQuittance), typeof(GISGMPServiceCatalog),
                typeof(ImportData), typeof(EPGUStatementView), typeof(EPGUStatementStatus) })
            {
                // The context has no DbSet properties, so this loop is what puts these types into
                // the model.
                modelBuilder.Entity(type);
            }
            modelBuilder.Entity<PersonView>().ToView("PersonView");
            modelBuilder.Entity<GISGMPChargeView>().ToView("GISGMPChargeView");
            modelBuilder.Entity<GISGMPPaymentView>().ToView("GISGMPPaymentView");
            // The explicit foreign key makes Entity Framework use the IdentityDocumentType_Id
            // property instead of adding a shadow key column; the same holds for the two charge
            // relations below.
            modelBuilder.Entity<PhysicalPerson>().HasOne(x => x.IdentityDocumentType).WithMany().HasForeignKey(x => x.IdentityDocumentType_Id);
            // Every PhysicalPerson query loads its document type without an explicit Include.
            modelBuilder.Entity<PhysicalPerson>().Navigation(x => x.IdentityDocumentType).AutoInclude();
            modelBuilder.Entity<GISGMPCharge>().HasOne(x => x.Person).WithMany().HasForeignKey(x => x.Person_Id);
            modelBuilder.Entity<GISGMPCharge>().HasOne(x => x.Operation).WithMany().HasForeignKey(x => x.Operation_Id);
        }
    }
}
