/*
 * Tests UCBMonitorService with the test class serving as both providers: GetDevice returns
 * whatever Start stored in device, and GetValue turns on cash checkout. Start maps every event to
 * a string in the shared queue. Seen waits up to five seconds for one of those strings, so a test
 * asserts on events only once they have arrived.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using ConfigurationService;
using DeviceService;
using DeviceService.Devices;
using Xunit;

namespace UCBMonitorService.Tests
{
    public class UCBMonitorServiceTests : iDeviceService, iConfigurationService
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with zero credit, a
        /// closed door and an empty display.
        /// </summary>
        private readonly VEUCB board = new VEUCB("2.1", "VE-7");
        private readonly ConcurrentQueue<string> events = new ConcurrentQueue<string>();
        private iUCB device;

        private class UnpluggedUCB : VEUCB
        {
            public int Polls;

            public UnpluggedUCB() : base(null, null) { }

            /// <summary>
            /// Pre-increment makes the first call see 1 and return null; the second call sees 2 and
            /// throws.
            /// </summary>
            public override UCBResponse SubmitCommand(UCBCommand command) => ++Polls > 1 ? throw new TimeoutException() : null;
        }

        public T GetDevice<T>() => (T)device;

        /// <summary>
        /// The cast through object lets a bool become T, and it throws InvalidCastException if this
        /// setting is asked for as another type.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue) => name == SettingNames.CREDITHANDLER_ALLOWCASHCHECKOUT ? (T)(object)true : defaultValue;

        private UCBMonitorService Start(iUCB ucb)
        {
            device = ucb;
            var service = new UCBMonitorService(this, this);
            service.DoorOpened += (s, e) => events.Enqueue("opened");
            service.DoorClosed += (s, e) => events.Enqueue("closed");
            service.CreditChanged += (s, credit) => events.Enqueue($"credit {credit}");
            service.DisplayChanged += (s, text) => events.Enqueue($"display {text}");
            service.SetPollingInterval(10);
            service.Start();
            return service;
        }

        private void Seen(string e)
        {
            // SpinUntil gives false after 5000 ms, and the event text becomes the failure message.
            Assert.True(SpinWait.SpinUntil(() => events.Contains(e), 5000), e);
        }

        [Fact]
        public void StartReadsRevisionAndCashModeAndStopEndsThePoll()
        {
            var service = Start(board);
            Assert.True(service.CashMode);
            // The trailing space is deliberate: the expected display text is empty.
            Seen("display ");
            Assert.Equal("2.1 (VE-7)", service.Revision);
            var unplugged = new UnpluggedUCB();
            Start(unplugged);
            service.Stop();
            Thread.Sleep(200);
            board.DoorOpen = true;
            Thread.Sleep(200);
            Assert.DoesNotContain("opened", events);
            // Across the two 200 ms sleeps exactly two calls are expected, so the service must
            // stop polling the unplugged board once it throws.
            Assert.Equal(2, unplugged.Polls);
        }

        [Fact]
        public void MonitorRaisesDoorCreditAndDisplayChanges()
        {
            var service = Start(board);
            board.DoorOpen = true;
            Seen("opened");
            board.DoorOpen = false;
            Seen("closed");
            board.Credit = 2.50M;
            // Decimal keeps its scale, so 2.50M prints as 2.50.
            Seen("credit 2.50");
            // The key goes straight to the board, not through the service, yet a display event is
            // expected.
            board.SubmitCommand(new Key(new object[] { "7" }));
            Seen("display 7");
            service.Stop();
        }

        [Fact]
        public void SellVendsOnlyWhenTheCreditCoversThePrice()
        {
            board.Credit = 2.00M;
            var service = Start(board);
            Seen("credit 2.00");
            // 2.00 covers 1.25, leaving 0.75.
            Assert.Equal(0.75M, service.Sell(4, 1.25M).Credit);
            Seen("credit 0.75");
            // 0.75 is below 1.25, so nothing vends and the credit stays at 0.75.
            Assert.Equal("slot 5 not vended", service.Sell(5, 1.25M).Response);
            Assert.Equal(0.75M, service.Credit);
            service.Stop();
        }

        [Fact]
        public void KeyReachesTheDisplayAndEscrowReturnsTheCredit()
        {
            board.Credit = 1.00M;
            var service = Start(board);
            service.Key("A");
            service.Key("3");
            Seen("display A3");
            Seen("credit 1.00");
            service.Escrow();
            // Escrow sets the credit to 0M, which prints as 0 and not 0.00.
            Seen("credit 0");
            service.Stop();
        }

        [Fact]
        public void OnlyTheMockBoardLetsTheServiceSetTheCredit()
        {
            var mock = Start(new MockUCB());
            mock.AdjustCredit(1.5M);
            mock.AddCredit(2);
            // With MockUCB the service is expected to keep the credit itself, so 1.5 plus 2 gives
            // 3.5.
            Assert.Equal(3.5M, mock.Credit);
            Assert.Equal("NOT CONNECTED", mock.Revision);
            mock.Stop();

            var ve = Start(board);
            ve.AddCredit(2);
            ve.AdjustCredit(1.5M);
            // On VEUCB the same calls leave the credit at zero.
            Assert.Equal(0M, ve.Credit);
            ve.Stop();
        }
    }
}
