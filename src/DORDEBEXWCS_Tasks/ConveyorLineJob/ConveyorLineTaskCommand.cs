/*
 * Values written to a conveyor station, each under its property name.
 */
namespace DORDEBEXWCS_Tasks.ConveyorLineJob
{
    public class ConveyorLineTaskCommand
    {
        public int TaskNum { get; set; }
        public string TargetAddress { get; set; }
        public string Barcode { get; set; }
    }
}
