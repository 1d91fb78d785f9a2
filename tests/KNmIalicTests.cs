/*
 * Drives KNmIalic end to end against a DataService hosted in this process. Since xUnit builds the
 * class anew for every test, each test starts with empty server sessions and a client already
 * logged in as ana. The tests fix how the client's answers follow the service's: payloads are
 * echoed behind user and company, provider rows are kept in order, and faults surface as
 * COMException carrying the server text. They also cover what a closed or restarted host yields.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmIalicBD;
using KNmIalicWCF;
using Xunit;

// ActualizarSalidas is read from the console, which all tests share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmIalicBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in server on a free localhost port and connects a KNmIalic to it
    /// as the COM caller would.
    /// </summary>
    public class KNmIalicTests : IDisposable
    {
        private int port;
        private ServiceHost host;
        private KNmIalic client;

        public KNmIalicTests()
        {
            // Port 0 lets the OS pick a free loopback port. The listener is stopped only to
            // release that number for DataService.Open.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = DataService.Open(this.port);
            // This client never calls AsignaEmpresa, so company stays null unless a test assigns
            // one, as the null slots in later expected arrays show.
            this.client = this.Connect("ana");
        }

        public void Dispose()
        {
            this.host.Close();
        }

        private KNmIalic Connect(string user)
        {
            KNmIalic connected = new KNmIalic();
            connected.Set_Appserver("localhost", this.port.ToString());
            object dataOut;
            string error;
            // A login answering anything but 0 fails the test here instead of at a later call.
            Assert.Equal(0, connected.ProgramLogin(new object[] { user }, out dataOut, out error));
            return connected;
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Assert.NotEqual(default(DateTime), this.client.BuscarFechaServidor());
            this.client.Dispose();
            COMException closed = Assert.Throws<COMException>(() => this.client.BuscarFechaServidor());
            // A call on a disposed client surfaces as a COMException whose message names the inner
            // exception type.
            Assert.Contains(typeof(ObjectDisposedException).FullName, closed.Message);
        }

        [Fact]
        public void ProgramLoginAnswersTheUser()
        {
            KNmIalic other = new KNmIalic();
            other.Set_Appserver("localhost", this.port.ToString());
            object dataOut;
            string error;
            // Only the first element is taken as the login, so dataOut holds just luis.
            Assert.Equal(0, other.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis" }, dataOut);
        }

        [Fact]
        public void AsignaEmpresaSetsTheCompanyThatGenericAnswers()
        {
            this.client.AsignaEmpresa(new object[] { "ACME" });
            object dataOut;
            // Generic answers the count sent, 2, and echoes the elements behind the session's user
            // and company.
            Assert.Equal(2, this.client.Generic(new object[] { "SELECT", 7 }, out dataOut));
            Assert.Equal(new object[] { "ana", "ACME", "SELECT", 7 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServerClock()
        {
            // The service shares this process's clock; a minute either way absorbs the call's
            // delay.
            Assert.InRange(this.client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(written);
            try
            {
                this.client.ActualizarSalidas("PRG042");
            }
            finally
            {
                // Restoring Console.Out in finally keeps later tests on the real console even if
                // the call throws.
                Console.SetOut(console);
            }
            Assert.Contains("PRG042", written.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersWhatItSent()
        {
            this.client.AsignaEmpresa(new object[] { "ACME" });
            object dataOut;
            this.client.BuscarPathProgramaArreglo(new object[] { "PRG1", "PRG2" }, "p", "A", "ana", out dataOut);
            // The answer is user and company, then the array's items, then the three strings in
            // parameter order.
            Assert.Equal(new object[] { "ana", "ACME", "PRG1", "PRG2", "p", "A", "ana" }, dataOut);
        }

        [Fact]
        public void GenerarRMTAnswersTheCount()
        {
            Assert.Equal(3, this.client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLProcesarAndProgresoAnswerWhatTheySent()
        {
            this.client.AsignaEmpresa(new object[] { "ACME" });
            object dataOut;
            string error;
            // Procesar and Progreso answer exactly as EjecutarSQL does: the count sent, and the
            // echo behind user and company.
            Assert.Equal(1, this.client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "ACME", "SELECT 1" }, dataOut);
            Assert.Equal(2, this.client.Procesar(new object[] { "P", 5 }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "ACME", "P", 5 }, dataOut);
            Assert.Equal(1, this.client.Progreso(new object[] { 40 }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "ACME", 40 }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderRowsAreWrittenAndReadBack()
        {
            int errorCount;
            object ownerData = "";
            // The service returns null here and the client hands back DBNull.Value. Duplicates are
            // kept in the order sent.
            Assert.Equal(DBNull.Value, this.client.AS_ApplyUpdates("Clientes", new object[] { "uno", "dos", "uno" }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            int recsOut;
            object parameters = DBNull.Value;
            // A count of -1 asks for every row, so recsOut is 3; a count of 2 below takes the
            // first two.
            Assert.Equal(new object[] { "uno", "dos", "uno" }, this.client.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(3, recsOut);
            parameters = new object[] { 1 };
            Assert.Equal(new object[] { "uno", "dos" }, this.client.AS_GetRecords("Clientes", 2, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // The ref Params comes back as an empty string, not the array that was sent.
            Assert.Equal("", parameters);
            // Every stored row equal to uno is returned, so both copies come back.
            Assert.Equal(new object[] { "uno", "uno" }, this.client.AS_RowRequest("Clientes", "uno", 0, ref ownerData));
            // AS_GetParams answers the provider's row count. AS_GetProviderNames answers the names
            // joined by commas, here only Clientes.
            Assert.Equal(3, this.client.AS_GetParams("Clientes", ref ownerData));
            Assert.Equal("Clientes", this.client.AS_GetProviderNames());
        }

        [Fact]
        public void ProviderCommandsRunOnTheServer()
        {
            int errorCount;
            object ownerData = "";
            // A non-array Delta is stored as one row. This write also creates the provider,
            // without which AS_DataRequest would fault as unknown.
            this.client.AS_ApplyUpdates("Clientes", "uno", 0, out errorCount, ref ownerData);
            Assert.Equal(new object[] { "a", 1 }, this.client.AS_DataRequest("Clientes", new object[] { "a", 1 }));
            object parameters = "";
            this.client.AS_Execute("Clientes", "DELETE", ref parameters, ref ownerData);
            // DELETE clears the provider's rows, so the count read back is 0.
            Assert.Equal(0, this.client.AS_GetParams("Clientes", ref ownerData));
        }

        [Fact]
        public void ReconnectRetriesProgresoButNotWritesThatTimedOut()
        {
            KNmIalic updating = this.Connect("luis");
            KNmIalic executing = this.Connect("eva");
            this.host.Close();
            // Reopening on the same port drops every session's state, though all three clients had
            // logged in.
            this.host = DataService.Open(this.port);
            object dataOut;
            string error;
            Assert.Equal(1, this.client.Progreso(new object[] { 40 }, out dataOut, out error));
            // The echo carries ana, so the client logged in again on the new session. Company is
            // null because none was ever assigned.
            Assert.Equal(new object[] { "ana", null, 40 }, dataOut);
            // Under Mono the first call after the restart times out; a write is not sent again.
            int errorCount;
            object ownerData = "";
            // Unlike Progreso above, both calls end in a COMException asking the user to log in
            // again.
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => updating.AS_ApplyUpdates("Clientes", "uno", 0, out errorCount, ref ownerData)).Message);
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => executing.EjecutarSQL(new object[] { "DELETE" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void RefusedLoginAnswersOneWithTheServerText()
        {
            object dataOut;
            string error;
            Assert.Equal(1, this.client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            // The server's refusal text reaches the caller unchanged.
            Assert.Equal("User is empty", error);
        }

        [Fact]
        public void ServerFaultsBecomeCOMExceptionsWithTheirMessage()
        {
            object ownerData = "";
            // The fault text becomes the whole COMException message.
            Assert.Equal("Unknown provider Nadie", Assert.Throws<COMException>(() => this.client.AS_GetParams("Nadie", ref ownerData)).Message);
            KNmIalic notLoggedIn = new KNmIalic();
            notLoggedIn.Set_Appserver("localhost", this.port.ToString());
            object dataOut;
            // This client reaches the server, but its session has no user, so the first call
            // faults.
            Assert.Equal("No login in this session", Assert.Throws<COMException>(() => notLoggedIn.Generic(new object[] { 1 }, out dataOut)).Message);
        }

        [Fact]
        public void StoppedServerExpiresTheSession()
        {
            KNmIalic other = this.Connect("luis");
            this.host.Close();
            object dataOut;
            string error;
            // With the host closed and not reopened, Generic throws with the expiry text at the
            // end of its message.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => this.client.Generic(new object[] { 1 }, out dataOut)).Message);
            // Procesar on the same dead server does not throw. It answers 0, sets dataOut to the
            // integer 0 and fills error.
            Assert.Equal(0, other.Procesar(new object[] { 1 }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DBNullPayloadsAreSentAsOneEmptyString()
        {
            object dataOut;
            // A DBNull payload goes out as one empty string, so the count is 1 and the echo ends
            // in "".
            Assert.Equal(1, this.client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", null, "" }, dataOut);
            int errorCount;
            object ownerData = "";
            this.client.AS_ApplyUpdates("Clientes", "uno", 0, out errorCount, ref ownerData);
            // AS_DataRequest converts a DBNull payload the same way.
            Assert.Equal(new object[] { "" }, this.client.AS_DataRequest("Clientes", DBNull.Value));
        }

        [Fact]
        public void ProgramLoginRefusesAPayloadThatIsNotAnArray()
        {
            object dataOut;
            string error;
            // A plain string where an object[] belongs is refused, unlike DBNull.
            Assert.Throws<COMException>(() => this.client.ProgramLogin("ana", out dataOut, out error));
        }
    }
}
