/*
 * Generic CRUD controller: a derived controller picks a service and entity type and inherits four
 * POST endpoints. Each one passes the request body to the matching IService method and returns the
 * result as JSON, and every action is virtual so a derived controller can replace it.
 */
using Microsoft.AspNetCore.Mvc;
using DORDEBEXWCS_Core.BaseModel;
using DORDEBEXWCS_Core.BaseServices;

namespace DORDEBEXWCS_Core.BaseController
{
    public class ApiBaseController<TService, TEntity> : Controller where TService : IService<TEntity> where TEntity : BaseEntity
    {
        protected TService Service { get; }

        public ApiBaseController(TService service)
        {
            Service = service;
        }

        [HttpPost, Route("GetPageData")]
        public virtual ActionResult GetPageData([FromBody] PageDataOptions options) => Json(Service.GetPageData(options));

        [HttpPost, Route("AddData")]
        public virtual ActionResult AddData([FromBody] TEntity entity) => Json(Service.AddData(entity));

        [HttpPost, Route("UpdateData")]
        public virtual ActionResult UpdateData([FromBody] TEntity entity) => Json(Service.UpdateData(entity));

        /// <summary>
        /// Keys arrive as an untyped array and are passed unchanged to DeleteData.
        /// </summary>
        [HttpPost, Route("DelData")]
        public virtual ActionResult DelData([FromBody] object[] keys) => Json(Service.DeleteData(keys));
    }
}
