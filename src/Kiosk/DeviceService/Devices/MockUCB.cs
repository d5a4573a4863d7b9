/*
 * A board that answers every command with null and keeps no state.
 */
namespace DeviceService.Devices
{
    public class MockUCB : iUCB
    {
        public UCBResponse SubmitCommand(UCBCommand command)
        {
            return null;
        }
    }
}
