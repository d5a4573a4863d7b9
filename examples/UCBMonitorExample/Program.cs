/*
 * Runs a UCBMonitorService against an in-memory VEUCB board and prints its door, credit and
 * display events. Each step changes the board or calls the service, then waits up to five seconds
 * for the service's properties to show the result. Kiosk acts as both the device provider and the
 * configuration provider.
 */
using System;
using System.Threading;
using ConfigurationService;
using DeviceService;
using DeviceService.Devices;

var board = new VEUCB("4.02", "VE-1001");
var kiosk = new Kiosk { Board = board };
var service = new UCBMonitorService.UCBMonitorService(kiosk, kiosk);
service.DoorOpened += (s, e) => Console.WriteLine("Door opened");
service.DoorClosed += (s, e) => Console.WriteLine("Door closed");
service.CreditChanged += (s, credit) => Console.WriteLine($"Credit changed: {credit}");
service.DisplayChanged += (s, text) => Console.WriteLine($"Display: '{text}'");
service.SetPollingInterval(20);
service.Start();

// SpinUntil's false result on timeout is ignored, so a change that never shows up doesn't stop the
// run.
void Wait(Func<bool> done) => SpinWait.SpinUntil(done, 5000);

board.Credit = 2.00M;
Wait(() => service.Credit == 2.00M);
Console.WriteLine($"Revision: {service.Revision}");
service.Key("1");
Wait(() => service.Display == "1");
Console.WriteLine($"Sell: {service.Sell(1, 1.25M).Response}");
service.Escrow();
Wait(() => service.Credit == 0M);
board.DoorOpen = true;
Wait(() => service.DoorOpen);
board.DoorOpen = false;
Wait(() => !service.DoorOpen);
service.Stop();

class Kiosk : iDeviceService, iConfigurationService
{
    public iUCB Board;

    public T GetDevice<T>() => (T)Board;

    /// <summary>
    /// Every setting gets its caller's default, whatever the name.
    /// </summary>
    public T GetValue<T>(string name, T defaultValue) => defaultValue;
}
