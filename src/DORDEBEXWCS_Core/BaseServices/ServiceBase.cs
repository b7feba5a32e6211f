/*
 * Generic EF Core CRUD base for entities derived from BaseEntity. It offers paged reads filtered
 * by exact-match string conditions, single adds and updates, and multi-key deletes, and each write
 * ends with its own SaveChanges on the shared WCSDbContext. Both the sort order and the delete
 * lookups rely on the entity's primary key, which is taken from the EF model.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using DORDEBEXWCS_Core.BaseModel;
using DORDEBEXWCS_Core.DB;

namespace DORDEBEXWCS_Core.BaseServices
{
    public interface IService<TEntity> where TEntity : BaseEntity
    {
        PageGridData<TEntity> GetPageData(PageDataOptions options);
        WebResponseContent AddData(TEntity entity);
        WebResponseContent UpdateData(TEntity entity);
        WebResponseContent DeleteData(object[] keys);
    }

    public class ServiceBase<TEntity> : IService<TEntity> where TEntity : BaseEntity
    {
        protected WCSDbContext Db { get; }
        protected DbSet<TEntity> Set => Db.Set<TEntity>();

        public ServiceBase(WCSDbContext db)
        {
            Db = db;
        }

        /// <summary>
        /// Only the first property of the primary key is used, so with a composite key the sorting
        /// and key conversion consider that column alone.
        /// </summary>
        private IProperty Key => Db.Model.FindEntityType(typeof(TEntity)).FindPrimaryKey().Properties[0];

        public PageGridData<TEntity> GetPageData(PageDataOptions options)
        {
            IQueryable<TEntity> query = Set.AsNoTracking();
            // A null Wheres means no filter. Each entry becomes x => x.Prop == value: for an int
            // property with the value "7", ChangeType yields 7 and the query keeps rows where that
            // property equals 7.
            foreach (var where in options.Wheres ?? new Dictionary<string, string>())
            {
                ParameterExpression x = Expression.Parameter(typeof(TEntity), "x");
                MemberExpression property = Expression.Property(x, where.Key);
                // A nullable property converts to its underlying type, while the constant keeps
                // the nullable type so that Expression.Equal gets operands of matching types.
                Type type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                object value = type.IsEnum ? Enum.Parse(type, where.Value) : Convert.ChangeType(where.Value, type);
                query = query.Where(Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(property, Expression.Constant(value, property.Type)), x));
            }
            string key = Key.Name;
            // Total counts the filtered rows before paging. Page 3 with Rows 10 skips 20 rows and
            // takes 10, with the largest key first.
            return new PageGridData<TEntity>
            {
                Total = query.Count(),
                Rows = query.OrderByDescending(x => EF.Property<object>(x, key)).Skip((options.Page - 1) * options.Rows).Take(options.Rows).ToList()
            };
        }

        public WebResponseContent AddData(TEntity entity)
        {
            Set.Add(entity);
            Db.SaveChanges();
            return WebResponseContent.Instance.OK("添加成功", entity);
        }

        public WebResponseContent UpdateData(TEntity entity)
        {
            entity.ModifyDate = DateTime.Now;
            Set.Update(entity);
            // Update marks every column as modified, so excluding Creater and CreateDate keeps the
            // stored values even when the client sends them empty.
            Db.Entry(entity).Property(x => x.Creater).IsModified = false;
            Db.Entry(entity).Property(x => x.CreateDate).IsModified = false;
            Db.SaveChanges();
            return WebResponseContent.Instance.OK("修改成功", entity);
        }

        public WebResponseContent DeleteData(object[] keys)
        {
            foreach (object key in keys)
            {
                // Keys arrive as plain objects, so each one goes through its string form to the
                // key's CLR type before Find.
                TEntity entity = Set.Find(Convert.ChangeType(key.ToString(), Key.ClrType));
                // An unknown key returns before SaveChanges, so this call writes none of the
                // deletions.
                if (entity == null) return WebResponseContent.Instance.Error($"未找到数据:{key}");
                Set.Remove(entity);
            }
            Db.SaveChanges();
            return WebResponseContent.Instance.OK("删除成功");
        }
    }
}
