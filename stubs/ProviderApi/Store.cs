// Stand-in for the provider app's REST backend, which cannot be had here: its state, loaded from
// seed.json and kept in memory. Answers are computed from it per request and every upload changes it.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ProviderApi;

public class Store
{
    public static readonly string[] DayCodes = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
    static readonly DateTime Epoch = new(2020, 1, 1);
    static readonly HashSet<string> ScheduleOnly = new() { "Id", "Days", "Start", "End", "From", "To", "UpdatedOn" };

    public readonly JsonObject Db;
    public readonly Dictionary<string, (int UserId, DateTime Expires)> AccessTokens = new();
    public readonly Dictionary<string, int> RefreshTokens = new();
    public readonly Dictionary<string, (int UserId, int SiteId)> WebSessions = new();
    public readonly Dictionary<string, byte[]> Uploads = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>Changes to computed rows (attendances, rosters), by their computed Id.</summary>
    public readonly Dictionary<int, JsonObject> AttendanceChanges = new(), RosterChanges = new();
    public readonly HashSet<int> MissingSignatureIds = new();

    public Store(string seedPath)
    {
        Db = JsonNode.Parse(File.ReadAllText(seedPath))!.AsObject();
        Resolve(Db);
        var loaded = Now();
        foreach (var table in Db.Select(p => p.Value).OfType<JsonArray>())
            foreach (var row in table.OfType<JsonObject>())
            {
                if (!row.ContainsKey("UpdatedOn")) row["UpdatedOn"] = loaded;
                if (!row.ContainsKey("IsActive")) row["IsActive"] = true;
            }
        // Each seeded missing signature is a past attendance (the Nth day back on which the booking
        // applies) that was signed in and out by roll call but never signed by a parent.
        foreach (var m in Rows("MissingSignatures"))
        {
            var booking = Find("Bookings", I(m["BookingId"]))!;
            var day = Today();
            for (int n = I(m["Occurrence"]); n > 0;)
                if (Applies(booking, day = day.AddDays(-1))) n--;
            var a = Attendance(booking, day)!;
            int id = I(a["AttendanceId"]);
            Merge(Change(AttendanceChanges, id), new { ActualStart = a["BookedStart"], ActualEnd = a["BookedEnd"], HasAttended = true, RollCallStatus = 5, SignedInBy = "Roll call", SignedBy = (string?)null });
            MissingSignatureIds.Add(id);
        }
    }

