/*
 * Entity Framework context whose model is built by reflection, plus a seeder that fills it from a
 * JSON file.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using DORDEBEXWCS_Core.BaseModel;
using DORDEBEXWCS_Core.Core;

namespace DORDEBEXWCS_Core.DB
{
    public class WCSDbContext : DbContext
    {
        public WCSDbContext(DbContextOptions<WCSDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Every concrete BaseEntity subclass in the scanned assemblies becomes a table named
            // after its class; clearing the base type keeps BaseEntity out of the model, so no
            // inheritance mapping is set up.
            foreach (Type type in InternalApp.Assemblies.SelectMany(x => x.GetTypes()).Where(x => x.IsSubclassOf(typeof(BaseEntity)) && !x.IsAbstract))
            {
                modelBuilder.Entity(type).HasBaseType((Type)null).ToTable(type.Name);
            }
        }

        /// <summary>
        /// Finds a mapped type by simple class name; First throws if none matches.
        /// </summary>
        public Type EntityType(string name) => Model.GetEntityTypes().First(x => x.ClrType.Name == name).ClrType;
    }

    public class DBSeed
    {
        public void Seed(WCSDbContext db)
        {
            // Each top-level property names an entity class and holds an array of rows. All rows
            // are added and then saved in a single SaveChanges call.
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SeedData.json")));
            foreach (JProperty table in data.Properties())
            {
                foreach (JToken row in table.Value)
                {
                    db.Add(row.ToObject(db.EntityType(table.Name)));
                }
            }
            db.SaveChanges();
        }
    }
}
