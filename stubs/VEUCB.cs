// Stand-in for the VE UCB control board, a device these machines lack: it keeps the board's state in memory and answers every command from it.
namespace DeviceService.Devices
{
    public class VEUCB : iUCB
    {
        private readonly object sync = new object();
        private readonly string firmwareRelease;
        private readonly string machineId;
        private bool doorOpen;
        private decimal credit;
        private string display = string.Empty;

        public VEUCB(string firmwareRelease, string machineId)
        {
            this.firmwareRelease = firmwareRelease;
            this.machineId = machineId;
        }

        public bool DoorOpen
        {
            get { lock (sync) { return doorOpen; } }
            set { lock (sync) { doorOpen = value; } }
        }

        public decimal Credit
        {
            get { lock (sync) { return credit; } }
            set { lock (sync) { credit = value; } }
        }

        public virtual UCBResponse SubmitCommand(UCBCommand command)
        {
            lock (sync)
            {
                switch (command)
                {
                    case Revision _:
                        return new RevisionResult { FirmwareRelease = firmwareRelease, MachineId = machineId };
                    case Status _:
                        return new StatusResult { DoorOpen = doorOpen, Credit = credit };
                    case Key key:
                        display += key.Parameters[0];
                        return new UCBResponse { Response = display };
                    case Sell sell:
                        var price = decimal.Parse((string)sell.Parameters[1]) / 100M;
                        var vended = credit >= price;
                        if (vended)
                        {
                            credit -= price;
                            display = string.Empty;
                        }
                        return new SellResult { Credit = credit, Response = $"slot {sell.Parameters[0]} {(vended ? "vended" : "not vended")}" };
                    case Escrow _:
                        credit = 0M;
                        display = string.Empty;
                        return new UCBResponse { Response = display };
                }
                return null;
            }
        }
    }
}
