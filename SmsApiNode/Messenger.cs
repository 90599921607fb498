/*
 * The entry point a program uses: it builds one JsonServiceClient from the service's host, port
 * and account, and hands each call on to the client's method of the same job.
 */
using System;
using System.Text;
using SmsApiNode.Operations;

namespace SmsApiNode
{
    public class Messenger
    {
        private readonly JsonServiceClient client;

        public Messenger(string host, string username, string password, string port)
        {
            client = new JsonServiceClient
            {
                BaseUri = $"http://{host}:{port}/",
                authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"))
            };
        }

        public GetSendersResponse GetSenders() => client.getSenders();

        public GetCreditResponse GetCredit() => client.getCredit();

        public CancelResponse Cancel(string customId) => client.cancel(customId);

        public SendSingleSmsResponse SendSingleSms(SendSingleSms request) => client.sendSingleSms(request);

        public SendMultiSmsResponse SendMultiSms(SendMultiSms request) => client.sendMultiSms(request);

        public SendDynamicSmsResponse SendDynamicSms(SendDynamicSms request) => client.sendDynamicSms(request);

        public GetSmsReportResponse GetSmsReport(GetSmsReport request) => client.getSmsReport(request);

        public GetSmsReportDetailResponse GetSmsReportDetail(GetSmsReportDetail request) => client.getSmsReportDetail(request);
    }
}
