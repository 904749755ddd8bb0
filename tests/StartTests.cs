/*
 * Covers two start-up behaviours: the notification routine reading a date from a web page on the
 * loopback interface, and settings that survive a container stop and start. Page serves whatever
 * Html holds at request time. The notification test changes the page between checks and reads the
 * main window's badge flags and the date the routine stores in config. The settings test fills
 * HostInformation, restarts the container and compares the newly resolved instance. It also checks
 * that the password is kept, encrypted, only while RememberMe is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Models;
using Xunit;

namespace DraroNex.Tests
{
    public class StartTests : ProgramTest
    {
        /// <summary>
        /// Serves one page on 127.0.0.1, with whatever Html holds when it is asked for.
        /// </summary>
        sealed class Page : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            public readonly string Url;
            /// <summary>
            /// Read on every request, so a change between checks changes the next response.
            /// </summary>
            public string Html = "";

            public Page()
            {
                // Binds a TCP listener to port 0 to get a free port number and then releases it,
                // because an HttpListener prefix needs an explicit port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = string.Format("http://127.0.0.1:{0}/level-up/", ((IPEndPoint)probe.LocalEndpoint).Port);
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // Only one accept is pending at a time, and Serve queues the next.
                _listener.BeginGetContext(Serve, null);
            }

            void Serve(IAsyncResult request)
            {
                try
                {
                    // EndGetContext throws once the listener is closed; the empty catch swallows
                    // this so that Dispose ends the serving loop without an error.
                    HttpListenerContext context = _listener.EndGetContext(request);
                    // The next accept is queued before answering, so a request that comes in while
                    // this one is being written is still taken.
                    _listener.BeginGetContext(Serve, null);
                    byte[] body = Encoding.UTF8.GetBytes(Html);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        static string Dated(string date)
        {
            // The routine reads the date from this meta tag.
            return "<html><head><meta name=\"date\" content=\"" + date + "\"><title>Level Up</title></head></html>";
        }

        [Fact]
        public void NotificationBadgesFollowTheLevelUpPageDate()
        {
            const string dateKey = "LevelUpPageDateTimeKey";
            using (var page = new Page())
            {
                // Points the routine at this page and clears the stored date, so the first check
                // counts as new.
                Utility.WriteToConfig("LevelUpPage", page.Url);
                Utility.WriteToConfig(dateKey, string.Empty);
                var main = Resolve<IMainWindowViewModel>();
                var routine = Resolve<INotificationRoutine>();
                var host = Resolve<HostInformation>();
                var newData = new List<bool>();
                routine.OnUpdateReceived += (showNotification, isFirstRun, tab) => newData.Add(showNotification);

                page.Html = Dated("2026-03-01");
                routine.CheckServerDataStatus(DynamicServerPageKeysEnum.LevelUpPage);
                // The first date turns on all three badges and is stored in short date form.
                Assert.True(main.LevelUpNotification && main.ResourcesNotification && main.MoreFreeToolsNotification);
                Assert.Equal(new DateTime(2026, 3, 1).ToShortDateString(), Utility.ReadFromConfig(dateKey));

                // With the page marked as visited and the same date, nothing is new and only the
                // level-up badge clears.
                host.IsLevelUpClicked = true;
                routine.CheckServerDataStatus(DynamicServerPageKeysEnum.LevelUpPage);
                Assert.False(newData.Last());
                Assert.False(main.LevelUpNotification);
                Assert.True(main.ResourcesNotification);

                host.IsLevelUpClicked = false;
                // Once the click flag is reset, a later date counts as new data again.
                page.Html = Dated("2026-04-01");
                routine.CheckServerDataStatus(DynamicServerPageKeysEnum.LevelUpPage);
                Assert.True(newData.Last());
                Assert.True(main.LevelUpNotification);

                // A page without the date tag reports nothing new and keeps the stored date.
                page.Html = "<html><head><title>Level Up</title></head></html>";
                routine.CheckServerDataStatus(DynamicServerPageKeysEnum.LevelUpPage);
                Assert.False(newData.Last());
                Assert.Equal(new DateTime(2026, 4, 1).ToShortDateString(), Utility.ReadFromConfig(dateKey));
            }
        }

        [Fact]
        public void SettingsKeepServersProfilesAndOnlyARememberedPassword()
        {
            MelretroProfileOperations.LoadMasterProfile();
            var host = Resolve<HostInformation>();
            // Each of these values must come back from saved settings after the restart.
            host.ConnectedServers.Add("127.0.0.1,14330");
            host.ProfileNames = new List<string> { "PAYROLL" };
            host.ConnectionParameters.RememberMe = true;
            host.ConnectionParameters.Password = ExtensionClass.ConvertToSecureString("Search#2026");
            bool disposed = false;
            // Stop must raise the container's OnDispose.
            Resolve<MelretroAppContainer>().OnDispose += () => disposed = true;

            MelretroAppContainer.Stop();
            MelretroAppContainer.Start();

            Assert.True(disposed);
            var loaded = Resolve<HostInformation>();
            // A different instance after the restart shows the values came from storage, not from
            // memory.
            Assert.NotSame(host, loaded);
            Assert.Equal(host.ConnectedServers, loaded.ConnectedServers);
            Assert.Equal(host.ProfileNames, loaded.ProfileNames);
            // With RememberMe set, the password is saved encrypted and decrypts to the value that
            // was entered.
            Assert.Equal("Search#2026", CryptoHelper.Decrypt(loaded.ConnectionParameters.EncryptedString));

            // With RememberMe cleared, the next stop and start leave no saved password.
            loaded.ConnectionParameters.RememberMe = false;
            MelretroAppContainer.Stop();
            MelretroAppContainer.Start();

            Assert.Null(Resolve<HostInformation>().ConnectionParameters.EncryptedString);
        }
    }
}
