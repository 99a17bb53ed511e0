/*
 * Runs the app end to end on the simulated device. PortalServer starts the portal on a loopback
 * port, puts its API address into LOGGER_BASE_URL, and is shared by all tests in AppTests. The
 * constructor first deletes every stored Logger account. Tests act through Device.Send, whose
 * actions are queued in order on the device's one UI thread. They check the result with Then,
 * which waits for a new top activity of a given type, or with Shows, which waits for text on the
 * printed screen.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android;
using IxriNia;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Xamarin.Auth;
using Xunit;

public sealed class PortalServer : IDisposable
{
    readonly WebApplication portal = Portal.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });

    public PortalServer()
    {
        portal.Start();
        // With port 0 the system picks a free port, and Urls gives the bound address only once
        // Start has run.
        Environment.SetEnvironmentVariable("LOGGER_BASE_URL", portal.Urls.First() + "/Portal/api/");
    }

    public void Dispose() => portal.StopAsync().Wait();
}

public class AppTests : IClassFixture<PortalServer>
{
    static readonly AccountStore Store = AccountStore.Create();

    public AppTests()
    {
        foreach (var account in Store.FindAccountsForService("Logger"))
            Store.Delete(account, "Logger");
    }

    static void Then<T>(Action act)
    {
        var before = Device.Top;
        act();
        // Passes once Top is a T and is not the object that was on top before act, so a new
        // instance of the same type counts. Wait polls 300 times, 100 ms apart, which is about 30
        // seconds.
        Assert.True(Device.Wait(() => Device.Top is T && Device.Top != before), $"{typeof(T).Name} did not show:\n{Device.Screen}");
    }

    static void Shows(string text) => Assert.True(Device.Wait(() => Device.Screen.Contains(text)), Device.Screen);

    /// <summary>
    /// The device sets Top only after a queued action returns, so this passes once the new
    /// activity's OnCreate has finished.
    /// </summary>
    static void Open<T>() => Then<T>(() => Device.Start(typeof(T)));

    static void LogIn(string password, string userName = "asha")
    {
        Open<MainActivity>();
        Device.Send($"type editText3 {userName}");
        Device.Send($"type editText4 {password}");
        Device.Send("click button3");
    }

    /// <summary>
    /// Save replaces the stored asha account whole, dropping any Attempts count left by earlier
    /// starts.
    /// </summary>
    static void StoreLogin(string password) =>
        Store.Save(new Account { Username = "asha", Properties = { ["Password"] = password } }, "Logger");

    [Fact]
    public void LogInShowsEveryDamOrSaysWhyNot()
    {
        LogIn("wrong");
        Shows("erroMsg: Invalid user name or password");
        Assert.IsType<MainActivity>(Device.Top);
        Assert.Empty(Store.FindAccountsForService("Logger"));

        Then<DamListActivity>(() => LogIn("monsoon"));
        Shows("userLoginName: Asha Rao\nlogoutLink: Logout\nText1: Hill Lake\nText1: Stone Gap\nText1: Dry Ford\n");
        Assert.Equal("monsoon", Store.FindAccountsForService("Logger").Single().Properties["Password"]);

        Store.Delete(Store.FindAccountsForService("Logger").Single(), "Logger");
        // The # and % characters must be percent-encoded in the Auth URL path for the portal to
        // receive this password unchanged.
        Then<DamListActivity>(() => LogIn("rain#50%", "ravi"));
        Shows("userLoginName: Ravi Das\n");
    }

    [Fact]
    public void StoredLoginLogsInByItselfAndIsDroppedAtTheFourthFailedStart()
    {
        StoreLogin("monsoon");
        Then<DamListActivity>(() => Device.Start(typeof(MainActivity)));

        StoreLogin("wrong");
        for (var start = 1; start <= 3; start++)
        {
            Open<MainActivity>();
            Assert.Equal($"{start}", Store.FindAccountsForService("Logger").Single().Properties["Attempts"]);
        }
        Open<MainActivity>();
        Assert.Empty(Store.FindAccountsForService("Logger"));
    }

    [Fact]
    public void PickingADamShowsItsCurrentDataInItsUnits()
    {
        Then<DamListActivity>(() => LogIn("monsoon"));
        Shows("Text1: Dry Ford");
        Then<SMSActivity>(() => Device.Send("pick LoggerListView 0"));
        Shows("buttonName: Hill Lake\ntextViewRain: Date: 04/01/2026\nYesterday's Rainfall : 2.5 mm\nTotal Rainfall : 4.0 mm\nDate: 04/01/2026\nYesterday's Rainfall : 6.5 mm\n");
        Assert.Contains("textViewWater: Date: 04/01/2026\nWater Level : 610.95 mtrs\nVolume : 198.7 mcum\n", Device.Screen);

        // The back runs before the queued pick, so Then may record the old SMSActivity as before,
        // yet the new one is another instance.
        Device.Send("back");
        Then<SMSActivity>(() => Device.Send("pick LoggerListView 1"));
        Shows("buttonName: Stone Gap\n");
        Assert.Contains("Water Level : 2004.9 ft\nVolume : 7390 McFt\n", Device.Screen);

        Device.Send("back");
        Then<SMSActivity>(() => Device.Send("pick LoggerListView 2"));
        Shows("buttonName: Dry Ford\ntextViewWater: Date: 04/01/2026\nWater Level : 522.00 mtrs");
        // Render skips views that aren't Visible, so this holds whether the rain view is hidden or
        // absent.
        Assert.DoesNotContain("textViewRain", Device.Screen);
    }

    [Fact]
    public void LogOutForgetsTheLogin()
    {
        Then<DamListActivity>(() => LogIn("monsoon"));
        Then<MainActivity>(() => Device.Send("click logoutLink"));
        Assert.Empty(Store.FindAccountsForService("Logger"));
        Assert.Contains("button3: Login", Device.Screen);
    }

    [Fact]
    public void RefusedTokenDropsTheLoginAndReturnsToTheLoginScreen()
    {
        Then<DamListActivity>(() => LogIn("monsoon"));
        // Portal tokens are 32 hex digits, so this one is never found and the Dam and SMS routes
        // answer 401.
        LoggerServer.Token = "refused";
        Then<MainActivity>(() => Device.Start(typeof(DamListActivity)));
        Assert.Empty(Store.FindAccountsForService("Logger"));

        // This listener accepts the request's connection but never replies; closing it unanswered
        // must bring back the login screen.
        var stalled = new TcpListener(IPAddress.Loopback, 0);
        stalled.Start();
        var loggerUrl = LoggerServer.LoggerURL;
        LoggerServer.LoggerURL = $"http://{stalled.LocalEndpoint}/Dam/";
        StoreLogin("monsoon");
        Open<DamListActivity>();
        var request = stalled.AcceptTcpClient();
        LoggerServer.LoggerURL = loggerUrl;
        stalled.Stop();
        Then<MainActivity>(request.Close);
    }

    [Fact]
    public void DamActivityHasAButtonPerDamThatPicksIt()
    {
        LoggerServer.Token = "refused";
        Then<MainActivity>(() => Device.Start(typeof(DamActivity)));

        Then<DamListActivity>(() => LogIn("monsoon"));
        Open<DamActivity>();
        // Views whose id has no name in the resource ids are printed by number, which gives the
        // 1:, 2: and 3: lines.
        Assert.True(Device.Wait(() => Device.Screen.EndsWith("== Dams ==\n1: Hill Lake\n2: Stone Gap\n3: Dry Ford\n")), Device.Screen);
        Device.Send("click 2");
        // Sync returns once the click has run on the UI thread, before DamId is read.
        Device.Sync();
        Assert.Equal(2, LoggerServer.DamId);
    }
}
