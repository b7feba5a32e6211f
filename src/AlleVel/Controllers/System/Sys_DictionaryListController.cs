/*
 * Exposes Sys_DictionaryList records at api/Sys_DictionaryList and adds no actions beyond those
 * inherited from ApiBaseController.
 */
namespace AlleVel.Controllers.System
{
    /// <summary>
    ///  数据字典对应的数据表
    /// </summary>
    [Route("api/Sys_DictionaryList"), ApiController]
    public class Sys_DictionaryListController : ApiBaseController<ISys_DictionaryListService, Sys_DictionaryList>
    {
        public Sys_DictionaryListController(ISys_DictionaryListService service) : base(service)
        {
        }
    }
}
