// Stand-in for the provider app's REST backend, which cannot be had here. It serves the paths of
// Provider/src/Constants.cs that the app calls, with the bodies its DTOs name (property names as
// the DTOs spell them), from the state in Store.cs; sign-in is a plain check of the seed's
// credentials, SMS are recorded (GET /stub/sms) and not sent, web pages are plain pages.
// Start: PROVIDER_STORAGE=UseDevelopmentStorage=true dotnet run --project stubs/ProviderApi -- --urls http://127.0.0.1:5181
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;
using ProviderApi;
using static ProviderApi.Store;

// Runs a minimal ASP.NET Core app over a Store built from the seed path, with JSON property names
// left as declared. A middleware passes each request through a single semaphore. For /api/,
// /notifapi/ and /Account/ paths it maps the bearer token to an unexpired user row and keeps that
// row in HttpContext.Items, where handlers read it through User(ctx). /Token issues GUID access
// and refresh tokens, with a lifetime taken from the seed. The pull routes return deep clones of
// stored rows, while the upload routes change or add rows through the Store. /stub/reset swaps in
// a new Store built from the seed.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var seedPath = app.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var store = new Store(seedPath);
var mediaFolder = app.Configuration["Media"] ?? Path.Combine(AppContext.BaseDirectory, "media");
var gate = new SemaphoreSlim(1);

// One request at a time; the API and web sign-in need a live bearer token.
app.Use(async (ctx, next) =>
{
    await gate.WaitAsync();
    try
    {
        var path = ctx.Request.Path.Value ?? "";
        if (new[] { "/api/", "/notifapi/", "/Account/" }.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
            if (!store.AccessTokens.TryGetValue(token, out var t) || t.Expires < DateTime.Now)
            {
                ctx.Response.StatusCode = 401;
                return;
            }
            ctx.Items["user"] = store.Find("Users", t.UserId);
        }
        await next();
    }
    finally { gate.Release(); }
});

JsonObject User(HttpContext ctx) => (JsonObject)ctx.Items["user"]!;
string UserName(HttpContext ctx) => Name(User(ctx))!;
IResult Done() => Results.Text("\"ok\"", "application/json");
IResult Rows(IEnumerable<JsonObject> rows) => Results.Json(new JsonArray(rows.Select(r => r.DeepClone()).ToArray()));
DateTime Day(string s) => Since(s) ?? Today();
IEnumerable<DateTime> DaysOf(DateTime from, DateTime to, string[]? days) =>
    Enumerable.Range(0, Math.Max(0, (to.Date - from.Date).Days + 1)).Select(i => from.Date.AddDays(i))
        .Where(d => days == null || days.Contains("ALL") || days.Contains(DayCodes[(int)d.DayOfWeek]));

