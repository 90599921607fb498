/*
 * Runs a console walk-through of the Messenger client: Main builds one Messenger and passes it to
 * eight demo methods in a fixed order, each making one client call. Every method prints a heading,
 * makes its call, and branches on the response's Err property. When Err is null it prints result
 * fields, and otherwise it prints the error's Status, Code and Message. Each step ends in Pause,
 * so the run moves on only after the user enters a line. No try/catch surrounds the calls, so an
 * exception from any of them ends the program and skips the remaining steps.
 */
using System;
using System.Collections.Generic;
using SmsApiNode;
using SmsApiNode.Operations;
using SmsApiNode.Types;

namespace SmsApiNodeCoreTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // A single Messenger is created once and shared by every step, so a change to these
            // four constructor arguments affects all eight calls.
            var messenger = new Messenger("host", "username",
                "password", "9587");
            // Steps run strictly in this order, and each blocks in Pause before the next starts;
            // reordering these lines changes only the sequence in which the calls are made and
            // shown.
            GetSenders(messenger);
            GetCredit(messenger);
            Cancel(messenger);
            SendSingleSms(messenger);
            SendMultiSms(messenger);
            SendDynamicSms(messenger);
            GetSmsReport(messenger);
            GetSmsReportDetail(messenger);
        }

        private static void GetCredit(Messenger messenger)
        {
            Console.WriteLine("\n----------GetCredit----------\n");

            var response = messenger.GetCredit();

            // Err being null is the success test used in every step, and result fields such as
            // Credit are read only in this branch.
            if (response.Err == null)
            {
                Console.WriteLine($"Credit : {response.Credit}");
            }
            else
            {
                // The failure branch prints the error's Status, Code and Message; each demo method
                // repeats this same three-field block, so a change to error output must be made in
                // all of them.
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void GetSenders(Messenger messenger)
        {
            Console.WriteLine("\n----------GetSenders----------\n");

            var response = messenger.GetSenders();

            if (response.Err == null)
            {
                // Prints three fields for each sender; an empty Senders collection prints nothing
                // between the heading and the pause.
                foreach (var sender in response.Senders)
                {
                    Console.WriteLine(
                        $"Title : {sender.Title}" +
                        $"\nStatus : {sender.Status}" +
                        $"\nUuid : {sender.Uuid}");
                }
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void Cancel(Messenger messenger)
        {
            Console.WriteLine("\n----------Cancel----------\n");

            // Cancel takes a string identifier, and here it is a fixed literal rather than a value
            // returned by a send made earlier in this run.
            var response = messenger.Cancel("mesajID101");

            if (response.Err == null)
            {
                // On success this step prints the response's Status, since the call returns no
                // other data that is shown here.
                Console.WriteLine($"Mesaj İptal Edildi: {response.Status}");
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu : {response.Err.Status}" +
                    $"\nDurum Kodu : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void SendSingleSms(Messenger messenger)
        {
            Console.WriteLine("\n----------SingleSms----------\n");

            // The single-send request carries one recipient as a long Number, together with the
            // message text, a sender label and a title.
            var sms = new SendSingleSms
            {
                Content = "Deneme Mesajı",
                Number = 905332221100,
                Sender = "BAŞLIK",
                Title = "Test Gönderimi"
            };

            var response = messenger.SendSingleSms(sms);

            if (response.Err == null)
            {
                Console.WriteLine($"Paket Id : {response.PackageId}");
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void SendMultiSms(Messenger messenger)
        {
            Console.WriteLine("\n----------MultiSms----------\n");

            // Multi-send takes a List<long> of recipients and a CustomId string in place of the
            // single Number; this list holds one entry, and further numbers are added as more list
            // items.
            var sms = new SendMultiSms()
            {
                Content = "Deneme Mesajı",
                Numbers = new List<long>
                {
                    905332221100
                },
                Sender = "BAŞLIK",
                Title = "Test Gönderimi",
                CustomId = "mesajID102"
            };

            var response = messenger.SendMultiSms(sms);

            if (response.Err == null)
            {
                Console.WriteLine($"Paket Id : {response.PackageId}");
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void SendDynamicSms(Messenger messenger)
        {
            Console.WriteLine("\n----------DinamikSms----------\n");

            // Dynamic send gives each recipient its own text through SmsItem, where nr holds the
            // number and msg the text for that number; Content, Sender and Title are still set on
            // the request itself.
            var sms = new SendDynamicSms
            {
                Content = "Deneme Mesajı",
                Sender = "BAŞLIK",
                Title = "Test Gönderimi",
                Numbers = new List<SmsItem>()
                {
                    new SmsItem
                    {
                        nr = 905332221100,
                    msg = "Sayın Ali Efe bu bir deneme mesajı"
                    },
                    new SmsItem
                    {
                        nr = 905332221101,
                    msg = "Sayın Ayşe Ak bu bir deneme mesajı"
                    }
                }
            };

            var response = messenger.SendDynamicSms(sms);

            if (response.Err == null)
            {
                Console.WriteLine($"Paket Id : {response.PackageId}");
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void GetSmsReport(Messenger messenger)
        {
            Console.WriteLine("\n----------GetSmsReport----------\n");

            // The report query selects a time window through StartDate and FinishDate and a page
            // through PageIndex and PageSize, here index 0 with a page size of 100.
            var getSmsReport = new GetSmsReport
            {
                StartDate = new DateTime(2021, 6, 1),
                FinishDate = new DateTime(2021, 7, 1),
                PageIndex = 0,
                PageSize = 100
            };

            var response = messenger.GetSmsReport(getSmsReport);

            if (response.Err == null)
            {
                // TotalCount is printed once, before the fields of each item in List.
                Console.WriteLine("TotalCount: " + response.TotalCount);

                foreach (var item in response.List)
                {
                    Console.WriteLine("Id: " + item.Id);
                    Console.WriteLine("CustomId: " + item.CustomId);
                    Console.WriteLine("Type: " + item.Type);
                    Console.WriteLine("Uuid: " + item.Uuid);
                    Console.WriteLine("State: " + item.State);
                    Console.WriteLine("Title: " + item.Title);
                    Console.WriteLine("Content: " + item.Content);
                    Console.WriteLine("Sender: " + item.Sender);
                    Console.WriteLine("Encoding: " + item.Encoding);
                    Console.WriteLine("Validity: " + item.Validity);
                    Console.WriteLine("SendingDate" + item.SendingDate);
                    Console.WriteLine("ProcessingDate: " + item.ProcessingDate);
                    // These five lines read through item.Statictics, so every item must carry a
                    // non-null Statictics object, or a NullReferenceException ends the run.
                    Console.WriteLine("Statictics Credit: " + item.Statictics.Credit);
                    Console.WriteLine("Statictics Total: " + item.Statictics.Total);
                    Console.WriteLine("Statictics Delivered: " + item.Statictics.Delivered);
                    Console.WriteLine("Statictics Undelivered: " + item.Statictics.Undelivered);
                    Console.WriteLine("Statictics RCount: " + item.Statictics.RCount);
                }
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        private static void GetSmsReportDetail(Messenger messenger)
        {
            Console.WriteLine("\n----------GetSmsReportDetail----------\n");

            // PackageId is a numeric literal here, so the detail shown does not depend on the
            // package ids printed by the send steps earlier in this run.
            var getSmsReportDetail = new GetSmsReportDetail
            {
                PackageId = 46886165,
                PageIndex = 0,
                PageSize = 100
            };

            var response = messenger.GetSmsReportDetail(getSmsReportDetail);

            if (response.Err == null)
            {
                Console.WriteLine("TotalCount: " + response.TotalCount);

                // Each item in List describes one message of the package, with its state, credit,
                // sender, target, text, error and timestamps.
                foreach (var item in response.List)
                {
                    Console.WriteLine("Id: " + item.Id);
                    Console.WriteLine("State: " + item.State);
                    Console.WriteLine("Credit: " + item.Credit);
                    Console.WriteLine("Sender: " + item.Sender);
                    Console.WriteLine("Target: " + item.Target);
                    Console.WriteLine("Message: " + item.Message);
                    Console.WriteLine("Error: " + item.Error);
                    Console.WriteLine("SetState: " + item.SetState);
                    Console.WriteLine("SendingDate: " + item.SendingDate);
                    Console.WriteLine("DeliveryDate: " + item.DeliveryDate);
                    Console.WriteLine("ProcecingDate: " + item.ProcessingDate);
                    Console.WriteLine("SendingDate: " + item.SendingDate);
                }
            }
            else
            {
                Console.WriteLine(
                    $"Durum Statu  : {response.Err.Status}" +
                    $"\nDurum Kodu   : {response.Err.Code}" +
                    $"\nDurum Mesajı : {response.Err.Message}");
            }

            Pause();
        }

        /// <summary>
        /// Blocks on Console.ReadLine until a line of input is entered; every demo method ends with
        /// this call, which is what paces Main one step at a time.
        /// </summary>
        private static void Pause()
        {
            Console.WriteLine();
            Console.WriteLine("Press any key to continue...");
            Console.ReadLine();
        }
    }
}
