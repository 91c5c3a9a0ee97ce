using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPrvigBD;
using Xunit;

// Each test hosts the stand-in app server (stubs/AppServer) on a free loopback port and reaches it
// through the real KNmPrvig, as the COM client does. The server's console lines are kept in log.
public class KNmPrvigTests : IDisposable
{
    /// <summary>
    /// Tail of the message a COMException carries when a call is not retried after a drop; some
    /// checks also require two spaces in front of it.
    /// </summary>
    const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

    readonly StringWriter log = new StringWriter();
    readonly KNmPrvig server = new KNmPrvig();
    readonly int port;
    ServiceHost host;

    public KNmPrvigTests()
    {
        // The host writes its call lines from WCF threads, so the redirected writer is
        // synchronized.
        Console.SetOut(TextWriter.Synchronized(log));
        // Port 0 lets the system pick a free port, which is read back and released for the host to
        // bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServer.KNmPrvigWCF.Open(port);
    }

    public void Dispose()
    {
        host.Close();
    }

    int LogIn(string user, out object dataOut, out string error)
    {
        // Points KNmPrvig at this test's host before every login.
        server.Set_Appserver("localhost", port.ToString());
        return server.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error);
    }

    void LogIn()
    {
        object dataOut;
        string error;
        Assert.Equal(0, LogIn("ana", out dataOut, out error));
    }

    // The app server goes away, dropping the session, and comes back on the same port.
    void Drop()
    {
        host.Close();
        // The new host has new sessions with no user, so only a fresh login lets calls through.
        host = AppServer.KNmPrvigWCF.Open(port);
    }

    [Fact]
    public void ProgramLoginConnectsAndLogsIn()
    {
        object dataOut;
        string error;
        Assert.Equal(0, LogIn("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana", "secreto" }, (object[])dataOut);

        Assert.Equal(1, LogIn("", out dataOut, out error));
        Assert.Equal("Usuario vacío: ingreso rechazado", error);
    }

    [Fact]
    public void MidasProviderCallsReachTheServerAsKNmPrvigShapesThem()
    {
        LogIn();
        int recsOut;
        object parameters = DBNull.Value, ownerData = null;
        var records = (object[])server.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Assert.Equal(new object[] { "Empleados", "", new object[] { "" } }, records);
        // The ref Params comes back to the caller as "".
        Assert.Equal("", parameters);
        parameters = 7;
        // A scalar Params such as 7 arrives wrapped as {7}, the third element of the answer.
        records = (object[])server.AS_GetRecords("Empleados", -1, out recsOut, 0, "select", ref parameters, ref ownerData);
        Assert.Equal(new object[] { 7 }, records[2]);

        int errorCount;
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", "delta", 0, out errorCount, ref ownerData));
        Assert.Equal(new object[] { "" }, server.AS_DataRequest("Cargos", DBNull.Value));
        Assert.Equal("Empleados,Cargos", server.AS_GetProviderNames());
        Assert.Equal("Cargos", server.AS_GetParams("Cargos", ref ownerData));
        Assert.Equal(new object[] { new object[] { 3 }, 2 }, server.AS_RowRequest("Cargos", new object[] { 3 }, 2, ref ownerData));

        parameters = "p";
        server.AS_Execute("Cargos", "delete", ref parameters, ref ownerData);
        Assert.Equal("p", parameters);
        Assert.Equal("delete", ownerData);
    }

    [Fact]
    public void ServiceCallsReachTheServerAndHandBackItsAnswer()
    {
        LogIn();
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

        object dataOut;
        // A DBNull input arrives as {""}, so the returned length is 1.
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);

        string error;
        Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);

        server.BuscarPathProgramaArreglo(new object[] { "NM" }, "params", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "NM", "params", "A", "ana" }, (object[])dataOut);

        // GenerarRMT returns the array's length: two elements give 2.
        Assert.Equal(2, server.GenerarRMT(new object[] { "rmt", 5 }));

        server.AsignaEmpresa(new object[] { "EMP01" });
        server.ActualizarSalidas("NM001");
        // AsignaEmpresa passes its array as a single argument, so the logged line shows it nested
        // in two brackets.
        Assert.Contains("AsignaEmpresa [[EMP01]]", log.ToString());
        Assert.Contains("ActualizarSalidas [NM001]", log.ToString());
    }

    // The new server answers only a session that has logged in, so each success below shows that
    // InicializaServer rebuilt the channel and replayed the last login.
    [Fact]
    public void RetryingCallsReconnectAndLogInAgainAfterADrop()
    {
        LogIn();
        Drop();
        int recsOut;
        object parameters = "", ownerData = null;
        Assert.Equal("Empleados", ((object[])server.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parameters, ref ownerData))[0]);
    }

    [Fact]
    public void CallsThatDoNotRetryReportTheDrop()
    {
        LogIn();
        Drop();
        // BuscarFechaServidor is not retried, so the drop reaches the caller.
        Assert.EndsWith("  " + Inactividad, Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);

        LogIn();
        Drop();
        object parameters = "", ownerData = null;
        // Only the exception type is checked for AS_Execute.
        Assert.Throws<COMException>(() => server.AS_Execute("Cargos", "delete", ref parameters, ref ownerData));

        // Under Mono a drop shows as a timeout. After a timeout the server may already have applied
        // the call, so updates and SQL are not sent again.
        LogIn();
        Drop();
        int errorCount;
        // Here the message only has to end with the text, without the two spaces.
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Cargos", "delta", 0, out errorCount, ref ownerData)).Message);
        LogIn();
        Drop();
        object dataOut;
        string error;
        Assert.EndsWith("  " + Inactividad, Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "update" }, out dataOut, out error)).Message);
        // The host logs every call it receives, so these names being absent shows neither call
        // reached any host.
        Assert.DoesNotContain("AS_ApplyUpdates", log.ToString());
        Assert.DoesNotContain("EjecutarSQL", log.ToString());
    }

    [Fact]
    public void FaultsAndErrorsReachTheCallerAsCOMException()
    {
        // With no Set_Appserver call, the failure surfaces as a COMException whose message starts
        // with the .NET exception's type name.
        Assert.StartsWith("System.NullReferenceException", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);

        server.Set_Appserver("localhost", port.ToString());
        object dataOut;
        Assert.Equal("Sesión sin ingreso: Generic exige ProgramLogin", Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out dataOut)).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        // Dispose on an instance that never connected must not throw.
        new KNmPrvig().Dispose();

        LogIn();
        server.Dispose();
        // After Dispose, a call fails with a COMException.
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }
}
