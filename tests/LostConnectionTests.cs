/*
 * Checks KNmDispr when its channel outlives the server: once after the process is killed and
 * started again, and once while it is paused with SIGSTOP. Each test starts its own
 * AppServerProcess, so one test's printed lines and stored providers never reach another. The
 * pause test reads KNmDispr's private field com through reflection to shorten the call timeout.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmDisprBD.Tests
{
    /// <summary>
    /// The server is killed and started again, or paused, while KNmDispr holds its channel.
    /// </summary>
    public class LostConnectionTests
    {
        /// <summary>
        /// The tests expect this text after the exception type name in each COMException message.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Shortens the channel's one-minute default, so that a paused server times a call out at once.
        /// </summary>
        private static void TimeOutAfterOneSecond(KNmDispr dispatcher)
        {
            // This depends on a private instance field named com that holds an IContextChannel. If
            // that field is renamed, GetField returns null and the cast line fails.
            var channel = (IContextChannel)typeof(KNmDispr).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dispatcher);
            channel.OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void AfterARestart_DateFails_ExecuteIsNotRetried_RetryingCallsLogInAgain()
        {
            using var server = new AppServerProcess();
            using var dispatcher = server.Connect();
            server.Kill();
            // The restart reuses the same port, but the new process has an empty static dictionary
            // and no session for the old channel.
            server.Start();

            string message = Assert.Throws<COMException>(() => dispatcher.BuscarFechaServidor()).Message;
            // The expected message is a System.ServiceModel exception type name, two spaces, then
            // the inactivity text.
            Assert.Matches(@"^System\.ServiceModel\.\w+Exception  " + Inactivity + "$", message);

            object parameters = "", ownerData = null;
            Assert.Throws<COMException>(() => dispatcher.AS_Execute("Procesos", "cmd", ref parameters, ref ownerData));

            // The empty answer comes from the restarted, empty dictionary. Together with the
            // printed ProgramLogin line, it shows that KNmDispr logged in again with the stored
            // credentials before retrying this call.
            Assert.Equal("", dispatcher.AS_GetProviderNames());
            Assert.True(server.Printed("AS_GetProviderNames()"));
            Assert.Contains("ProgramLogin({ admin, secret })", server.Lines);
            Assert.DoesNotContain(server.Lines, line => line.StartsWith("AS_Execute("));
        }

        [Fact]
        public void AfterATimeout_ApplyUpdatesAndEjecutarSQLAreNotSentAgain()
        {
            using var server = new AppServerProcess();
            using var updater = server.Connect();
            using var sql = server.Connect();
            TimeOutAfterOneSecond(updater);
            TimeOutAfterOneSecond(sql);
            // SIGSTOP pauses the process, so each call waits out its one-second OperationTimeout.
            server.Signal("STOP");

            object ownerData = null;
            // The expected texts differ between the two calls: nothing separates the type name
            // from the text here, while EjecutarSQL has two spaces.
            Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(() => updater.AS_ApplyUpdates("Empleados", new object[] { 1 }, 0, out _, ref ownerData)).Message);
            Assert.Equal("System.TimeoutException  " + Inactivity, Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "insert" }, out _, out _)).Message);
        }
    }
}
