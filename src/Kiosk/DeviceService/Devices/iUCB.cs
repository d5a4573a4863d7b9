/*
 * A board takes one command object and returns its reply, which may be null.
 */
namespace DeviceService.Devices
{
    public interface iUCB
    {
        UCBResponse SubmitCommand(UCBCommand command);
    }
}
