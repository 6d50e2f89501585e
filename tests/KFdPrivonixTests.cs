using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KFdPrivonixBD.Tests
{
    /// <summary>
    /// Drives KFdPrivonix as the desktop application does, against the stand-in application server.
    /// </summary>
    public class KFdPrivonixTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public KFdPrivonixTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Shared with ReconnectTests. It ignores ProgramLogin's result, so with an empty user the
        /// client comes back connected but not logged in.
        /// </summary>
        internal static KFdPrivonix Connect(StandInServer server, string user)
        {
            KFdPrivonix client = new KFdPrivonix();
            client.Set_Appserver("localhost", server.Port);
            object dataOut;
            string error;
            client.ProgramLogin(new object[] { user }, out dataOut, out error);
            return client;
        }

        [Fact]
        public void ProgramLoginOpensTheSessionForAUserAndRefusesAnEmptyOne()
        {
            KFdPrivonix client = new KFdPrivonix();
            client.Set_Appserver("localhost", server.Port);
            object dataOut;
            string error;

            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Contains("user is missing", error);

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", 7 }, (object[])dataOut);
            Assert.Equal("", error);
            client.Dispose();
        }

        [Fact]
        public void AppServerReadCallsReturnWhatTheServerComputed()
        {
            KFdPrivonix client = Connect(server, "ana");
            int recsOut;
            object parameters = new object[] { "a", 2 };
            object ownerData = "owner";

            Assert.Equal(new object[] { "a", 2 }, (object[])client.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("owner", client.AS_GetParams("Pedidos", ref ownerData));
            Assert.Equal(new object[] { "x" }, (object[])client.AS_DataRequest("Clientes", new object[] { "x" }));
            Assert.Equal("row", client.AS_RowRequest("Facturas", "row", 1, ref ownerData));
            Assert.Equal("Clientes,Pedidos,Facturas", client.AS_GetProviderNames());
            client.Dispose();
        }

        [Fact]
        public void AppServerWriteCallsApplyAndExecute()
        {
            KFdPrivonix client = Connect(server, "ana");
            int errorCount;
            object ownerData = "";
            object parameters = "";

            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", new object[] { 1 }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            client.AS_Execute("Clientes", "DELETE FROM T", ref parameters, ref ownerData);
            Assert.Equal("DELETE FROM T", parameters);
            client.Dispose();
        }

        [Fact]
        public void ApplicationCallsReachTheServer()
        {
            KFdPrivonix client = Connect(server, "ana");
            object dataOut;
            string error;

            Assert.Equal(2, client.Generic(new object[] { "g", 1 }, out dataOut));
            Assert.Equal(new object[] { "g", 1 }, (object[])dataOut);
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            client.ActualizarSalidas("P01");
            client.BuscarPathProgramaArreglo(new object[] { "prog" }, "params", "tipo", "cod", out dataOut);
            Assert.Equal(new object[] { "prog", "params", "tipo", "cod" }, (object[])dataOut);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            client.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
            client.Dispose();
        }

        [Fact]
        public void DisposeReleasesTheChannel()
        {
            KFdPrivonix client = Connect(server, "ana");
            client.Dispose();
            // After Dispose, any further call is expected to raise COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        /// <summary>
        /// An object[] passing through AS_GetRecords as it is, is the read test's case.
        /// </summary>
        [Fact]
        public void ArgumentsAreShapedForTheContract()
        {
            KFdPrivonix client = Connect(server, "ana");
            int recsOut;
            object ownerData = "";
            object dataOut;
            // DBNull as Params is expected to reach the server as {""}, and the ref argument is
            // expected to come back as the empty string.
            object parameters = DBNull.Value;
            Assert.Equal(new object[] { "" }, (object[])client.AS_GetRecords("P", 0, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("", parameters);
            parameters = 5;
            // A scalar is expected to be wrapped into a one-item array: 5 becomes {5}.
            Assert.Equal(new object[] { 5 }, (object[])client.AS_GetRecords("P", 0, out recsOut, 0, "", ref parameters, ref ownerData));

            Assert.Equal(new object[] { "" }, (object[])client.AS_DataRequest("P", DBNull.Value));
            client.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "" }, (object[])dataOut);

            // The two calls are expected to fail differently on a non-array argument:
            // AS_DataRequest with InvalidCastException, BuscarPathProgramaArreglo with
            // COMException.
            Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("P", "not an array"));
            Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("not an array", "", "", "", out dataOut));
            client.Dispose();
        }

        [Fact]
        public void AServerFaultBecomesCOMExceptionWithTheServerText()
        {
            KFdPrivonix client = new KFdPrivonix();
            client.Set_Appserver("localhost", server.Port);
            COMException ex = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Contains("not logged in", ex.Message);
            client.Dispose();
        }
    }

    /// <summary>
    /// Each test here kills and restarts its own stand-in, so the client's session is lost.
    /// </summary>
    public class ReconnectTests
    {
        /// <summary>
        /// The inactivity message is expected to end each COMException raised for a lost session on
        /// calls that are not retried.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void AS_GetRecordsReconnectsReplaysTheLoginAndRetries()
        {
            using (StandInServer server = new StandInServer())
            {
                KFdPrivonix client = KFdPrivonixTests.Connect(server, "ana");
                // Restart kills the process and starts a new one on the same port. The client's
                // channel and its server-side login are both gone.
                server.Restart();

                int recsOut;
                object parameters = new object[] { "a" };
                object ownerData = "";
                // The read is expected to return the same value as before the restart, after the
                // client reconnects and replays the login.
                Assert.Equal(new object[] { "a" }, (object[])client.AS_GetRecords("P", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                client.Dispose();
            }
        }

        /// <summary>
        /// The server may have run a write before the failure, so it is reported, not sent again;
        /// the session is rebuilt for the next call.
        /// </summary>
        [Fact]
        public void WritesAreNotSentAgainAfterALostSession()
        {
            using (StandInServer server = new StandInServer())
            {
                KFdPrivonix client = KFdPrivonixTests.Connect(server, "ana");
                server.Restart();

                object dataOut;
                string error;
                // The first write after the restart is expected to fail with the inactivity
                // message. The next one is expected to succeed, returning 1, the input length, on
                // the rebuilt session.
                COMException ex = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.EndsWith(Inactivity, ex.Message);
                Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

                server.Restart();
                int errorCount;
                object ownerData = "";
                // AS_ApplyUpdates is expected to be reported the same way, not resent.
                ex = Assert.Throws<COMException>(() => client.AS_ApplyUpdates("P", new object[] { 1 }, -1, out errorCount, ref ownerData));
                Assert.EndsWith(Inactivity, ex.Message);
                client.Dispose();
            }
        }

        [Fact]
        public void AS_GetProviderNamesReportsATimeoutWithTheInactivityMessage()
        {
            using (StandInServer server = new StandInServer())
            {
                KFdPrivonix client = KFdPrivonixTests.Connect(server, "ana");
                server.Restart();

                // AS_GetProviderNames is expected to raise the inactivity message after the
                // restart rather than return names.
                COMException ex = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
                Assert.EndsWith(Inactivity, ex.Message);
            }
        }

        [Fact]
        public void ARejectedReplayedLoginRaisesTheServerError()
        {
            using (StandInServer server = new StandInServer())
            {
                // The login with an empty user was refused and Connect ignored that. When the
                // session is rebuilt after the restart, the replayed empty login is expected to
                // turn the server's error text into the COMException message.
                KFdPrivonix client = KFdPrivonixTests.Connect(server, "");
                server.Restart();

                object dataOut;
                string error;
                COMException ex = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Contains("user is missing", ex.Message);
            }
        }
    }
}
