/*
 * Tests AppServerBridge against a KNmGNHExWCF Server hosted in-process on a free loopback port,
 * calling the bridge as the Delphi client does. xUnit builds a new instance for each test, so each
 * test gets its own host and bridge from the constructor, and its host is aborted in Dispose. The
 * Server keeps records and parameters in static dictionaries that every host in the process
 * shares, so each test uses its own provider or company name to keep its data apart. The helpers
 * log in, apply UTF-8 text as a delta and read records back as text. RestartServer makes the
 * bridge lose its session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmGNHExBD;
using KNmGNHExWCF;
using Xunit;

//Cada prueba llama al puente como el cliente Delphi, contra el servidor sustituto servido en localhost
public class AppServerBridgeTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly AppServerBridge bridge = new AppServerBridge();

    public AppServerBridgeTests()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped before use so that the
        // service host can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = Server.Host(port);
        host.Open();
        // The service name must match the "/KNmGNHExWCF" path that Server.Host puts in the
        // endpoint address.
        bridge.Set_Appserver("localhost:" + port, "KNmGNHExWCF");
    }

    public void Dispose()
    {
        host.Abort();
    }

    int Login(string user, out object dataOut, out string error)
    {
        // Only the first element, the user, is read by Server.ProgramLogin, so the password text
        // has no effect.
        return bridge.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    void Login(string user)
    {
        object dataOut;
        string error;
        Login(user, out dataOut, out error);
    }

    void Apply(string provider, string text)
    {
        int errors;
        object owner = null;
        bridge.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(text), 0, out errors, ref owner);
    }

    string Records(string provider, int count, out int recsOut)
    {
        object parameters = DBNull.Value, owner = null;
        var r = bridge.AS_GetRecords(provider, count, out recsOut, 0, null, ref parameters, ref owner);
        // Params goes in as DBNull.Value, and the test expects the bridge to hand it back as an
        // empty string.
        Assert.Equal("", parameters);
        return Encoding.UTF8.GetString((byte[])r);
    }

    //Cierra el servidor y lo abre de nuevo en el mismo puerto: la sesion del puente se pierde
    void RestartServer()
    {
        // The Server's static store outlives the host, so records applied before a restart are
        // still there. Only the per-session login and company are lost.
        host.Close();
        host = Server.Host(port);
        host.Open();
    }

    [Fact]
    public void LoginReturnsTheUserAndRefusesAnEmptyOne()
    {
        object dataOut;
        string error;
        // An empty user gives code 1 and the server's message instead of a session.
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("Usuario no valido", error);
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
    }

    [Fact]
    public void GetRecordsGivesTheFirstCountRecords()
    {
        Login("ana");
        Apply("READ", "a");
        Apply("READ", "b");
        int recsOut;
        // A count of -1 takes every record in the order applied, and the Server joins their bytes,
        // so "a" then "b" gives "ab". A count of 1 gives only "a".
        Assert.Equal("ab", Records("READ", -1, out recsOut));
        Assert.Equal(2, recsOut);
        Assert.Equal("a", Records("READ", 1, out recsOut));
        Assert.Equal(1, recsOut);
    }

    [Fact]
    public void ApplyUpdatesGivesDBNullForANullAnswer()
    {
        Login("ana");
        int errors = -1;
        object owner = null;
        // Server.AS_ApplyUpdates returns null, and the bridge is expected to turn that into
        // DBNull.Value.
        Assert.Same(DBNull.Value, bridge.AS_ApplyUpdates("APPLY", new byte[] { 1 }, 0, out errors, ref owner));
        Assert.Equal(0, errors);
    }

    [Fact]
    public void ProviderNamesAndParamsComeFromTheServer()
    {
        Login("ana");
        // Company NAMES keeps providers applied by other tests under other companies out of the
        // provider-name list, so only "P1" comes back.
        bridge.AsignaEmpresa(new object[] { "NAMES" });
        Apply("P1", "x");
        object parameters = "p", owner = null;
        // AS_Execute stores Params under the (company, provider) key, which AS_GetParams then
        // reads.
        bridge.AS_Execute("P1", "update", ref parameters, ref owner);
        Assert.Equal("P1", bridge.AS_GetProviderNames());
        Assert.Equal("p", bridge.AS_GetParams("P1", ref owner));
    }

    [Fact]
    public void DataAndRowRequests()
    {
        Login("ana");
        Assert.Equal("a,b", bridge.AS_DataRequest("DATA", new object[] { "a", "b" }));
        // DBNull.Value as data is expected to reach the Server as something that joins to an empty
        // string.
        Assert.Equal("", bridge.AS_DataRequest("DATA", DBNull.Value));
        object owner = null;
        Assert.Equal("row", bridge.AS_RowRequest("DATA", "row", 3, ref owner));
        // The Server writes RequestType into OwnerData, so owner comes back as 3.
        Assert.Equal(3, owner);
    }

    [Fact]
    public void ExecuteWithoutCommandGivesTheServerMessage()
    {
        Login("ana");
        object parameters = "p", owner = null;
        var e = Assert.Throws<COMException>(() => bridge.AS_Execute("EXEC", "", ref parameters, ref owner));
        // The FaultException text from Require is expected as the COMException message.
        Assert.Equal("CommandText is empty", e.Message);
    }

    [Fact]
    public void GenericReversesTheData()
    {
        Login("ana");
        object dataOut;
        Assert.Equal(2, bridge.Generic(new object[] { 1, "b" }, out dataOut));
        Assert.Equal(new object[] { "b", 1 }, (object[])dataOut);
        // DBNull.Value as data is expected to arrive as a one-element array holding an empty
        // string, so the count is 1 and the reversed array is {""}.
        Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void ServerDateIsNow()
    {
        Login("ana");
        // The server and the test read the same clock, and 30 seconds either way leaves room for
        // the round trip.
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddSeconds(-30), DateTime.Now.AddSeconds(30));
    }

    [Fact]
    public void ActualizarSalidasRefusesAnEmptyCode()
    {
        Login("ana");
        bridge.ActualizarSalidas("PRG01");
        Assert.Throws<COMException>(() => bridge.ActualizarSalidas(""));
    }

    [Fact]
    public void BuscarPathProgramaArregloGivesOnePathEach()
    {
        Login("ana");
        object dataOut;
        bridge.BuscarPathProgramaArreglo(new object[] { "a", "b" }, "", "U", "ana", out dataOut);
        Assert.Equal(new object[] { "a.exe", "b.exe" }, (object[])dataOut);
    }

    [Fact]
    public void GenerarRMTGivesTheServerCount()
    {
        Login("ana");
        Assert.Equal(3, bridge.GenerarRMT(new object[] { "r", 1, 2 }));
    }

    [Fact]
    public void AsignaEmpresaSeparatesTheRecords()
    {
        Login("ana");
        // Before AsignaEmpresa the company is empty, so "a" is stored under ("", COMPANY) and "b"
        // under (E2, COMPANY). Reading records afterwards sees only "b".
        Apply("COMPANY", "a");
        bridge.AsignaEmpresa(new object[] { "E2" });
        Apply("COMPANY", "b");
        int recsOut;
        Assert.Equal("b", Records("COMPANY", -1, out recsOut));
    }

    [Fact]
    public void EjecutarSQLReturnsTheDataOrTheError()
    {
        Login("ana");
        object dataOut;
        string error;
        Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Sentencia vacia", error);
    }

    [Fact]
    public void LostSessionIsLoggedInAgain()
    {
        Login("ana");
        Apply("RECONNECT", "a");
        // After each restart the bridge is expected to log in again as "ana" and repeat the call.
        // Both the records read and EjecutarSQL succeed.
        RestartServer();
        int recsOut;
        Assert.Equal("a", Records("RECONNECT", -1, out recsOut));
        RestartServer();
        object dataOut;
        string error;
        Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
    }

    [Fact]
    public void LostSessionWithAFailedLoginGivesTheLoginError()
    {
        // The failed login is what the bridge repeats after the restart, so its error text is
        // expected as the exception message.
        Login("");
        RestartServer();
        int recsOut;
        var e = Assert.Throws<COMException>(() => Records("RECONNECT", -1, out recsOut));
        Assert.Equal("Usuario no valido", e.Message);
    }

    [Fact]
    public void LostServerOnACallThatDoesNotRetry()
    {
        object dataOut;
        string error;
        Login("ana");
        var other = new AppServerBridge();
        other.Set_Appserver("localhost:" + port, "KNmGNHExWCF");
        other.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
        // With the host closed, the first bridge's Generic call is expected to fail with a message
        // that starts with a System exception type name and ends with the inactivity text.
        host.Close();
        var e = Assert.Throws<COMException>(() => bridge.Generic(new object[] { 1 }, out dataOut));
        Assert.StartsWith("System.", e.Message);
        Assert.EndsWith("ExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        // The second bridge's login is expected to return 0 while still filling in error.
        Assert.Equal(0, other.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void DisposeClosesTheSession()
    {
        Login("ana");
        bridge.Dispose();
        // After Dispose, any call on the bridge is expected to throw COMException.
        Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
    }
}
