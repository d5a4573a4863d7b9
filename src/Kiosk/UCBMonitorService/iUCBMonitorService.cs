/*
 * Declares a start/stop contract and the UCB monitor contract built on it, which offers read-only
 * door, credit, revision and display state, events for their changes, and commands for selling,
 * key presses and escrow.
 */
using DeviceService.Devices;

namespace UCBMonitorService
{
    public interface iService
    {
        void Start();
        void Stop();
    }

    public interface iUCBMonitorService : iService
    {
        event System.EventHandler DoorClosed;
        event System.EventHandler DoorOpened;
        event System.EventHandler<decimal> CreditChanged;
        event System.EventHandler<string> DisplayChanged;

        bool DoorOpen { get; }
        decimal Credit { get; }
        string Revision { get; }
        string Display { get; }
        /// <summary>
        /// CurrentSell is the only property here that callers can also set.
        /// </summary>
        int CurrentSell { get; set; }

        SellResult Sell(int slotNum, decimal price);
        void AddCredit(int value);
        void AdjustCredit(decimal value);
        void Key(string key);
        void Escrow();
    }
}
