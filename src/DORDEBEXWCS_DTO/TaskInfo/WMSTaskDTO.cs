/*
 * Carries only the Id of a WMS task.
 */
namespace DORDEBEXWCS_DTO.TaskInfo
{
    public class WMSTaskDTO
    {
        public int Id { get; set; }
    }
}
