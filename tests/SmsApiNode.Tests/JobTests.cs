/*
 * Runs each SMS job end to end over HTTP against a stub server. xUnit calls InitializeAsync before
 * every test and DisposeAsync after it, so each test gets its own stub and no package or credit
 * change carries over into another test. Most tests go through Messenger. The gateway, OTP and
 * id-based cancel tests use a JsonServiceClient from Client(). Success tests assert a null Err and
 * the data the stub returns, and the last three check how a 404, a 401 and an unreachable server
 * fill Err.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using SmsApiNode.Operations;
using SmsApiNode.Types;
using SmsApiStub;
using Xunit;

namespace SmsApiNode.Tests
{
    // Each job through Messenger as the console program joins it, or through a JsonServiceClient
    // built the way a caller builds one, against a fresh SmsApiStub on a free loopback port.
    public class JobTests : IAsyncLifetime
    {
        private WebApplication stub;
        private string port;
        private Messenger messenger;

        public async Task InitializeAsync()
        {
            // Port 0 lets the server bind any free loopback port, so parallel or repeated runs
            // never collide on a fixed one; the Warning log level keeps the stub's routine logging
            // out of test output.
            stub = StubServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await stub.StartAsync();
            // Read only after StartAsync, when Urls holds the address actually bound rather than
            // the requested port 0.
            port = new Uri(stub.Urls.First()).Port.ToString();
            // These credentials are the pair the stub accepts; WrongCredentials_AreRefusedWith401
            // changes only the password to get a refusal.
            messenger = new Messenger("localhost", "username", "password", port);
        }

        public async Task DisposeAsync() => await stub.DisposeAsync();

        /// <summary>
        /// Builds a fresh client per call with the same host, port and username:password pair as
        /// Messenger, sent as Base64 in authorization.
        /// </summary>
        private JsonServiceClient Client() => new JsonServiceClient
        {
            BaseUri = $"http://localhost:{port}/",
            authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes("username:password"))
        };

        /// <summary>
        /// A sending date one day ahead keeps the package queued, so a cancel in the same test
        /// still finds it waiting.
        /// </summary>
        private static SendMultiSms Queued(string customId) => new SendMultiSms
        {
            Content = "Deneme Mesajı",
            Numbers = new List<long> { 905332221100, 905332221101 },
            Sender = "BAŞLIK",
            CustomId = customId,
            SendingDate = DateTime.Now.AddDays(1)
        };

        [Fact]
        public void GetSenders_ListsTheAccountsSenders()
        {
            var response = messenger.GetSenders();

            Assert.Null(response.Err);
            // Assert.Single fails on zero or on more than one sender, so this also pins the stub's
            // account to exactly one.
            var sender = Assert.Single(response.Senders);
            Assert.Equal("BAŞLIK", sender.Title);
            Assert.Equal(1, sender.Status);
        }

        [Fact]
        public void GetCredit_ReadsTheCredit()
        {
            var response = messenger.GetCredit();

            Assert.Null(response.Err);
            Assert.Equal(100000, response.Credit); // account.json's starting credit
        }

        [Fact]
        public void Cancel_ByCustomId_CancelsAQueuedPackage()
        {
            // The send is asserted first so that a failing send is not misread as a failing
            // cancel.
            Assert.Null(messenger.SendMultiSms(Queued("mesajID102")).Err);

            var response = messenger.Cancel("mesajID102");

            Assert.Null(response.Err);
            Assert.Equal(2, response.Status);
        }

        [Fact]
        public void SendSingleSms_ReturnsAPackageId()
        {
            var response = messenger.SendSingleSms(new SendSingleSms { Content = "Deneme Mesajı", Number = 905332221100, Sender = "BAŞLIK" });

            Assert.Null(response.Err);
            Assert.True(response.PackageId > 0);
        }

        [Fact]
        public void SendMultiSms_ReturnsAPackageId()
        {
            var response = messenger.SendMultiSms(new SendMultiSms
            {
                Content = "Deneme Mesajı",
                Numbers = new List<long> { 905332221100, 905332221101 },
                Sender = "BAŞLIK",
                Title = "Test Gönderimi"
            });

            Assert.Null(response.Err);
            Assert.True(response.PackageId > 0);
        }

        [Fact]
        public void SendDynamicSms_ReturnsAPackageId()
        {
            var response = messenger.SendDynamicSms(new SendDynamicSms
            {
                Content = "Deneme Mesajı",
                Sender = "BAŞLIK",
                Numbers = new List<SmsItem> { new SmsItem { nr = 905332221100, msg = "Sayın Ali Efe" } }
            });

            Assert.Null(response.Err);
            Assert.True(response.PackageId > 0);
        }

        [Fact]
        public void GetSmsReport_ByDateRange_ListsWhatWasSent()
        {
            // The id is kept to match it against the report entry below.
            var packageId = messenger.SendSingleSms(new SendSingleSms { Content = "Deneme", Number = 905332221100, Sender = "BAŞLIK", CustomId = "rapor1" }).PackageId;

            // A window of one hour either side of now surely covers the package just sent.
            var response = messenger.GetSmsReport(new GetSmsReport
            {
                StartDate = DateTime.Now.AddHours(-1),
                FinishDate = DateTime.Now.AddHours(1),
                PageSize = 100
            });

            Assert.Null(response.Err);
            // Exactly one, because the stub is new for this test and only one package was sent
            // before this query.
            Assert.Equal(1, response.TotalCount);
            var item = Assert.Single(response.List);
            Assert.Equal(packageId, item.Id);
            Assert.Equal("rapor1", item.CustomId);
            Assert.Equal("BAŞLIK", item.Sender);
            Assert.Equal(1, item.Statictics.Total);

            // A package to more than 32767 numbers still reads, with its full count.
            var bulkId = messenger.SendMultiSms(new SendMultiSms
            {
                Content = "Deneme",
                Numbers = Enumerable.Range(0, 40000).Select(i => 905330000000L + i).ToList(),
                Sender = "BAŞLIK",
                Title = "Test Gönderimi"
            }).PackageId;
            // Selects by package id instead of dates, so only the bulk package comes back. Its
            // 40000 numbers run from 905330000000 to 905330039999.
            var bulk = messenger.GetSmsReport(new GetSmsReport { Ids = new List<long> { bulkId } });

            Assert.Null(bulk.Err);
            Assert.Equal(40000, Assert.Single(bulk.List).Statictics.Total);
        }

        [Fact]
        public void GetSmsReportDetail_ListsEachNumbersMessage()
        {
            var packageId = messenger.SendDynamicSms(new SendDynamicSms
            {
                Content = "Deneme Mesajı",
                Sender = "BAŞLIK",
                Numbers = new List<SmsItem>
                {
                    new SmsItem { nr = 905332221100, msg = "Sayın Ali Efe" },
                    new SmsItem { nr = 905332221101, msg = "Sayın Ayşe Ak" }
                }
            }).PackageId;

            var response = messenger.GetSmsReportDetail(new GetSmsReportDetail { PackageId = packageId, PageSize = 100 });

            Assert.Null(response.Err);
            Assert.Equal(2, response.TotalCount);
            // The tuples are compared as an ordered sequence, so the detail list must keep the
            // order the numbers were sent in.
            Assert.Equal(new[] { (905332221100, "Sayın Ali Efe"), (905332221101, "Sayın Ayşe Ak") },
                response.List.Select(item => (item.Target, item.Message)));
        }

        [Fact]
        public void GetGateways_ListsTheAccountsGateways()
        {
            var response = Client().getGateways();

            Assert.Null(response.Err);
            Assert.Equal(2, response.Gateways.Count);
            // The OTP flag is checked on the second of the two gateways.
            Assert.True(response.Gateways[1].IsOTP);
        }

        [Fact]
        public void SendOtpSms_ReturnsAPackageId()
        {
            var response = Client().sendOtpSms(new SendOtp { Number = 905332221100, Sender = "BAŞLIK", Content = "Kod: 1234" });

            Assert.Null(response.Err);
            Assert.True(response.PackageId > 0);
        }

        [Fact]
        public void Cancel_ById_CancelsAQueuedPackage()
        {
            var client = Client();
            // No CustomId is given, so the package can only be cancelled by the id the send
            // returned.
            var packageId = client.sendMultiSms(Queued(null)).PackageId;

            var response = client.cancel((long)packageId);

            Assert.Null(response.Err);
            Assert.Equal(2, response.Status);
        }

        [Fact]
        public void RefusedCall_TakesStatusFromHttpAndTextFromTheErrBody()
        {
            // No package with this CustomId was sent to this test's stub, so the cancel is
            // refused.
            var response = messenger.Cancel("mesajID101");

            Assert.Equal(404, response.Err.Status);
            Assert.Equal("NotFound", response.Err.Code);
            Assert.Equal("Paket bulunamadı", response.Err.Message);
        }

        [Fact]
        public void WrongCredentials_AreRefusedWith401()
        {
            // Same user and port as the shared Messenger. Only the password differs.
            var response = new Messenger("localhost", "username", "yanlis", port).GetCredit();

            Assert.Equal(401, response.Err.Status);
            Assert.Equal("Unauthorized", response.Err.Code);
        }

        [Fact]
        public void NoServerListening_Gives500WithTheExceptionsMessage()
        {
            // Binding port 0 and stopping at once yields a port with nothing listening on it, so
            // the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var freePort = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();

            var response = new Messenger("127.0.0.1", "username", "password", freePort).GetSenders();

            Assert.Equal(500, response.Err.Status);
            Assert.False(string.IsNullOrEmpty(response.Err.Message));
            // With no HTTP response to read, Code carries the same text as Message.
            Assert.Equal(response.Err.Message, response.Err.Code);
        }
    }
}