    public static DateTime Now() { var n = DateTime.Now; return new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second); }
    public static DateTime Today() => Now().Date;

    /// <summary>Seed dates may be written "today", "today+N" or "today-N".</summary>
    static void Resolve(JsonNode? node)
    {
        if (node is JsonArray array) foreach (var item in array) Resolve(item);
        if (node is not JsonObject o) return;
        foreach (var key in o.Select(p => p.Key).ToList())
            if (o[key] is JsonValue v && v.TryGetValue(out string? s) && Regex.Match(s, @"^today([+-]\d+)?$") is { Success: true } m)
                o[key] = Today().AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0);
            else Resolve(o[key]);
    }

    public static T V<T>(JsonNode? n) => n is null ? default! : n.Deserialize<T>()!;
    public static int I(JsonNode? n) => V<int>(n);
    public static string? S(JsonNode? n) => n is JsonValue v && v.TryGetValue(out int i) ? i.ToString() : V<string?>(n);
    public static DateTime? D(JsonNode? n) => S(n) is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : null;
    public static string? Name(JsonObject? o) => o is null ? null : $"{S(o["FirstName"])} {S(o["LastName"])}";

    public JsonArray T(string table)
    {
        if (Db[table] is not JsonArray a) Db[table] = a = new JsonArray();
        return a;
    }
    public IEnumerable<JsonObject> Rows(string table) => T(table).OfType<JsonObject>();
    public JsonObject? Find(string table, int id) => Rows(table).FirstOrDefault(r => I(r["Id"]) == id);
    public int NextId(string table) => Rows(table).Select(r => I(r["Id"])).DefaultIfEmpty(0).Max() + 1;
    public JsonObject Add(string table, object row)
    {
        var o = JsonSerializer.SerializeToNode(row)!.AsObject();
        o["UpdatedOn"] = Now();
        T(table).Add(o);
        return o;
    }

    /// <summary>Copies every property of change (an object or a JsonObject) onto target and stamps it updated.</summary>
    public static JsonObject Merge(JsonObject target, object change)
    {
        foreach (var (k, v) in (change as JsonObject ?? JsonSerializer.SerializeToNode(change)!.AsObject()).ToList())
            target[k] = v?.DeepClone();
        target["UpdatedOn"] = Now();
        return target;
    }
    static JsonObject Change(Dictionary<int, JsonObject> changes, int id) =>
        changes.TryGetValue(id, out var c) ? c : changes[id] = new JsonObject();

    /// <summary>An updated-since path value; null (no filter) when it is not a date.</summary>
    public static DateTime? Since(string? s)
    {
        string[] formats = { "yyyyMMddHHmmss", "yyyyMMdd", "yyyy-MM-dd HH-mm-ss", "yyyy-MM-ddTHH-mm-ss", "dd-MM-yyyy" };
        s = Uri.UnescapeDataString(s ?? "");
        return DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : null;
    }

    /// <summary>A site's rows of a table changed at or after since.</summary>
    public IEnumerable<JsonObject> Pull(string table, int site, string? since)
    {
        var from = Since(since);
        return Rows(table).Where(r => (r["SiteId"] is null || I(r["SiteId"]) == site) && !(D(r["UpdatedOn"]) < from));
    }

    static int DayNo(DateTime day) => (day.Date - Epoch).Days;
    bool Applies(JsonObject schedule, DateTime day) =>
        V<string[]>(schedule["Days"]).Contains(DayCodes[(int)day.DayOfWeek]) && !(D(schedule["From"]) > day) && !(D(schedule["To"]) < day);

    /// <summary>
    /// One row of a weekly schedule (a booking or a roster) on a day: the schedule's own fields, the
    /// day's times, then the changes uploads made to it. Its Id is the schedule's Id * 10000 + the day.
    /// </summary>
    JsonObject? Occurrence(JsonObject schedule, DateTime day, Dictionary<int, JsonObject> changes, string idName, string startName, string endName)
    {
        if (!Applies(schedule, day)) return null;
        int id = I(schedule["Id"]) * 10000 + DayNo(day);
        var o = new JsonObject();
        foreach (var (k, v) in schedule.Where(p => !ScheduleOnly.Contains(p.Key)).ToList()) o[k] = v?.DeepClone();
        o[idName] = id;
        o[startName] = day.Date + TimeSpan.Parse(S(schedule["Start"])!);
        o[endName] = day.Date + TimeSpan.Parse(S(schedule["End"])!);
        o["UpdatedOn"] = schedule["UpdatedOn"]!.DeepClone();
        if (changes.TryGetValue(id, out var change)) foreach (var (k, v) in change.ToList()) o[k] = v?.DeepClone();
        return o;
    }

    public JsonObject? Attendance(JsonObject booking, DateTime day)
    {
        var a = Occurrence(booking, day, AttendanceChanges, "AttendanceId", "BookedStart", "BookedEnd");
        if (a != null) { a["Day"] = day.Date; a["DayIndex"] = (int)day.DayOfWeek; }
        return a;
    }
    public IEnumerable<JsonObject> Attendances(int site, DateTime day) =>
        Rows("Bookings").Where(b => I(b["SiteId"]) == site).Select(b => Attendance(b, day)).OfType<JsonObject>();
    public JsonObject? AttendanceById(int id) =>
        Find("Bookings", id / 10000) is JsonObject b ? Attendance(b, Epoch.AddDays(id % 10000)) : null;
    public JsonObject ChangeAttendance(int id, object change) => Merge(Change(AttendanceChanges, id), change);

    public JsonObject? Roster(JsonObject roster, DateTime day)
    {
        var r = Occurrence(roster, day, RosterChanges, "Id", "StartDate", "EndDate");
        if (r == null) return null;
        var staff = Find("Staff", I(roster["StaffId"]))!;
        foreach (var (k, v) in staff.Where(p => !r.ContainsKey(p.Key) && p.Key != "Id").ToList()) r[k] = v?.DeepClone();
        r.TryAdd("HasAttended", false);
        return r;
    }
    public IEnumerable<JsonObject> Rosters(int site, DateTime day) =>
        Rows("Rosters").Where(r => I(r["SiteId"]) == site).Select(r => Roster(r, day)).OfType<JsonObject>();
    public bool ChangeRoster(int id, object change)
    {
        if (Find("Rosters", id / 10000) is not JsonObject r || Roster(r, Epoch.AddDays(id % 10000)) is null) return false;
        Merge(Change(RosterChanges, id), change);
        return true;
    }

    /// <summary>Applies one roll-call action (ActionTypeEnum) to its attendance, as the app does locally.</summary>
    public bool ApplyRollCall(RollCallIn rc)
    {
        var a = AttendanceById(rc.AttendanceId);
        if (a == null) return false;
        var by = rc.SignedBy ?? rc.ContactName ?? rc.KeyedBy;
        int? Back(string status) => a[status] is JsonNode n && I(n) > 4 ? I(n) - 4 : V<int?>(a[status]);
        object? change = rc.ActionId switch
        {
            1 or 3 or 5 or 7 or 17 => new { ActualStart = (DateTime?)rc.HappenedOn, ActualStartKeyedOn = (DateTime?)rc.KeyedOn, ActualStartKeyedBy = rc.KeyedBy, SignedInBy = by, HasAttended = true, AbsentReason = (string?)null, RollCallStatus = (int?)1, IsStaffSignIn = rc.ActionId == 17, SignInNote = rc.Note, rc.SignInTemperature },
            2 or 4 or 6 or 8 or 18 => new { ActualEnd = (DateTime?)rc.HappenedOn, ActualEndKeyedOn = (DateTime?)rc.KeyedOn, ActualEndKeyedBy = rc.KeyedBy, SignedBy = by, RollCallStatus = (int?)5, IsStaffSignOut = rc.ActionId == 18, SignOutNote = rc.Note },
            9 => new { HasAttended = false, rc.AbsentReason, ActualStart = (DateTime?)null, ActualStartKeyedOn = (DateTime?)null, ActualStartKeyedBy = (string?)null, SignedInBy = (string?)null, RollCallStatus = (int?)3 },
            10 => new { HasAttended = false, AbsentReason = (string?)null, ActualStart = (DateTime?)null, ActualStartKeyedOn = (DateTime?)null, ActualStartKeyedBy = (string?)null, SignedInBy = (string?)null, RollCallStatus = (int?)null },
            11 => new { ActualEnd = (DateTime?)null, ActualEndKeyedOn = (DateTime?)null, ActualEndKeyedBy = (string?)null, SignedBy = (string?)null, RollCallStatus = Back("RollCallStatus") },
            12 or 14 => new { HasPickedUp = (bool?)true, NoPickUpReason = (string?)null },
            13 or 15 => new { HasPickedUp = (bool?)false, NoPickUpReason = rc.AbsentReason },
            16 => new { HasPickedUp = (bool?)null, NoPickUpReason = (string?)null },
            19 => new { SignedBy = by },
            20 => new { HasPickedUp = (bool?)true, PickupSignInBy = by, PickupSignInOn = (DateTime?)rc.HappenedOn, NoPickUpReason = (string?)null, PickupStatus = (int?)1, IsMarkedPickupAbsent = (bool?)false },
            21 => new { PickupSignOutBy = by, PickupSignOutOn = (DateTime?)rc.HappenedOn, PickupStatus = (int?)5 },
            22 => new { HasPickedUp = (bool?)false, PickupSignInBy = (string?)null, PickupSignInOn = (DateTime?)null, NoPickUpReason = (string?)null, PickupStatus = (int?)null, IsMarkedPickupAbsent = (bool?)false },
            23 => new { PickupSignOutBy = (string?)null, PickupSignOutOn = (DateTime?)null, PickupStatus = Back("PickupStatus") },
            24 => new { HasPickedUp = (bool?)false, NoPickUpReason = rc.AbsentReason, PickupSignInBy = (string?)null, PickupSignInOn = (DateTime?)null, PickupStatus = (int?)3, IsMarkedPickupAbsent = (bool?)true },
            25 => new { DeliverySignInBy = by, DeliverySignInOn = (DateTime?)rc.HappenedOn, NoDeliveryReason = (string?)null, DeliveryStatus = (int?)1, IsMarkedDeliverAbsent = (bool?)false },
            26 => new { DeliverySignOutBy = by, DeliverySignOutOn = (DateTime?)rc.HappenedOn, DeliveryStatus = (int?)5 },
            27 => new { DeliverySignInBy = (string?)null, DeliverySignInOn = (DateTime?)null, NoDeliveryReason = (string?)null, DeliveryStatus = (int?)null, IsMarkedDeliverAbsent = (bool?)false },
            28 => new { DeliverySignOutBy = (string?)null, DeliverySignOutOn = (DateTime?)null, DeliveryStatus = Back("DeliveryStatus") },
            29 => new { NoDeliveryReason = rc.AbsentReason, DeliverySignInBy = (string?)null, DeliverySignInOn = (DateTime?)null, DeliveryStatus = (int?)3, IsMarkedDeliverAbsent = (bool?)true },
            51 => new { rc.SignInTemperature },
            _ => null
        };
        if (change == null) return false;
        var c = ChangeAttendance(rc.AttendanceId, change);
        c["RollCallUpdatedOn"] = Now();
        if (rc.ActionId == 19) MissingSignatureIds.Remove(rc.AttendanceId);
        return true;
    }
}

public record RollCallIn(int SiteId, int AttendanceId, int ActionId, DateTime HappenedOn, DateTime KeyedOn, string? KeyedBy, string? SignedBy,
    string? SignatureImage, int? ContactId, string? ContactName, string? AbsentReason, string? Note, decimal? SignInTemperature);
