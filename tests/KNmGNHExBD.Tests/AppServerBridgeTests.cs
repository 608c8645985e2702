using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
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
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = Server.Host(port);
        host.Open();
        bridge.Set_Appserver("localhost:" + port, "KNmGNHExWCF");
    }

    public void Dispose()
    {
        host.Abort();
    }

    int Login(string user, out object dataOut, out string error)
    {
        return bridge.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    [Fact]
    public void LoginReturnsTheUserAndRefusesAnEmptyOne()
    {
        object dataOut;
        string error;
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("Usuario no valido", error);
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
    }
}