// Sign-in: form body (sent as plain/text), grant_type password or refresh_token.
app.MapPost("/Token", async (HttpContext ctx) =>
{
    var form = QueryHelpers.ParseQuery(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
    string F(string key) => form.TryGetValue(key, out var v) ? v.ToString() : "";
    var user = F("grant_type") switch
    {
        "password" => store.Rows("Users").FirstOrDefault(u => string.Equals(S(u["Username"]), F("Username"), StringComparison.OrdinalIgnoreCase) && S(u["Password"]) == F("Password")),
        "refresh_token" => store.RefreshTokens.TryGetValue(F("refresh_token"), out var id) ? store.Find("Users", id) : null,
        _ => null
    };
    if (user == null)
        return Results.BadRequest(new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
    int userId = I(user["Id"]);
    if (F("grant_type") == "password")
        store.Add("Devices", new { UserId = userId, DeviceId = F("deviceid"), Platform = F("deviceplatform"), OsVersion = F("deviceosversion"), Model = F("devicemodel"), NotificationPlatform = F("notificationplatform"), NotificationId = F("notificationid"), AppVersion = F("AppVersion") });
    var refresh = F("grant_type") == "refresh_token" ? F("refresh_token") : Guid.NewGuid().ToString("N");
    var access = Guid.NewGuid().ToString("N");
    int lifetime = I(store.Db["TokenLifetimeSeconds"]);
    var issued = DateTime.UtcNow;
    store.AccessTokens[access] = (userId, DateTime.Now.AddSeconds(lifetime));
    store.RefreshTokens[refresh] = userId;
    return Results.Json(new JsonObject
    {
        ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = lifetime.ToString(), ["refresh_token"] = refresh,
        [".issued"] = issued.ToString("r"), [".expires"] = issued.AddSeconds(lifetime).ToString("r"), ["Id"] = userId
    });
});

// Web pages: MobileSignIn sets the session cookie the pages need.
app.MapPost("/Account/MobileSignIn", (HttpContext ctx, int siteId) =>
{
    var session = Guid.NewGuid().ToString("N");
    store.WebSessions[session] = (I(User(ctx)["Id"]), siteId);
    ctx.Response.Cookies.Append("ProviderSession", session, new CookieOptions { Path = "/", HttpOnly = true });
    return Results.Ok();
});
foreach (var page in new[] { "/Mobile/DriverPickup", "/Mobile/HeadCount", "/Mobile/DailyReport", "/Mobile/AddNotes", "/Staff/RosterStaff",
    "/Mobile/MissingSignatureUser", "/Staff/StaffAttendance", "/Mobile/ParentManagement", "/Parent/ExpressBooking", "/Mobile/BookingManager",
    "/Mobile/OscarMobile", "/Mobile/OscarReviewDate", "/Parent/QuickRegisterFromAdmin" })
    app.MapGet(page, (HttpContext ctx) =>
    {
        if (!store.WebSessions.TryGetValue(ctx.Request.Cookies["ProviderSession"] ?? "", out var s))
            return Results.Content("<html><body><h1>Not signed in</h1></body></html>", "text/html", statusCode: 401);
        var title = page.Split('/').Last();
        return Results.Content($"<html><head><title>{title}</title></head><body><h1>{title}</h1><p>{Name(store.Find("Users", s.UserId))}, {S(store.Find("Sites", s.SiteId)?["Name"])}</p></body></html>", "text/html");
    });

// Media: photos and PDFs, uploaded ones first, then the placeholder files.
app.MapGet("/Media/{**path}", (string path) =>
{
    var name = Path.GetFileName(path);
    var type = name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? "application/pdf" : "image/png";
    if (store.Uploads.TryGetValue(name, out var bytes)) return Results.Bytes(bytes, type);
    var file = Path.Combine(mediaFolder, name);
    return File.Exists(file) ? Results.File(file, type) : Results.NotFound();
});

// Recorded SMS, for tests.
app.MapGet("/stub/sms", () => Rows(store.Rows("Sms")));
// For tests: back to the seed, as on a fresh start.
app.MapPost("/stub/reset", () => { store = new Store(seedPath); return Results.Ok(); });

var api = app.MapGroup("/api/v1");
api.MapGet("/Mobile", () => Results.Text("\"alive\"", "application/json"));
api.MapGet("/Version/Check", (string version) =>
{
    var v = Version.Parse(version);
    return v >= Version.Parse(S(store.Db["LatestVersion"])!) ? -1 : v < Version.Parse(S(store.Db["MinimumVersion"])!) ? 1 : 0;
});

api.MapGet("/User/StaffInfo", (HttpContext ctx) =>
{
    var user = User(ctx);
    var info = (JsonObject)user.DeepClone();
    foreach (var key in new[] { "Password", "Sites", "UpdatedOn", "IsActive", "Installation" }) info.Remove(key);
    info["AccesssSites"] = new JsonArray(V<int[]>(user["Sites"]).Select(id => store.Find("Sites", id)).OfType<JsonObject>()
        .Select(s => (JsonNode)new JsonObject { ["Id"] = I(s["Id"]), ["UserId"] = I(user["Id"]), ["Name"] = S(s["Name"]), ["TypeId"] = I(s["TypeId"]) }).ToArray());
    return info;
});
api.MapPost("/Account/UpdatePinCode", async (HttpContext ctx) =>
{
    var pin = (await new StreamReader(ctx.Request.Body).ReadToEndAsync()).Trim().Trim('"');
    if (pin.Length == 0) return Results.BadRequest(new { Message = "The PIN is empty." });
    User(ctx)["PinCode"] = pin;
    return Done();
});
api.MapGet("/User/SiteSetting/{siteId:int}", (HttpContext ctx, int siteId) =>
{
    if (!V<int[]>(User(ctx)["Sites"]).Contains(siteId) || store.Find("Sites", siteId) is not JsonObject site) return Results.StatusCode(403);
    var setting = (JsonObject)site["Setting"]!.DeepClone();
    setting["SiteId"] = siteId;
    setting["CurrentDateTime"] = Now();
    return Results.Json(setting);
});

// Pulls: a site's rows changed since a date.
foreach (var (route, table) in new[] { ("ChildProfiles", "Children"), ("Contacts", "Contacts"), ("ChildContacts", "ChildContacts"),
    ("DynamicFieldData", "DynamicFieldData"), ("Parents", "Parents"), ("MedicalConditions", "MedicalConditions"), ("ChildDocs", "ChildDocs"),
    ("ChildContactDocs", "ChildContactDocs"), ("OrgGroups", "OrgGroups"), ("ChildOrgGroups", "ChildOrgGroups"), ("SiteNotes", "SiteNotes"), ("ChildNotes", "ChildNotes") })
    api.MapGet($"/Mobile/{route}/{{siteId:int}}/{{since}}/{{extra?}}", (int siteId, string since) => Rows(store.Pull(table, siteId, since).Select(row =>
    {
        var o = (JsonObject)row.DeepClone();
        if (table == "Contacts")
            o["Children"] = new JsonArray(store.Rows("ChildContacts").Where(l => I(l["ContactId"]) == I(row["Id"])).Select(l => l.DeepClone()).ToArray());
        if (table == "Parents")
            o["HasMissingSignature"] = store.MissingSignatureIds.Any(id => store.Find("Children", I(store.AttendanceById(id)!["ChildId"]))?["ParentId"] is JsonNode p && I(p) == I(row["Id"]));
        return o;
    })));
// {1}: the day the parent notes must be in force on (when it is a date).
api.MapGet("/Mobile/ParentNotes/{siteId:int}/{day}/{since}", (int siteId, string day, string since) =>
    Rows(store.Pull("ParentNotes", siteId, since).Where(n => Since(day) is not DateTime d || !(D(n["NoteDate"]) > d) && !(D(n["ExpiryDate"]) < d.Date))));
api.MapGet("/Mobile/FeederSchools/{siteId:int}", (int siteId) => Rows(store.Pull("FeederSchools", siteId, null)));
api.MapGet("/Mobile/ServerCommands/{siteId:int}/{userId:int}", (int siteId, int userId) =>
    Rows(store.Rows("ServerCommands").Where(c => (c["SiteId"] is null || I(c["SiteId"]) == siteId) && (c["UserId"] is null || I(c["UserId"]) == userId))));
api.MapGet("/Mobile/Attendances/{siteId:int}/{day}/{since?}", (int siteId, string day, string? since) =>
    Rows(store.Attendances(siteId, Day(day)).Where(a => !(D(a["UpdatedOn"]) < Since(since)))));
api.MapGet("/Mobile/StaffRosters/{siteId:int}/{day}/{since?}", (int siteId, string day, string? since) =>
    Rows(store.Rosters(siteId, Day(day)).Where(r => !(D(r["UpdatedOn"]) < Since(since)))));
api.MapGet("/Mobile/MissingSignatures/{siteId:int}", (int siteId) => Rows(store.MissingSignatureIds.Select(store.AttendanceById).OfType<JsonObject>()
    .Where(a => I(a["SiteId"]) == siteId).Select(a =>
    {
        var child = store.Find("Children", I(a["ChildId"]))!;
        foreach (var key in new[] { "ParentId", "FirstName", "LastName", "DOB" }) a[key] = child[key]?.DeepClone();
        return a;
    })));
api.MapGet("/Mobile/PendingBooking/{siteId:int}", (int siteId) =>
    store.Rows("Bookings").Count(b => I(b["SiteId"]) == siteId && S(b["BookingStatus"]) == "Pending"));

// Uploads.
api.MapPost("/Mobile/UploadRollCall", (List<RollCallIn> rollCalls) =>
{
    foreach (var rc in rollCalls.OrderBy(r => r.HappenedOn))
    {
        var applied = store.ApplyRollCall(rc);
        store.Add("RollCalls", new { rc.SiteId, rc.AttendanceId, rc.ActionId, rc.HappenedOn, rc.KeyedOn, rc.KeyedBy, rc.SignedBy, rc.SignatureImage, rc.ContactId, rc.ContactName, rc.AbsentReason, rc.Note, rc.SignInTemperature, Applied = applied });
    }
    return Done();
});
api.MapPost("/Mobile/UploadStaffClocking", (HttpContext ctx, JsonArray clockings) =>
{
    foreach (var c in clockings.OfType<JsonObject>())
    {
        var clockIn = I(c["ActionId"]) == 0;
        var on = D(c["HappenedOn"]);
        var applied = store.ChangeRoster(I(c["RosterId"]), clockIn
            ? new { ClockIn = on, ClockInMethod = S(c["ActionMethod"]), ClockInTemperature = V<decimal?>(c["Temperature"]), HasAttended = true, UpdatedBy = UserName(ctx) }
            : new { ClockOut = on, ClockOutMethod = S(c["ActionMethod"]), ClockOutTemperature = V<decimal?>(c["Temperature"]), HasAttended = true, UpdatedBy = UserName(ctx) });
        Merge(store.Add("Clockings", c), new { Applied = applied });
    }
    return Done();
});
api.MapPost("/Mobile/Headcount", (JsonObject body) =>
{
    var guid = S(body["Guid"]);
    var lines = body["HeadCountLines"] as JsonArray ?? new JsonArray();
    body.Remove("HeadCountLines");
    body.Remove("AccountedCount");
    var count = store.Rows("HeadCounts").FirstOrDefault(h => S(h["Guid"]) == guid);
    if (count == null) { body["Id"] = store.NextId("HeadCounts"); count = store.Add("HeadCounts", body); }
    else Merge(count, body.Where(p => p.Key != "Id").ToDictionary(p => p.Key, p => p.Value));
    foreach (var line in lines.OfType<JsonObject>()) { line["HeadCountId"] = I(count["Id"]); line["HeadCountGuid"] = guid; SaveLine(line); }
    var answer = HeadCount(count);
    answer["HeadCountLines"] = new JsonArray(store.Rows("HeadCountLines").Where(l => S(l["HeadCountGuid"]) == guid).Select(l => l.DeepClone()).ToArray());
    return Results.Json(answer);
});
api.MapPost("/Mobile/HeadCountLine", (JsonArray lines) =>
{
    foreach (var line in lines.OfType<JsonObject>()) SaveLine(line);
    return Done();
});
api.MapGet("/Mobile/HeadCounts/{day}/{siteId:int}/{typeId?}", (string day, int siteId, int? typeId) =>
    Rows(store.Rows("HeadCounts").Where(h => I(h["SiteId"]) == siteId && (typeId == null || I(h["TypeId"]) == typeId) && D(h["HeadCountOn"])?.Date == Day(day)).Select(HeadCount)));
api.MapGet("/Mobile/HeadCountLinesByGuid/{guid}", (string guid) => Rows(store.Rows("HeadCountLines").Where(l => S(l["HeadCountGuid"]) == guid)));

api.MapPost("/Mobile/AttendancesForNotes", (JsonObject q) =>
{
    var children = V<int[]>(q["ChildIds"]) ?? Array.Empty<int>();
    var codes = V<string[]>(q["ProgramCategoryCodes"]) ?? Array.Empty<string>();
    return Rows(DaysOf(D(q["StartDate"])!.Value, D(q["EndDate"])!.Value, V<string[]>(q["Days"]))
        .SelectMany(d => store.Attendances(I(q["SiteId"]), d))
        .Where(a => children.Contains(I(a["ChildId"])) && (codes.Contains("ALL") || codes.Contains(S(a["ProgramCategoryCode"]))))
        .Select(a => new JsonObject
        {
            ["Id"] = I(a["AttendanceId"]), ["ChildId"] = I(a["ChildId"]), ["Day"] = a["Day"]!.DeepClone(), ["StartTime"] = a["BookedStart"]!.DeepClone(),
            ["EndTime"] = a["BookedEnd"]!.DeepClone(), ["ProgramCategoryCode"] = S(a["ProgramCategoryCode"]), ["ProgramCategoryName"] = S(a["ProgramCategoryName"])
        }));
});
api.MapPost("/Mobile/UploadAttendancesForNote", (JsonObject note) =>
{
    foreach (var id in V<int[]>(note["Ids"]) ?? Array.Empty<int>())
    {
        if (store.AttendanceById(id) is not JsonObject a) continue;
        var text = V<bool>(note["IsOverwitten"]) || string.IsNullOrEmpty(S(a["Description"])) ? S(note["Description"]) : $"{S(a["Description"])}\n{S(note["Description"])}";
        store.ChangeAttendance(id, new { Description = text });
        if (V<bool>(note["IsMarkedAbsent"]))
            store.ChangeAttendance(id, new { IsMarkedAbsent = true, HasAttended = false, AbsentReason = S(note["Description"]), RollCallStatus = 3 });
    }
    return Done();
});
api.MapPost("/Mobile/UploadSiteNote", (JsonObject note) =>
{
    foreach (var d in DaysOf(D(note["StartDate"])!.Value, D(note["EndDate"])!.Value, V<string[]>(note["Days"])))
        store.Add("SiteNotes", new { Id = store.NextId("SiteNotes"), SiteId = I(note["SiteId"]), ProgramCategoryId = (int?)null, Date = d, Notes = S(note["Note"]), IsActive = true });
    return Done();
});
api.MapPost("/Mobile/CreateAuthPickup", (JsonObject p) =>
{
    var child = store.Find("Children", I(p["ChildId"]));
    if (child == null) return Results.BadRequest(new { Message = "The child was not found." });
    var contact = store.Add("Contacts", new { Id = store.NextId("Contacts"), SiteId = I(child["SiteId"]), FirstName = S(p["FirstName"]), LastName = S(p["LastName"]), PhotoName = (string?)null,
        Type = 100023, Landline = S(p["Landline"]), Office = S(p["Office"]), Mobile = S(p["Mobile"]), IsActive = true });
    var children = V<bool>(p["IsApplyToAll"]) ? store.Rows("Children").Where(c => I(c["ParentId"]) == I(p["ParentId"])).ToList() : new List<JsonObject> { child };
    var links = children.Select(c => store.Add("ChildContacts", new
    {
        Id = store.NextId("ChildContacts"), SiteId = I(c["SiteId"]), ChildId = I(c["Id"]), ContactId = I(contact["Id"]),
        Relation = S(p["Relation"]) == "Other" && S(p["OtherRelation"]) is string other ? other : S(p["Relation"]),
        CanPickup = V<bool>(p["CanPickup"]), ActionOnAppear = S(p["Note"]), IsCYFs = V<bool>(p["IsCYFs"]), CYFsInfo = S(p["CYFsInfo"]),
        IsInCustody = V<bool>(p["IsInCustody"]), CustodyInfo = S(p["CustodyInfo"]), SocialWorkerId = S(p["SocialWorkerId"]), IsActive = true
    })).ToList();
    var answer = (JsonObject)contact.DeepClone();
    answer["Children"] = new JsonArray(links.Select(l => l.DeepClone()).ToArray());
    return Results.Json(answer);
});
api.MapPost("/Mobile/UploadProfilePhoto", (JsonObject photo) =>
{
    if (S(photo["EntityType"]) != "Contact" || store.Find("Contacts", I(photo["EntityId"])) is not JsonObject contact)
        return Results.BadRequest(new { Message = "Unknown entity." });
    var name = S(photo["FileName"]) ?? $"contact-{I(photo["EntityId"])}.png";
    store.Uploads[name] = Convert.FromBase64String(S(photo["DataUri"]) ?? "");
    Merge(contact, new { PhotoName = name });
    return Done();
});
api.MapPost("/Mobile/SendSms", (HttpContext ctx, JsonArray messages) =>
{
    foreach (var m in messages.OfType<JsonObject>()) Merge(store.Add("Sms", m), new { SentBy = UserName(ctx), SentOn = Now() });
    return Done();
});
api.MapPost("/Mobile/UploadDebugData", (JsonObject data) =>
{
    store.Add("DebugData", data);
    store.T("ServerCommands").Remove(store.Find("ServerCommands", I(data["CommandId"])));
    return Done();
});

// Quick booking: every child into every session of the endpoint's type (regular 1145, holiday 1146), as a weekly
// booking waiting for confirmation.
IResult Book(int siteId, int typeId, int[]? childIds, IEnumerable<int> sessionIds)
{
    foreach (var session in sessionIds.Select(id => store.Rows("QuickBookingSessions").FirstOrDefault(s => I(s["SiteId"]) == siteId && I(s["TypeId"]) == typeId && I(s["SessionId"]) == id)))
    {
        if (session == null) return Results.BadRequest(new { Message = "Unknown session." });
        foreach (var childId in childIds ?? Array.Empty<int>())
            if (!store.Rows("Bookings").Any(b => I(b["ChildId"]) == childId && I(b["SessionId"]) == I(session["SessionId"])))
            {
                var booking = (JsonObject)session["Booking"]!.DeepClone();
                foreach (var key in new[] { "SessionId", "SessionName", "ProgramId", "ProgramName" }) booking[key] = session[key]!.DeepClone();
                Merge(booking, new { Id = store.NextId("Bookings"), SiteId = siteId, ChildId = childId, BookingStatus = "Pending", IsActive = true });
                store.T("Bookings").Add(booking);
            }
    }
    return Done();
}
api.MapGet("/Mobile/QuickBookingSessions/{siteId:int}", (int siteId) => Rows(store.Rows("QuickBookingSessions").Where(s => I(s["SiteId"]) == siteId).Select(s =>
{
    var o = (JsonObject)s.DeepClone();
    o.Remove("Booking");
    return o;
})));
api.MapPost("/Mobile/QuickBooking", (JsonObject b) => Book(I(b["SiteId"]), 1145, V<int[]>(b["ChildIds"]), V<int[]>(b["SptIds"]) ?? Array.Empty<int>()));
api.MapPost("/Mobile/QuickBookingHoliday", (JsonObject b) =>
    Book(I(b["SiteId"]), 1146, V<int[]>(b["ChildIds"]), (b["Sessions"] as JsonArray ?? new JsonArray()).Select(s => I(s!["SessionId"]))));

// Push registration (notification hub stand-in): keeps each user's installation; Check records a
// test notification to it.
app.MapPost("/notifapi/v1/Notification/InstallWithNotificationHub/false", (HttpContext ctx, JsonObject installation) =>
{
    User(ctx)["Installation"] = installation.DeepClone();
    return Done();
});
app.MapPost("/notifapi/v1/Notification/UninstallWithNotificationHub/false", (HttpContext ctx) =>
{
    User(ctx).Remove("Installation");
    return Done();
});
app.MapPost("/notifapi/v1/Notification/CheckWithNotificationHub", (HttpContext ctx) =>
{
    if (User(ctx)["Installation"] is not JsonObject installation)
        return Results.BadRequest(new { Message = "This device is not registered for notifications." });
    store.Add("Notifications", new { UserId = I(User(ctx)["Id"]), Installation = installation, Message = "Test notification" });
    return Done();
});

// The app's signature containers, in the blob storage the app is pointed at.
if (Environment.GetEnvironmentVariable("PROVIDER_STORAGE") is string storage)
    try { await Storage.CreateContainers(storage, "parent-signature-image", "staff-signature-image"); }
    catch (Exception e) { Console.WriteLine($"Blob containers not created: {e.Message}"); }
app.Run();

JsonObject HeadCount(JsonObject count)
{
    var o = (JsonObject)count.DeepClone();
    var lines = store.Rows("HeadCountLines").Where(l => S(l["HeadCountGuid"]) == S(count["Guid"])).ToList();
    o["AccountedCount"] = lines.Count(l => V<bool>(l["IsAccounted"]));
    if (lines.Count > 0) o["TotalCount"] = lines.Count;
    return o;
}

void SaveLine(JsonObject line)
{
    var guid = S(line["Guid"]);
    var stored = store.Rows("HeadCountLines").FirstOrDefault(l => guid != null && S(l["Guid"]) == guid || I(line["Id"]) > 0 && I(l["Id"]) == I(line["Id"]));
    if (stored != null)
        Merge(stored, line.Where(p => p.Key is "IsAccounted" or "Notes" or "Status" or "Temperature" or "HeadCountOn" or "HeadCountBy").ToDictionary(p => p.Key, p => p.Value));
    else if (store.Rows("HeadCounts").FirstOrDefault(h => S(h["Guid"]) == S(line["HeadCountGuid"]) || I(h["Id"]) == I(line["HeadCountId"])) is JsonObject count)
    {
        line["Id"] = store.NextId("HeadCountLines");
        line["HeadCountId"] = I(count["Id"]);
        line["HeadCountGuid"] = S(count["Guid"]);
        store.Add("HeadCountLines", line);
    }
}
