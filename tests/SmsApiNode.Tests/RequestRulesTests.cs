/*
 * Checks that Messenger refuses broken requests with status 400 and a fixed message for each rule.
 * The host and port point at nothing, so a request that passed validation would fail with another
 * status and the test would notice. Each send test builds a valid request from a local factory and
 * breaks one field per case, and the report test covers a missing selector and bad date ranges.
 */
using System;
using System.Collections.Generic;
using SmsApiNode;
using SmsApiNode.Operations;
using SmsApiNode.Types;
using Xunit;

namespace SmsApiNode.Tests
{
    // The rules that answer 400 before any network call, through Messenger as the console program
    // builds it; a rule that let a request through would end in another status.
    public class RequestRulesTests
    {
        /// <summary>
        /// No server is started; these tests rely on validation answering before any connection is
        /// tried.
        /// </summary>
        private readonly Messenger messenger = new Messenger("host", "username", "password", "9587");

        /// <summary>
        /// NotNull is checked first, so a request that slips through fails here with a clear
        /// message rather than a NullReferenceException on Status.
        /// </summary>
        private static void AssertRefused(Err err, string message)
        {
            Assert.NotNull(err);
            Assert.Equal(400, err.Status);
            Assert.Equal(message, err.Message);
        }

        private const string EmptyContent = "Sms içeriği boş olamaz.";
        private const string NoNumber = "Sms göndermek için en az 1 kişi olmalı!";
        private const string BadValidity = "Validity 60 ile 1440 arasında değerler alabilir";
        private const string BadTitle = "Title 5 ile 50 karakter arası değerler alabilir";
        private const string BadInterval = "PeriodicSettings interval değerini kontol ediniz";
        private const string BadAmount = "PeriodicSettings amount değeri 1000 ve katlarını alabilir";

        [Fact]
        public void SendSingleSms_RefusesEachBrokenRule()
        {
            // A fresh valid request per case, so each call breaks exactly one rule.
            SendSingleSms Sms() => new SendSingleSms { Content = "Deneme", Number = 905332221100, Title = "Test Gönderimi" };

            // Whitespace-only content counts as empty.
            var sms = Sms(); sms.Content = " ";
            AssertRefused(messenger.SendSingleSms(sms).Err, EmptyContent);
            // A zero number counts as no recipient.
            sms = Sms(); sms.Number = 0;
            AssertRefused(messenger.SendSingleSms(sms).Err, NoNumber);
            // 1441 is one above the upper bound of 1440.
            sms = Sms(); sms.Validity = 1441;
            AssertRefused(messenger.SendSingleSms(sms).Err, BadValidity);
            // Four characters, one short of the minimum of five.
            sms = Sms(); sms.Title = "kisa";
            AssertRefused(messenger.SendSingleSms(sms).Err, BadTitle);
        }

        [Fact]
        public void SendMultiSms_RefusesEachBrokenRule()
        {
            SendMultiSms Sms() => new SendMultiSms { Content = "Deneme", Numbers = new List<long> { 905332221100 }, Title = "Test Gönderimi" };

            var sms = Sms(); sms.Content = null;
            AssertRefused(messenger.SendMultiSms(sms).Err, EmptyContent);
            sms = Sms(); sms.Numbers = new List<long>();
            AssertRefused(messenger.SendMultiSms(sms).Err, NoNumber);
            sms = Sms(); sms.Validity = 59;
            AssertRefused(messenger.SendMultiSms(sms).Err, BadValidity);
            // 51 characters, one over the maximum of 50.
            sms = Sms(); sms.Title = new string('a', 51);
            AssertRefused(messenger.SendMultiSms(sms).Err, BadTitle);
            // An interval of 0 is refused even when the amount is valid.
            sms = Sms(); sms.PeriodicSettings = new PeriodicSettings { interval = 0, amount = 1000 };
            AssertRefused(messenger.SendMultiSms(sms).Err, BadInterval);
            // 1500 is refused because it is not a multiple of 1000.
            sms = Sms(); sms.PeriodicSettings = new PeriodicSettings { interval = 1, amount = 1500 };
            AssertRefused(messenger.SendMultiSms(sms).Err, BadAmount);
        }

        [Fact]
        public void SendDynamicSms_RefusesEachBrokenRule()
        {
            SendDynamicSms Sms() => new SendDynamicSms
            {
                Content = "Deneme",
                Numbers = new List<SmsItem> { new SmsItem { nr = 905332221100, msg = "Sayın Ali Efe" } },
                Title = "Test Gönderimi"
            };

            // A null Numbers list is refused with the same message as an empty one.
            var sms = Sms(); sms.Numbers = null;
            AssertRefused(messenger.SendDynamicSms(sms).Err, NoNumber);
            sms = Sms(); sms.Validity = 30;
            AssertRefused(messenger.SendDynamicSms(sms).Err, BadValidity);
            sms = Sms(); sms.Title = "abc";
            AssertRefused(messenger.SendDynamicSms(sms).Err, BadTitle);
            // A negative interval is refused like 0.
            sms = Sms(); sms.PeriodicSettings = new PeriodicSettings { interval = -1, amount = 1000 };
            AssertRefused(messenger.SendDynamicSms(sms).Err, BadInterval);
            // 500 is below 1000 and is refused.
            sms = Sms(); sms.PeriodicSettings = new PeriodicSettings { interval = 1, amount = 500 };
            AssertRefused(messenger.SendDynamicSms(sms).Err, BadAmount);
        }

        [Fact]
        public void GetSmsReport_RefusesMissingSelectorAndBadDates()
        {
            var day = new DateTime(2021, 6, 1);

            // An empty Ids list with no dates gives no way to select packages.
            AssertRefused(messenger.GetSmsReport(new GetSmsReport { Ids = new List<long>() }).Err,
                "Başlangıç ve bitiş tarihi yada Paket Id giriniz");
            // Equal start and finish dates get their own message, distinct from a reversed range.
            AssertRefused(messenger.GetSmsReport(new GetSmsReport { StartDate = day, FinishDate = day }).Err,
                "Başlangıç ve bitiş tarihini kontrol ediniz");
            // A finish one day before the start counts as a reversed range.
            AssertRefused(messenger.GetSmsReport(new GetSmsReport { StartDate = day, FinishDate = day.AddDays(-1) }).Err,
                "Başlangıç tarihi bitiş tarihinden büyük olamaz");
        }
    }
}
