using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmDisprBD.Tests
{
    /// <summary>
    /// Each job of KNmDispr against one stand-in server, reached only through KNmDispr.
    /// </summary>
    public class KNmDisprTests : IClassFixture<AppServerProcess>
    {
        /// <summary>
        /// xUnit starts this once for the class and disposes it after the last test, so every test
        /// uses the same port and the same stored providers.
        /// </summary>
        private readonly AppServerProcess server;

        public KNmDisprTests(AppServerProcess server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLogin_RightPasswordLogsIn_WrongPasswordGivesOneAndTheError()
        {
            // This dispatcher is built by hand rather than through Connect, because the test logs
            // in itself, with a wrong password first.
            using var dispatcher = new KNmDispr();
            dispatcher.Set_Appserver("localhost", server.Port);

            // On a mismatch the server returns 1, an empty array and its message, and the test
            // expects KNmDispr to pass all three through unchanged.
            Assert.Equal(1, dispatcher.ProgramLogin(new object[] { AppServerProcess.User, "wrong" }, out object dataOut, out string error));
            Assert.Empty((object[])dataOut);
            Assert.Equal("Usuario o clave no valido", error);

            // The same dispatcher now logs in, and the server answers with the user and its own
            // DateTime.Now.
            Assert.Equal(0, dispatcher.ProgramLogin(new object[] { AppServerProcess.User, AppServerProcess.Password }, out dataOut, out error));
            Assert.Equal(AppServerProcess.User, ((object[])dataOut)[0]);
            Assert.IsType<DateTime>(((object[])dataOut)[1]);
            Assert.Equal("", error);
        }

        [Fact]
        public void Generic_SendsTheArrayAndDBNullAsOneEmptyString()
        {
            using var dispatcher = server.Connect();

            // Generic on the server echoes its input and returns its length, here 2. The nested
            // array checks that an object[] inside an object[] survives both ways.
            Assert.Equal(2, dispatcher.Generic(new object[] { "a", new object[] { 1 } }, out object dataOut));
            Assert.Equal(new object[] { "a", new object[] { 1 } }, (object[])dataOut);

            // The server echoes whatever arrives, so one "" coming back with count 1 means
            // KNmDispr sent DBNull as new object[] { "" }.
            Assert.Equal(1, dispatcher.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_GivesTheServerClock()
        {
            using var dispatcher = server.Connect();
            // Duration takes the absolute difference. Client and server run on one machine, so a
            // minute covers the call time.
            Assert.True((DateTime.Now - dispatcher.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachTheServer()
        {
            using var dispatcher = server.Connect();

            dispatcher.ActualizarSalidas("PRG01");
            dispatcher.AsignaEmpresa(new object[] { "EMP01" });

            // Printed waits up to 20 seconds, because the server's output reaches the list
            // asynchronously.
            Assert.True(server.Printed("ActualizarSalidas(PRG01)"));
            Assert.True(server.Printed("AsignaEmpresa({ EMP01 })"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GivesAPathForEachProgram()
        {
            using var dispatcher = server.Connect();
            // The server appends .exe to each element in order.
            dispatcher.BuscarPathProgramaArreglo(new object[] { "nomina", "kactus" }, "", "A", "admin", out object dataOut);

            Assert.Equal(new object[] { "nomina.exe", "kactus.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_GivesTheServerAnswer()
        {
            using var dispatcher = server.Connect();
            Assert.Equal(3, dispatcher.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_GivesDataAndError()
        {
            using var dispatcher = server.Connect();
            Assert.Equal(1, dispatcher.EjecutarSQL(new object[] { "select 1" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ApplyUpdatesThenGetRecords_RoundTripTheDeltaAndNamesTheProvider()
        {
            using var dispatcher = server.Connect();
            // The server never assigns OwnerData, so the test expects "owner" to come back
            // unchanged.
            object ownerData = "owner";

            // The server returns null, which reaches the caller as DBNull.
            Assert.Equal(DBNull.Value, dispatcher.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("owner", ownerData);

            object parameters = new object[] { "p" };
            // AS_ApplyUpdates stored the delta as the provider's data, and AS_GetRecords returns
            // it with RecsOut as its length: 2 for { 1, "Ana" }.
            Assert.Equal(new object[] { 1, "Ana" }, (object[])dispatcher.AS_GetRecords("Empleados", -1, out int recsOut, 0, "select", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // Contains is used rather than Equal, because other tests may already have stored
            // Cargos or Procesos in the server's static dictionary.
            Assert.Contains("Empleados", ((string)dispatcher.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void GetRecords_SendsNullCommandAsEmpty_DBNullAndScalarParamsAsArrays_AndHandsParamsBackEmpty()
        {
            using var dispatcher = server.Connect();
            object ownerData = null;
            // A scalar is stored here only so that Cargos has data and AS_GetRecords does not
            // fault.
            dispatcher.AS_ApplyUpdates("Cargos", "x", 0, out _, ref ownerData);

            object parameters = DBNull.Value;
            dispatcher.AS_GetRecords("Cargos", -1, out _, 0, null, ref parameters, ref ownerData);
            // Whatever the server echoes, the test expects Params back as an empty string.
            Assert.Equal("", parameters);
            // In the printed line, Count is -1 and Options is 0, the null CommandText arrives as
            // an empty string between the commas, and DBNull arrives as one empty string, printed
            // as {  }.
            Assert.True(server.Printed("AS_GetRecords(Cargos, -1, 0, , {  }, null)"));
            Assert.Equal(new object[] { "" }, (object[])dispatcher.AS_GetParams("Cargos", ref ownerData));

            // A scalar is sent wrapped in an array, so 5 goes out as { 5 } and AS_GetParams
            // returns that stored array.
            parameters = 5;
            dispatcher.AS_GetRecords("Cargos", -1, out _, 0, "c", ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { 5 }, (object[])dispatcher.AS_GetParams("Cargos", ref ownerData));
        }

        [Fact]
        public void DataRequest_SendsTheArrayAndDBNullAsOneEmptyString()
        {
            using var dispatcher = server.Connect();

            Assert.Equal(new object[] { 7 }, (object[])dispatcher.AS_DataRequest("Empleados", new object[] { 7 }));
            // The DBNull case is the same as for Generic: it goes out as { "" }.
            Assert.Equal(new object[] { "" }, (object[])dispatcher.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void RowRequest_GivesTheServerAnswer()
        {
            using var dispatcher = server.Connect();
            object ownerData = null;
            Assert.Equal(new object[] { 8, "r" }, (object[])dispatcher.AS_RowRequest("Empleados", new object[] { 8, "r" }, 1, ref ownerData));
        }

        [Fact]
        public void ExecuteThenGetParams_GivesTheParamsExecuted()
        {
            using var dispatcher = server.Connect();
            object parameters = new object[] { "x", 9 };
            object ownerData = null;

            // Unlike AS_GetRecords, AS_Execute is expected to leave the caller's Params array as
            // it was, and the server stores it for AS_GetParams.
            dispatcher.AS_Execute("Procesos", "cmd", ref parameters, ref ownerData);

            Assert.Equal(new object[] { "x", 9 }, (object[])parameters);
            Assert.Equal(new object[] { "x", 9 }, (object[])dispatcher.AS_GetParams("Procesos", ref ownerData));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            // There is no using here, because Dispose is the call under test.
            var dispatcher = server.Connect();

            dispatcher.Dispose();

            // After Dispose, the call is expected to fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => dispatcher.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ServerFault_ReachesTheCallerAsCOMExceptionWithItsText()
        {
            using var dispatcher = new KNmDispr();
            dispatcher.Set_Appserver("localhost", server.Port);
            // Without a login the server throws "Sesion no iniciada". The test expects only that
            // text, with no type name, as the COMException message.
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => dispatcher.GenerarRMT(new object[0])).Message);

            using var loggedIn = server.Connect();
            object parameters = "", ownerData = null;
            // Ninguno holds no data, and the server's fault message contains the provider name.
            Assert.Contains("Ninguno", Assert.Throws<COMException>(() => loggedIn.AS_GetRecords("Ninguno", -1, out _, 0, "", ref parameters, ref ownerData)).Message);
        }

        [Fact]
        public void ProgramLogin_AgainstAStoppedServer_GivesZeroTheErrorAndZeroData()
        {
            using var dispatcher = new KNmDispr();
            // FreePort gives a port that was free when its listener stopped, so nothing listens
            // there.
            dispatcher.Set_Appserver("localhost", AppServerProcess.FreePort());

            // Zero is expected here even though no login happened, with dataOut as the number 0
            // and a non-empty error. A zero result alone therefore does not prove a session.
            Assert.Equal(0, dispatcher.ProgramLogin(new object[] { AppServerProcess.User, AppServerProcess.Password }, out object dataOut, out string error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
    }
}
