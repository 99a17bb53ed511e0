// Stand-in for the Portal API that the app calls: logins, dams and their current data, served from portal.json.
using System.Collections.Concurrent;
using System.Text.Json;

public static class Portal
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "portal.json")), JsonSerializerOptions.Web);
        var tokens = new ConcurrentDictionary<string, User>();
        var app = WebApplication.CreateBuilder(args).Build();
        var api = app.MapGroup("/Portal/api");

        api.MapGet("Auth/{userName}/{password}", (string userName, string password) =>
        {
            var user = data.Users.FirstOrDefault(user => user.UserName == userName && user.Password == password);
            if (user == null)
                return Results.Ok(new { Success = false });
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return Results.Ok(new { Token = token, Success = true, UserName = user.DisplayName });
        });

        api.MapGet("Dam/{token}", (string token) => !tokens.ContainsKey(token) ? Results.Unauthorized()
            : Results.Ok(data.Dams.Select(dam => new { dam.Id, dam.Name, dam.Owner, dam.Basin, dam.Area, dam.River, dam.Capacity, dam.IsInFeet })));

        api.MapGet("SMS/{token}/{damId}", (string token, int damId) =>
        {
            if (!tokens.ContainsKey(token))
                return Results.Unauthorized();
            var dam = data.Dams.FirstOrDefault(dam => dam.Id == damId);
            if (dam == null)
                return Results.NotFound();
            var readings = dam.Readings.OrderBy(reading => reading.Date).ToList();
            return Results.Ok(new
            {
                Rain = readings.Where(reading => reading.Rain != null).GroupBy(reading => reading.Station ?? dam.RainStation).SelectMany(station => station.TakeLast(1).Select(last => new
                {
                    FromDate = last.Date,
                    EndDate = last.Date,
                    YearStartDate = new DateTime(last.Date.Year, 1, 1),
                    YearEndDate = last.Date,
                    StationName = station.Key,
                    LastDayRain = last.Rain,
                    YearRain = station.Where(reading => reading.Date.Year == last.Date.Year).Sum(reading => reading.Rain),
                })),
                Water = readings.Where(reading => reading.Level != null).TakeLast(1).Select(last => new
                {
                    ReadingDate = last.Date,
                    StationName = dam.Name,
                    WaterLevel = last.Level,
                    WaterVolume = last.Volume,
                    dam.IsInFeet,
                }),
            });
        });
        return app;
    }

    record PortalData(List<User> Users, List<Dam> Dams);

    record User(string UserName, string Password, string DisplayName);

    record Dam(int Id, string Name, string Owner, string Basin, string Area, string River, double Capacity, bool IsInFeet, string RainStation, List<Reading> Readings);

    record Reading(DateTime Date, string Station, decimal? Rain, string Level, string Volume);
}
