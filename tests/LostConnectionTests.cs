using System.Runtime.InteropServices;
using Xunit;

namespace KNmDisprBD.Tests
{
    /// <summary>
    /// The server is killed and started again on the same port while KNmDispr holds its channel.
    /// </summary>
    public class LostConnectionTests
    {
        [Fact]
        public void AfterARestart_DateFails_ExecuteIsNotRetried_RetryingCallsLogInAgain()
        {
            using var server = new AppServerProcess();
            using var dispatcher = server.Connect();
            server.Kill();
            server.Start();

            string message = Assert.Throws<COMException>(() => dispatcher.BuscarFechaServidor()).Message;
            Assert.Matches(@"^System\.ServiceModel\.\w+Exception  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente$", message);

            object parameters = "", ownerData = null;
            Assert.Throws<COMException>(() => dispatcher.AS_Execute("Procesos", "cmd", ref parameters, ref ownerData));

            Assert.Equal("", dispatcher.AS_GetProviderNames());
            Assert.True(server.Printed("AS_GetProviderNames()"));
            Assert.Contains("ProgramLogin({ admin, secret })", server.Lines);
            Assert.DoesNotContain(server.Lines, line => line.StartsWith("AS_Execute("));
        }
    }
}
