/*
 * Stored platform station with a code, a name and an integer StationType, handled only through
 * PlatformStationService's generic entity access.
 */
using System.ComponentModel.DataAnnotations;
using DORDEBEXWCS_Core.BaseModel;

namespace DORDEBEXWCS_Model.Models.System
{
    public class PlatformStation : BaseEntity
    {
        [Key]
        public int Id { get; set; }
        public string StationCode { get; set; }
        public string StationName { get; set; }
        public int StationType { get; set; }
    }
}
