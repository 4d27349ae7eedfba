using System;
using System.IO;
using System.Linq;
using PDUConverter.Pdu;
using Xunit;
using Zenvonex.COMM;
using Zenvonex.SMS.Server;
using Zenvonex.Utility;

namespace Zenvonex.Tests
{
    public class GatewayTests : IClassFixture<Gateway>
    {
        /// <summary>
        /// SimNumber of the rows the gateway is expected to send. The row queued under 01900000009
        /// stays unsent with status 0.
        /// </summary>
        const string Sim = "01900000000";
        readonly Gateway gateway;

        public GatewayTests(Gateway gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public void Start_ReadsImeiStoresLicenceCodeAndWritesNotice()
        {
            Assert.Equal(Gateway.Imei, VenedorStaticValue.DeviceIMEI);
            Assert.False(string.IsNullOrEmpty(new RegistryEditor().GetValue()));
            Assert.Contains(Gateway.Imei, File.ReadAllText(Path.Combine(Gateway.BaseDirectory, "License.txt")));
            Assert.False(gateway.IsLicensed);
        }

        [Fact]
        public void LicenceReport_GoesOnceToVendor()
        {
            Func<int> reports = () => gateway.Outbox().Count(m => m.Sender == VenedorStaticValue.VendorContact && m.Message.Contains("Device:" + Gateway.Imei));
            Assert.Equal(1, reports());
            // Checking the licence a second time must not send another report.
            gateway.Manager.LicenseChecking(ref gateway.IsLicensed);
            Assert.Equal(1, reports());
        }

        [Fact]
        public void Send_QueuedSmsLeaveAsPdusAndStatusesFollow()
        {
            // 200 GSM characters plus the vendor suffix are expected to take two parts. The
            // Bengali text is 14 times six UTF-16 units, 84 in all, and is expected to take three.
            string longText = string.Concat(Enumerable.Repeat("Ten chars.", 20));
            string longUnicode = string.Concat(Enumerable.Repeat("বাংলা ", 14));
            string insert = "INSERT INTO SMSSent(SMSText,MobileNumber,RequestDateTime,Status,SimNumber,NoOfTry) VALUES (@p0,@p1,@p2,0,@p3,0)";
            Gateway.Sql(insert, "Hello from the gateway", "01711111111", DateTime.Now, Sim);
            Gateway.Sql(insert, longText, "+8801711111112", DateTime.Now, Sim);
            Gateway.Sql(insert, "বাংলা", "01711111113", DateTime.Now, Sim);
            Gateway.Sql(insert, longUnicode, "01711111115", DateTime.Now, Sim);
            // A 21-digit number: nothing is sent for it, and its row is expected at status 3.
            Gateway.Sql(insert, "Too long a number", "012345678901234567890", DateTime.Now, Sim);
            Gateway.Sql(insert, "For another modem", "01711111114", DateTime.Now, "01900000009");
            // The outbox also holds earlier tests' messages, so only entries after this count are
            // checked.
            int before = gateway.Outbox().Count;

            gateway.Manager.StartService();

            var sent = gateway.Outbox().Skip(before).ToList();
            // Each part is its own outbox entry, so a long text shows up as a repeated sender, and
            // joining the parts' Message fields gives the full text.
            Assert.Equal(new[] { "01711111111", "+8801711111112", "+8801711111112", "01711111113", "01711111115", "01711111115", "01711111115" }, sent.Select(m => m.Sender));
            Assert.Equal("Hello from the gateway" + VenedorStaticValue.Vendor, sent[0].Message);
            Assert.Equal(new[] { 1, 2 }, sent.Skip(1).Take(2).Select(m => m.PartNo));
            Assert.Equal(longText + VenedorStaticValue.Vendor, sent[1].Message + sent[2].Message);
            Assert.Equal("বাংলা" + VenedorStaticValue.Vendor, sent[3].Message);
            Assert.Equal(longUnicode + VenedorStaticValue.Vendor, string.Concat(sent.Skip(4).Select(m => m.Message)));
            var rows = Data<SentSMS>.DataSource("Select * from SMSSent order by ID");
            // Rows come back in ID order: the four sent messages at 1, the bad number at 3 and the
            // other modem's row at 0. The first three also got a message reference and one try.
            Assert.Equal(new[] { 1, 1, 1, 1, 3, 0 }, rows.Select(r => r.Status));
            Assert.All(rows.Take(3), r => Assert.True(r.MessageReference > 0 && r.NoOfTry == 1));
        }

        [Fact]
        public void Receive_SimMessagesAreSavedJoinedAndDeleted()
        {
            gateway.AddToSim(
                "00040D91881017111111F100006221310151000011C8329BFD066D50E730BD7C0FE73729",
                "00040B811037333333F30008622131017100000A09AC09BE098209B209BE",
                "00040D91881057555555F50000622131015100000CD3701E2442A74520F7FB0E",
                "00440D91881027222222F200006221310161000012050003090201A061391DF47697412F10",
                "00440D91881027222222F200006221310161000010050003090202E061391D44BFBF5D",
                "00440D91881067666666F6000062213101510000140500030902019E7474590E9A97DDE4B21C04");

            gateway.Manager.StartService();

            // The table is shared with other tests, so only these senders' rows are read.
            var rows = Data<SMSRecieved>.DataSource("Select * from SMSRecieved where FromMobileNumber in ('+8801711111111','01733333333','+8801755555555','+8801722222222','+8801766666666') order by ID");
            Assert.Equal(new[] { "Hello {gateway}", "বাংলা", "Say \"hi\" now", "Part one / part two.", "Other sender " }, rows.Select(r => r.SMSText));
            // The fourth and fifth PDUs are joined into one row carrying the later index, 5. The
            // sixth row keeps status 3, the waiting status the next test shows for a lone part.
            Assert.Equal(new[] { 1, 2, 3, 5, 6 }, rows.Select(r => r.SMSIndex));
            Assert.Equal(new[] { 0, 0, 0, 0, 3 }, rows.Select(r => r.Status));
            // Every message read is removed from the SIM, the waiting part included.
            Assert.True(gateway.SimIsEmpty());
        }

        [Fact]
        public void Receive_PartsArrivingApartAreJoinedWhenTheLastComes()
        {
            string partsOf = "Select * from SMSRecieved where FromMobileNumber='+8801744444444'";
            gateway.AddToSim("00440D91881047444444F400006221310102000013050003070201CC69F99C0E4287D9661608");
            gateway.Manager.StartService();
            var first = Data<SMSRecieved>.DataSource(partsOf).Single();
            // A first part alone is kept at status 3, with its part reference 7, until the rest
            // arrives.
            Assert.Equal(3, first.Status);
            Assert.Equal(7, first.PartMsgReference);

            gateway.AddToSim("00440D91881047444444F400006221310112000012050003070202E6E5F1DB4D06A1C36C33");
            gateway.Manager.StartService();

            // Single shows the second part was merged into the existing row rather than added as a
            // new one.
            var joined = Data<SMSRecieved>.DataSource(partsOf).Single();
            Assert.Equal("first half, second half", joined.SMSText);
            Assert.Equal(0, joined.Status);
            Assert.True(gateway.SimIsEmpty());
        }

        [Fact]
        public void LicenceSms_FromVendorIsAnsweredAndAWrongKeyRefused()
        {
            var asked = new[]
            {
                Tuple.Create("00040B811007000000F20000622131010300000531D98C5603", "License No. does not match. Please try again."),
                Tuple.Create("00040B811007000000F200006221310103000002D61F", "Zenvonex Software & Engineers Ltd."),
                Tuple.Create("00040B811007000000F200006221310103000002CC1F", VenedorStaticValue.LicensedTitle),
            };
            foreach (var question in asked)
            {
                gateway.AddToSim(question.Item1);
                gateway.Manager.StartService();
                // The reply to each message is the newest outbox entry, and it goes back to the
                // vendor contact.
                var reply = gateway.Outbox().Last();
                Assert.Equal(VenedorStaticValue.VendorContact, reply.Sender);
                Assert.StartsWith(question.Item2, reply.Message);
            }
            Assert.False(VenedorStaticValue.IsLicense);
            Assert.True(gateway.SimIsEmpty());
        }

        [Fact]
        public void PartTest_SendsTheThreeFixedPartsAsTheEncoderWouldMakeThem()
        {
            Program.Main(new[] { "parttest" });

            var lines = File.ReadAllLines(gateway.OutboxFile);
            var parts = lines.Skip(lines.Length - 3).ToList();
            for (int i = 0; i < 3; i++)
            {
                var part = Gateway.Read(parts[i]);
                Assert.Equal(new[] { i + 1, 3 }, new[] { part.PartNo, part.TotalPart });
                var pdu = new SmsPartSubmitPdu(part.Message, part.Sender, "") { UserDataHeaderPresent = true };
                pdu.SendUserDataHeader.PartNo = (byte)part.PartNo;
                pdu.SendUserDataHeader.TotalPart = 3;
                int length;
                string hex = pdu.ToHex(out length);
                // Chars 4-5 are the message reference byte. They are removed from both strings,
                // since the re-encoded PDU need not carry the same reference.
                Assert.Equal(parts[i].Remove(4, 2), hex.Remove(4, 2));
                // The length ToHex reports counts octets without the leading SMSC-length octet. A
                // 60-char PDU, for example, gives 29.
                Assert.Equal(parts[i].Length / 2 - 1, length);
            }
        }
    }

    public class ModemDisconnectTests
    {
        [Fact]
        public void ModemThatStopsAnswering_MakesItsRoutingInactive()
        {
            var modem = Gateway.StartModem("/tmp/zenvonex-modem-2", Path.GetTempFileName(), Path.GetTempFileName());
            var routing = new ModemRouting("/tmp/zenvonex-modem-2", 115200, 2000, "01900000001");
            Assert.True(routing.IsActive);

            Gateway.Stop(modem);

            // With socat killed the pty is gone, so the connection check fails and marks the
            // routing inactive.
            Assert.False(routing.CheckConnection());
            Assert.False(routing.IsActive);
        }
    }
}
