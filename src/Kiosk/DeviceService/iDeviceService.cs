/*
 * Hands out a device by the type that is asked for.
 */
namespace DeviceService
{
    public interface iDeviceService
    {
        T GetDevice<T>();
    }
}
