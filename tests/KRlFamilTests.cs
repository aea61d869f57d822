/*
 * Each test gets a fresh KRlFamil client and a KRlFamilService host started in-process on a free
 * loopback port, serving the providers Empleados and Nomina; Dispose disposes the client and
 * aborts the host. Most tests first call Connect, which points the client at the host and logs in,
 * because the server refuses calls from a session that has not logged in. The assertions check the
 * values the server echoes back, how arguments such as DBNull.Value, null and scalars are
 * converted on the way, and how server faults, dropped sessions and a disposed client reach the
 * caller.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KRlFamilBD;
using Xunit;

public class KRlFamilTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so the port is already chosen when Start
    /// is called with it.
    /// </summary>
    private readonly int port = FreePort();
    private ServiceHost host;
    private readonly KRlFamil krl = new KRlFamil();

    public KRlFamilTests()
    {
        host = KRlFamilService.Start(port, "Empleados", "Nomina");
    }

    public void Dispose()
    {
        krl.Dispose();
        host.Abort();
    }

    /// <summary>
    /// Binding to port 0 makes the operating system pick an unused port; its number is read from
    /// the bound endpoint and the listener is released so the host can take that port.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }

    private int Login(string user, out object dataOut, out string error)
    {
        // The server reads only the first value as the user, so the second value has no effect on
        // the result.
        return krl.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    private void Connect(string user = "ana")
    {
        krl.Set_Appserver("127.0.0.1", port.ToString());
        object dataOut;
        string error;
        Assert.Equal(0, Login(user, out dataOut, out error));
    }

    /// <summary>
    /// Aborting drops every open session, and the new host keeps per-session state, so the client's
    /// next call finds a session that has not logged in.
    /// </summary>
    private void RestartServer()
    {
        host.Abort();
        host = KRlFamilService.Start(port, "Empleados", "Nomina");
    }

    [Fact]
    public void SetAppserverReachesTheServerWhichRefusesCallsBeforeLogin()
    {
        krl.Set_Appserver("127.0.0.1", port.ToString());
        // The server's fault text is expected to come through as the COMException message.
        var e = Assert.Throws<COMException>(() => krl.BuscarFechaServidor());
        Assert.Equal("This session has not logged in", e.Message);

        // The private field com holds the channel from the first Set_Appserver; the second call is
        // expected to close it.
        var first = (ICommunicationObject)typeof(KRlFamil).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(krl);
        krl.Set_Appserver("127.0.0.1", port.ToString());
        Assert.Equal(CommunicationState.Closed, first.State);
    }

    [Fact]
    public void CallBeforeSetAppserverIsComException()
    {
        Assert.Throws<COMException>(() => krl.AS_GetProviderNames());
    }

    [Fact]
    public void ProgramLoginReturnsTheServersAnswerOrItsRefusal()
    {
        krl.Set_Appserver("127.0.0.1", port.ToString());
        object dataOut;
        string error;
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("User missing: the first value of the login is the user", error);
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal("ana", ((object[])dataOut)[0]);
        Assert.IsType<DateTime>(((object[])dataOut)[1]);
    }

    [Fact]
    public void AppServerCallsReachTheProvider()
    {
        Connect();
        Assert.Equal("Empleados,Nomina", krl.AS_GetProviderNames());

        int recsOut;
        object parameters = new object[] { 1, "x" }, owner = null;
        var records = krl.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref owner);
        // Trace: ProviderName, Count and Options come first, the null CommandText arrives as "",
        // the Params array is flattened to 1 and "x", and the null OwnerData is last, giving seven
        // values, which are also counted in recsOut.
        Assert.Equal(new object[] { "Empleados", -1, 0, "", 1, "x", null }, records);
        Assert.Equal(7, recsOut);
        Assert.Equal("", parameters);

        int errorCount;
        // The server returns null here, and the client is expected to hand it back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, krl.AS_ApplyUpdates("Empleados", "delta", 0, out errorCount, ref owner));
        Assert.Equal(0, errorCount);
        // DBNull.Value is expected to reach the server as an array holding one empty string, so it
        // shows up as "" after the provider name.
        Assert.Equal(new object[] { "Nomina", "" }, krl.AS_DataRequest("Nomina", DBNull.Value));
        Assert.Equal(new object[] { "Nomina", 1, "a" }, krl.AS_DataRequest("Nomina", new object[] { 1, "a" }));
        owner = "o";
        Assert.Equal(new object[] { "Nomina", "o" }, krl.AS_GetParams("Nomina", ref owner));
        Assert.Equal(new object[] { "Nomina", "fila", 2, "o" }, krl.AS_RowRequest("Nomina", "fila", 2, ref owner));
        parameters = 5;
        krl.AS_Execute("Nomina", "UPDATE", ref parameters, ref owner);
        Assert.Equal(new object[] { "Nomina", "UPDATE", 5, "o" }, parameters);
    }

    [Fact]
    public void GetRecordsSendsNullAndScalarParamsAsOneElementArray()
    {
        Connect();
        int recsOut;
        object parameters = DBNull.Value, owner = null;
        Assert.Equal(new object[] { "Nomina", 0, 0, "q", "", null }, krl.AS_GetRecords("Nomina", 0, out recsOut, 0, "q", ref parameters, ref owner));
        parameters = 9;
        Assert.Equal(new object[] { "Nomina", 0, 0, "q", 9, null }, krl.AS_GetRecords("Nomina", 0, out recsOut, 0, "q", ref parameters, ref owner));
    }

    [Fact]
    public void ProgramCallsReturnTheServersResults()
    {
        Connect();
        object dataOut;
        string error;
        // The same conversion applies here: DBNull.Value arrives as one "" value, so the count is
        // 1.
        Assert.Equal(1, krl.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
        Assert.Equal(2, krl.Generic(new object[] { "a", 1 }, out dataOut));
        Assert.Equal(new object[] { "a", 1 }, dataOut);
        // Client and server share the machine's clock, so a difference under a minute is enough to
        // check.
        Assert.True(Math.Abs((krl.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);

        krl.ActualizarSalidas("KRL001");
        // Void calls return nothing to the client, so the test reads the server's static
        // LastReceived, which it can do only because the host runs in this process.
        Assert.Equal(new object[] { "KRL001" }, KRlFamilService.LastReceived);
        krl.AsignaEmpresa(new object[] { "E1", 3 });
        Assert.Equal(new object[] { "E1", 3 }, KRlFamilService.LastReceived);

        krl.BuscarPathProgramaArreglo(new object[] { "p1" }, "s", "T", "U", out dataOut);
        Assert.Equal(new object[] { "p1", "s", "T", "U" }, dataOut);
        Assert.Equal(3, krl.GenerarRMT(new object[] { 1, 2, 3 }));
        Assert.Equal(1, krl.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "SELECT 1" }, dataOut);
        Assert.Equal("", error);
        Assert.Equal(2, krl.DiviPol(new object[] { "05", "001" }, out dataOut, out error));
        Assert.Equal(new object[] { "05", "001" }, dataOut);
    }

    [Fact]
    public void NonArrayDataRequestEscapesAsInvalidCast()
    {
        Connect();
        // A string where the call expects an array is expected to surface as InvalidCastException,
        // not as a COMException.
        Assert.Throws<InvalidCastException>(() => krl.AS_DataRequest("Nomina", "dato"));
    }

    [Fact]
    public void ServerFaultIsComExceptionWithItsText()
    {
        Connect();
        object owner = null;
        // Ventas is not among the served providers, so the server faults and its text becomes the
        // message.
        var e = Assert.Throws<COMException>(() => krl.AS_GetParams("Ventas", ref owner));
        Assert.Equal("Provider not served: Ventas", e.Message);
    }

    [Fact]
    public void DroppedSessionIsRebuiltWithTheLastLoginAndRetried()
    {
        // After the restart, the test expects the client to open a new session, repeat the last
        // login as luis and retry the call, which then succeeds.
        Connect("luis");
        RestartServer();
        int recsOut;
        object parameters = "p", owner = null;
        Assert.Equal(new object[] { "Empleados", 1, 0, "", "p", null }, krl.AS_GetRecords("Empleados", 1, out recsOut, 0, "", ref parameters, ref owner));
    }

    [Fact]
    public void RefusedReplayedLoginIsComExceptionWithItsText()
    {
        krl.Set_Appserver("127.0.0.1", port.ToString());
        object dataOut;
        string error;
        // The refused login is the last one attempted; when the client replays it after the
        // restart, the test expects its refusal text as the message.
        Assert.Equal(1, Login("", out dataOut, out error));
        RestartServer();
        int recsOut;
        object parameters = "p", owner = null;
        var e = Assert.Throws<COMException>(() => krl.AS_GetRecords("Empleados", 1, out recsOut, 0, "", ref parameters, ref owner));
        Assert.Equal(error, e.Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Connect();
        // After Dispose, calls are expected to fail as a COMException whose message names
        // ObjectDisposedException.
        krl.Dispose();
        var e = Assert.Throws<COMException>(() => krl.BuscarFechaServidor());
        Assert.Contains("ObjectDisposedException", e.Message);
    }
}
