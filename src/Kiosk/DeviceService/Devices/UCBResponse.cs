/*
 * Replies a board returns. Response holds text, and each subclass adds the fields of one command's
 * answer, so readers must downcast to see them.
 */
namespace DeviceService.Devices
{
    public class UCBResponse
    {
        public string Response { get; set; }
    }

    public class RevisionResult : UCBResponse
    {
        public string FirmwareRelease { get; set; }
        public string MachineId { get; set; }
    }

    public class StatusResult : UCBResponse
    {
        public bool DoorOpen { get; set; }
        public decimal Credit { get; set; }
    }

    public class SellResult : UCBResponse
    {
        public decimal Credit { get; set; }
    }
}
