/*
 * SmsApiStub: a stand-in for the SMS provider's HTTP JSON API that the library calls, so that the
 * console program and the tests can run on this machine. It sends no SMS anywhere; the rest it does
 * in memory: one account read from account.json beside it (user, password, credit, senders and
 * gateways), a package with one message per number for each create or OTP, one credit taken per
 * message, packages with a future sendingDate queued until then and cancellable, and paged reports
 * of what was stored. A package whose time has come counts as sent and delivered. It listens where
 * --urls says.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SmsApiStub;

public static class StubServer
{
    const string DateFormat = "yyyy-MM-dd HH:mm";
    const int Queued = 0, Sent = 1, Cancelled = 2;

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var account = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "account.json")))!;
        var credentials = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{(string)account["username"]!}:{(string)account["password"]!}"));
        var store = new Store { Credit = (int)account["credit"]! };
        var app = WebApplication.CreateBuilder(args).Build();

        app.Use(async (context, next) =>
        {
            if (context.Request.Headers.Authorization != credentials)
                await Fail(401, "Unauthorized", "Kullanıcı adı veya şifre hatalı").ExecuteAsync(context);
            else
                await next();
        });

        app.MapPost("/user/credit", () => { lock (store) return Ok(new { credit = store.Credit }); });
        app.MapPost("/sms/list-sender", () => Ok(new { list = account["senders"] }));
        app.MapGet("/sms/list-gateway", () => Ok(new { list = account["gateways"] }));

        // A single number, a list of numbers, or a list of {nr, msg} with a text of its own each.
        app.MapPost("/sms/create", (JsonElement body) =>
        {
            var numbers = body.TryGetProperty("numbers", out var list) && list.ValueKind == JsonValueKind.Array
                ? list.EnumerateArray().Select(n => n.ValueKind == JsonValueKind.Object
                    ? (n.GetProperty("nr").GetInt64(), n.GetProperty("msg").GetString())
                    : (n.GetInt64(), Text(body, "content"))).ToList()
                : [(body.GetProperty("number").GetInt64(), Text(body, "content"))];
            lock (store) return Create(store, account, body, numbers);
        });
        app.MapPost("/sms/creat-otp", (JsonElement body) =>
        {
            lock (store) return Create(store, account, body, [(body.GetProperty("number").GetInt64(), Text(body, "content"))]);
        });

        app.MapPost("/sms/cancel", (JsonElement body) =>
        {
            lock (store)
            {
                var customId = Text(body, "customID");
                var package = body.TryGetProperty("id", out var id)
                    ? store.Packages.Find(p => p.Id == id.GetInt64())
                    : store.Packages.FindLast(p => customId != null && p.CustomId == customId);
                if (package == null)
                    return Fail(404, "NotFound", "Paket bulunamadı");
                if (package.State != Queued)
                    return Fail(400, "NotQueued", "Sırada olmayan paket iptal edilemez");
                package.Cancelled = true;
                store.Credit += package.Messages.Count;
                return Ok(new { status = package.State });
            }
        });

        // One selector: ids, else customIDs, else the sending dates between startDate and finishDate.
        app.MapPost("/sms/list", (JsonElement body) =>
        {
            Func<Package, bool> match;
            if (body.TryGetProperty("ids", out var ids) && ids.ValueKind == JsonValueKind.Array)
                match = p => ids.EnumerateArray().Any(i => i.GetInt64() == p.Id);
            else if (body.TryGetProperty("customIDs", out var customIds) && customIds.ValueKind == JsonValueKind.Array)
                match = p => customIds.EnumerateArray().Any(i => i.GetString() == p.CustomId);
            else if (Text(body, "startDate") is string start && Text(body, "finishDate") is string finish)
            {
                // The dates come to the minute, so the finish minute is included whole.
                DateTime from = Date(start), to = Date(finish).AddSeconds(59);
                match = p => from <= p.SentAt && p.SentAt <= to;
            }
            else
                return Fail(400, "BadRequest", "Başlangıç ve bitiş tarihi yada Paket Id giriniz");

            lock (store) return Page(store.Packages.Where(match), body, p => new
            {
                id = p.Id,
                customID = p.CustomId,
                type = p.Type,
                uuid = p.Uuid,
                state = p.State,
                title = p.Title,
                encoding = p.Encoding,
                validity = p.Validity,
                isScheduled = p.SendingDate == null ? 0 : 1,
                sendingDate = Format(p.SentAt),
                processingDate = p.State == Sent ? Format(p.SentAt) : null,
                senders = new[] { p.Sender },
                statistics = new
                {
                    total = p.Messages.Count,
                    delivered = p.State == Sent ? p.Messages.Count : 0,
                    undelivered = p.State == Cancelled ? p.Messages.Count : 0,
                    credit = p.State == Cancelled ? 0 : p.Messages.Count,
                    rCount = p.Messages.Select(m => m.Target).Distinct().Count()
                }
            });
        });

        app.MapPost("/sms/list-item", (JsonElement body) =>
        {
            lock (store)
            {
                var package = store.Packages.Find(p => p.Id == body.GetProperty("pkgID").GetInt64());
                if (package == null)
                    return Fail(404, "NotFound", "Paket bulunamadı");
                var state = package.State;
                var done = state == Sent ? Format(package.SentAt) : null;
                return Page(package.Messages, body, m => new
                {
                    id = m.Id,
                    state,
                    credit = state == Cancelled ? 0 : 1,
                    sender = package.Sender,
                    target = m.Target,
                    message = m.Text,
                    error = state == Cancelled ? "Gönderim iptal edildi" : null,
                    setState = state == Sent ? 1 : 0,
                    sendingDate = Format(package.SentAt),
                    deliveryDate = done,
                    processingDate = done
                });
            }
        });

        return app;
    }

    static IResult Create(Store store, JsonNode account, JsonElement body, List<(long Target, string? Text)> numbers)
    {
        var sender = Text(body, "sender");
        if (!account["senders"]!.AsArray().Any(s => (string?)s!["title"] == sender))
            return Fail(400, "InvalidSender", "Gönderici adı tanımlı değil");
        if (store.Credit < numbers.Count)
            return Fail(400, "InsufficientCredit", "Yetersiz kredi");
        store.Credit -= numbers.Count;
        var package = new Package
        {
            Id = ++store.LastPackageId,
            CustomId = Text(body, "customID"),
            Type = body.TryGetProperty("type", out var type) ? type.GetInt32() : 0,
            Title = Text(body, "title"),
            Sender = sender,
            Encoding = body.GetProperty("encoding").GetInt32(),
            Validity = body.GetProperty("validity").GetInt32(),
            Created = DateTime.Now,
            SendingDate = Text(body, "sendingDate") is string date ? Date(date) : null,
            Messages = numbers.Select(n => (++store.LastMessageId, n.Target, n.Text)).ToList()
        };
        store.Packages.Add(package);
        return Ok(new { pkgID = package.Id });
    }

    static IResult Page<T>(IEnumerable<T> matches, JsonElement body, Func<T, object> item)
    {
        var all = matches.ToList();
        int index = body.GetProperty("pageIndex").GetInt32(), size = body.GetProperty("pageSize").GetInt32();
        return Ok(new { stats = new { totalRecord = all.Count }, list = all.Skip(index * size).Take(size).Select(item) });
    }

    static IResult Ok(object data) => Results.Json(new { data, err = (object?)null });

    static IResult Fail(int status, string code, string message) =>
        Results.Json(new { data = (object?)null, err = new { status, code, message } }, statusCode: status);

    static string? Text(JsonElement body, string name) =>
        body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

    static DateTime Date(string text) => DateTime.ParseExact(text, DateFormat, CultureInfo.InvariantCulture);

    static string Format(DateTime date) => date.ToString(DateFormat, CultureInfo.InvariantCulture);

    class Store
    {
        public int Credit, LastPackageId;
        public long LastMessageId;
        public List<Package> Packages = [];
    }

    class Package
    {
        public int Id, Type, Encoding, Validity;
        public string? CustomId, Title, Sender;
        public string Uuid = Guid.NewGuid().ToString();
        public DateTime Created;
        public DateTime? SendingDate;
        public bool Cancelled;
        public List<(long Id, long Target, string? Text)> Messages = [];
        public DateTime SentAt => SendingDate ?? Created;
        public int State => Cancelled ? StubServer.Cancelled : SendingDate > DateTime.Now ? Queued : Sent;
    }
}
