/*
 * Wraps a UCB device taken from the device service and polls it on a background task for door
 * state, credit and display text, raising an event when each one changes. Start reads the
 * cash-mode setting, fetches the device and resets Credit. It starts the long-running RunMonitor
 * task only when the device is a VEUCB. Stop cancels the shared token source, which ends the loop
 * at its next check or during its wait. Sell, Key and Escrow send commands straight to the device,
 * and Sell also updates Credit from its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ConfigurationService;
using DeviceService;
using DeviceService.Devices;
using NLog;

namespace UCBMonitorService
{
    public class UCBMonitorService : iUCBMonitorService
    {
        #region Fields
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private const string SERVICE_NAME = "UCB Monitoring Service";
        private iUCB ucb;
        private CancellationTokenSource cts;
        private Task statusMonitor;
        /// <summary>
        /// This is the wait in milliseconds between poll cycles, 1000 by default; a new value set
        /// while polling applies from the next wait onward.
        /// </summary>
        private int pollingInterval;
        private iDeviceService deviceService;
        private iConfigurationService configurationService;
        #endregion

        public event EventHandler DoorClosed;
        public event EventHandler DoorOpened;
        public event EventHandler<decimal> CreditChanged;
        public event EventHandler<string> DisplayChanged;

        #region Public Properties
        public bool DoorOpen { get; set; }
        public decimal Credit { get; set; }
        public string Revision { get; set; }
        public string Display { get; set; }
        public int CurrentSell { get; set; }
        public bool CashMode { get; set; }
        #endregion

        public UCBMonitorService(iDeviceService deviceService, iConfigurationService configurationService)
        {
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            pollingInterval = 1000;
            // Revision keeps this text until RunMonitor gets a non-null revision result.
            Revision = "NOT CONNECTED";
        }

        public void SetPollingInterval(int pollingInterval)
        {
            this.pollingInterval = pollingInterval;
        }

        public void RunMonitor()
        {
            var revision = (RevisionResult)ucb.SubmitCommand(new Revision());
            if (revision != null)
            {
                Revision = $"{revision.FirmwareRelease} ({revision.MachineId})";
            }
            logger.Info($"UCB Connected {Revision} - Starting Poll status");

            StatusResult status = null;
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    status = (StatusResult)ucb.SubmitCommand(new Status());
                    if (status != null)
                    {
                        // The event is chosen from the previous state: if DoorOpen is false and
                        // the status reports true, DoorOpened fires and true is stored, so later
                        // polls with the same state raise nothing. Because DoorOpen starts false,
                        // a door that is already open at the first poll raises DoorOpened.
                        if (DoorOpen != status.DoorOpen)
                        {
                            if (DoorOpen)
                            {
                                DoorClosed?.Invoke(this, EventArgs.Empty);
                            }
                            else
                            {
                                DoorOpened?.Invoke(this, EventArgs.Empty);
                            }
                            DoorOpen = status.DoorOpen;

                        }

                        if (Credit != status.Credit)
                        {
                            Credit = status.Credit;
                            CreditChanged?.Invoke(this, Credit);
                        }
                    }
                    // A Key command with an empty string is sent every cycle, and its Response is
                    // used as the display text, so DisplayChanged fires only when that text
                    // differs from the last one.
                    UCBResponse display = ucb.SubmitCommand(new Key(new object[] { string.Empty }));
                    if (display != null && Display != display.Response)
                    {
                        Display = display.Response;
                        DisplayChanged?.Invoke(this, Display);
                    }
                    // Waiting on the token's wait handle, rather than sleeping, lets Stop end the
                    // wait at once instead of after the full interval.
                    cts.Token.WaitHandle.WaitOne(pollingInterval);
                }
                catch (Exception ex)
                {
                    // Any exception ends polling for good, and only a new call to Start creates a
                    // new token source and task.
                    logger.Error(ex, "UCB Monitoring Service - Error when attempting to poll UCB - exiting poller");
                    break;
                }
            }
        }

        public void Start()
        {
            CashMode = configurationService.GetValue(SettingNames.CREDITHANDLER_ALLOWCASHCHECKOUT, false);
            ucb = deviceService.GetDevice<iUCB>();
            Credit = 0.00M;
            // For devices other than VEUCB, no task or token source is created, so Stop's
            // null-conditional Cancel does nothing.
            if (ucb is VEUCB)
            {
                cts = new CancellationTokenSource();
                statusMonitor = new Task(RunMonitor, cts.Token, TaskCreationOptions.LongRunning);
                statusMonitor.Start();
            }
            logger.Info("Starting UCB Service");
        }

        public void Stop()
        {
            cts?.Cancel();
        }

        public SellResult Sell(int slotNum, decimal price)
        {
            // The price is sent in hundredths, so 1.25M times 100M gives 125.00M, which is sent as
            // the string "125.00".
            var sell = new Sell(new object[] { slotNum.ToString(), (price * 100M).ToString() });
            var result = (SellResult)ucb.SubmitCommand(sell);
            if (result != null && Credit != result.Credit)
            {
                Credit = result.Credit;
                CreditChanged?.Invoke(this, Credit);
            }
            return result;
        }

        public void AddCredit(int value)
        {
            // AddCredit adds to Credit and AdjustCredit replaces it, but only for a MockUCB, and
            // neither raises CreditChanged; for any other device both do nothing.
            if (ucb is MockUCB)
            {
                Credit += value;
            }
        }

        public void AdjustCredit( decimal value )
        {
            if (ucb is MockUCB)
            {
                Credit = value;
            }
        }

        public void Key(string key)
        {
            // The command's response is discarded, so callers get no result from a key press.
            ucb.SubmitCommand(new Key(new object[] { key }));
        }

        public void Escrow()
        {
            ucb.SubmitCommand(new Escrow());
        }
    }
}
