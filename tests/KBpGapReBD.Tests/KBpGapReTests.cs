using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KBpGapReBD;
using KBpGapReBD.ServiceReference;
using KBpGapReServer;
using Xunit;

// One class, so the tests run one at a time: the idle tests change the stand-in's idle limit.
public class KBpGapReTests : IDisposable
{
    const string Address = "localhost:8734", Name = "KBpGapReWCF";
    /// <summary>
    /// Static, so the host opens once when the class is first used and stays open for every test;
    /// no test closes it.
    /// </summary>
    static readonly ServiceHost Host = Program.Open(Address, Name);
    /// <summary>
    /// xUnit builds a new class instance for each test, so this list holds only the running test's
    /// clients.
    /// </summary>
    readonly List<KBpGapRe> servers = new List<KBpGapRe>();

    /// <summary>Joins a KBpGapRe to the stand-in as a caller does. Each is disposed after its test:
    /// Mono's host serves ten sessions at once, and the next one waits.</summary>
    KBpGapRe Join()
    {
        KBpGapRe server = new KBpGapRe();
        server.Set_Appserver(Address, Name);
        servers.Add(server);
        return server;
    }

    public void Dispose()
    {
        // Runs after each test; disposing frees the client's session on the host, as Join's
        // summary explains.
        servers.ForEach(server => server.Dispose());
    }

    KBpGapRe Connect()
    {
        KBpGapRe server = Join();
        object dataOut;
        string error;
        // Connect only returns once the login succeeds with 0; calls that need a session fault
        // otherwise.
        Assert.Equal(0, server.ProgramLogin(new object[] { "demo", "demo123" }, out dataOut, out error));
        return server;
    }

    /// <summary>Lets the session go idle past the stand-in's limit, so that its next call drops it.</summary>
    static void IdleOut(Action call)
    {
        // With a one-second limit, sleeping 1.5 seconds puts the next call past it: Touch compares
        // elapsed seconds using >, and 1.5 > 1 drops the session.
        KBpGapReService.IdleSeconds = 1;
        try
        {
            Thread.Sleep(1500);
            call();
        }
        finally
        {
            KBpGapReService.IdleSeconds = 600;
        }
    }

    [Fact]
    public void ProgramLoginAcceptsAUserAndRefusesAWrongPassword()
    {
        KBpGapRe server = Join();
        object dataOut;
        string error;
        // A wrong password gives 1 and the error text without opening a session, and the same
        // client can then log in.
        Assert.Equal(1, server.ProgramLogin(new object[] { "demo", "wrong" }, out dataOut, out error));
        Assert.Equal("Usuario o contraseña incorrectos", error);
        Assert.Equal(0, server.ProgramLogin(new object[] { "demo", "demo123" }, out dataOut, out error));
        Assert.Equal(new object[] { "demo" }, (object[])dataOut);
    }

    [Fact]
    public void DataProviderReadsBackWhatWasApplied()
    {
        KBpGapRe server = Connect();
        int errors, recs;
        object owner = null, parameters = DBNull.Value;
        server.AS_ApplyUpdates("clientes", "Ana;Luis", 0, out errors, ref owner);
        // AS_GetRecords hands back the Delta stored by AS_ApplyUpdates under the same provider
        // name; recs is 1 because data was found.
        Assert.Equal("Ana;Luis", server.AS_GetRecords("clientes", -1, out recs, 0, "", ref parameters, ref owner));
        Assert.Equal(1, recs);
        Assert.Equal("clientes", server.AS_GetProviderNames());
        // Expected shape is ProviderName/RequestType/Row=stored data, with 7 as the row and 2 as
        // the request type.
        Assert.Equal("clientes/2/7=Ana;Luis", server.AS_RowRequest("clientes", 7, 2, ref owner));
        Assert.Equal("clientes:a|1", server.AS_DataRequest("clientes", new object[] { "a", 1 }));
        // DBNull.Value as Data is expected to reach the service as an empty array, so nothing
        // follows the colon.
        Assert.Equal("clientes:", server.AS_DataRequest("clientes", DBNull.Value));
    }

    [Fact]
    public void DataProviderWrites()
    {
        KBpGapRe server = Connect();
        int errors;
        object owner = null, parameters = "id=3";
        // The service returns null here; the client is expected to hand it to COM as DBNull.Value.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", "Ana", 0, out errors, ref owner));
        Assert.Equal(0, errors);
        // AS_Execute stores the params under the provider name and sets owner to the command text,
        // which AS_GetParams then reads back.
        server.AS_Execute("clientes", "borrar", ref parameters, ref owner);
        Assert.Equal("borrar", owner);
        Assert.Equal("id=3", server.AS_GetParams("clientes", ref owner));
    }

    /// <summary>The stand-in's service, except that the reply to an update is lost once the update is
    /// done, as when the client times out first.</summary>
    public class LostReplyService : KBpGapReService, IKBpGapReWCF
    {
        /// <summary>
        /// Static, so the count spans every service instance; it is never reset, and only one test
        /// reads it.
        /// </summary>
        public static int Done;

        object IKBpGapReWCF.AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            Done++;
            // The update is already applied when the channel is aborted, so the client sees a
            // failure after the server did the work.
            OperationContext.Current.Channel.Abort();
            return null;
        }

        int IKBpGapReWCF.EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            EjecutarSQL(pDataIN, out pDataOUT, out pStError);
            Done++;
            OperationContext.Current.Channel.Abort();
            return 0;
        }
    }

    [Fact]
    public void AnUpdateWhoseReplyIsLostIsNotSentAgain()
    {
        ServiceHost host = new ServiceHost(typeof(LostReplyService));
        host.AddServiceEndpoint(typeof(IKBpGapReWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:8735/" + Name);
        host.Open();
        try
        {
            KBpGapRe server = new KBpGapRe();
            server.Set_Appserver("localhost:8735", Name);
            object owner = null, dataOut;
            int errors;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "demo", "demo123" }, out dataOut, out error));
            // The client is expected to ask for a new login rather than resend the update; Done
            // staying at 1 shows the update ran once.
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => server.AS_ApplyUpdates("clientes", "Ana", 0, out errors, ref owner)).Message);
            Assert.Equal(1, LostReplyService.Done);
            // EjecutarSQL likewise runs once: Done goes from 1 to 2, not 3.
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "update t set a = 1" }, out dataOut, out error)).Message);
            Assert.Equal(2, LostReplyService.Done);
            // This client is not in servers, so the class's Dispose would not close it; it is
            // disposed here before the host closes.
            server.Dispose();
        }
        finally
        {
            host.Close();
        }
    }

    [Fact]
    public void EjecutarSQLRunsTheStatementForTheLoggedInUser()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Connect().EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "demo", "select 1" }, (object[])dataOut);
    }

    [Fact]
    public void GenericSendsItsInput()
    {
        object dataOut;
        // Generic returns the input length, here 2, and dataOut holds the user followed by the
        // input.
        Assert.Equal(2, Connect().Generic(new object[] { "consulta", 42 }, out dataOut));
        Assert.Equal(new object[] { "demo", "consulta", 42 }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServersDate()
    {
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void BuscarPathProgramaArregloSeesActualizarSalidas()
    {
        KBpGapRe server = Connect();
        server.ActualizarSalidas("P1");
        object dataOut;
        // P1 was counted once by ActualizarSalidas and P2 never, giving salidas=1 and salidas=0;
        // paths are built as type/user/program?params.
        server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "demo", out dataOut);
        Assert.Equal(new object[] { "A/demo/P1?x=1&salidas=1", "A/demo/P2?x=1&salidas=0" }, (object[])dataOut);
    }

    [Fact]
    public void GenerarRMTNeedsAsignaEmpresa()
    {
        KBpGapRe server = Connect();
        Assert.Contains("No hay empresa asignada", Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { "a" })).Message);
        server.AsignaEmpresa(new object[] { "01" });
        // After AsignaEmpresa the call returns the input count, here 2.
        Assert.Equal(2, server.GenerarRMT(new object[] { "a", "b" }));
    }

    [Fact]
    public void ProgresoFollowsProcesar()
    {
        KBpGapRe server = Connect();
        object dataOut;
        string error;
        // Procesar adds the input count to the session's total (0 + 3 = 3), and Progreso reports
        // that total without changing it.
        Assert.Equal(3, server.Procesar(new object[] { "a", "b", "c" }, out dataOut, out error));
        Assert.Equal(3, server.Progreso(new object[0], out dataOut, out error));
        Assert.Equal(new object[] { "demo", 3 }, (object[])dataOut);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        KBpGapRe server = Connect();
        server.Dispose();
        // After Dispose a call is expected to fail with a COMException whose message names
        // ObjectDisposedException.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void InputIsReshapedForTheContract()
    {
        KBpGapRe server = Connect();
        int recs;
        object owner = null, parameters = DBNull.Value;
        // With CommandText null and Params DBNull.Value, owner is expected to come back as "|"
        // (empty command, empty params) and parameters as "".
        server.AS_GetRecords("clientes", -1, out recs, 0, null, ref parameters, ref owner);
        Assert.Equal("|", owner);
        Assert.Equal("", parameters);
        // A single value is expected to be sent as a one-element array, giving sel|5.
        parameters = 5;
        server.AS_GetRecords("clientes", -1, out recs, 0, "sel", ref parameters, ref owner);
        Assert.Equal("sel|5", owner);
        // An array is expected to be sent element by element, giving sel|1|a, and parameters again
        // comes back as "".
        parameters = new object[] { 1, "a" };
        server.AS_GetRecords("clientes", -1, out recs, 0, "sel", ref parameters, ref owner);
        Assert.Equal("sel|1|a", owner);
        Assert.Equal("", parameters);

        object dataOut;
        // DBNull.Value is expected to reach Generic as one empty string, so the count is 1 and
        // dataOut is the user followed by "".
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "demo", "" }, (object[])dataOut);
    }

    [Fact]
    public void ServerFaultReachesTheCallerWithItsText()
    {
        KBpGapRe server = Join();
        Assert.Equal("La sesión no ha ingresado: llame primero a ProgramLogin", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void RetryingCallsLogInAgainAfterTheSessionIsDropped()
    {
        KBpGapRe server = Connect();
        object dataOut = null;
        string error;
        // The first call after idling is reported with a request to log in again; the next call is
        // then expected to succeed for the same user.
        IdleOut(() => Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message));
        Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "demo", "select 1" }, (object[])dataOut);

        int errors, recs;
        object owner = null, parameters = DBNull.Value;
        server.AS_ApplyUpdates("clientes", "Ana", 0, out errors, ref owner);
        object records = "";
        // AS_GetRecords is expected to recover from the drop instead of throwing, but the new
        // session holds no stored data.
        IdleOut(() => records = server.AS_GetRecords("clientes", -1, out recs, 0, "", ref parameters, ref owner));
        Assert.Null(records);
        Assert.Equal("", server.AS_GetProviderNames());
    }

    [Fact]
    public void CallsThatDoNotRetryReportTheDroppedSession()
    {
        KBpGapRe server = Connect();
        // BuscarFechaServidor does not retry, so the dropped session comes back as a COMException.
        IdleOut(() => Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message));

        server = Connect();
        object dataOut = null;
        string error = null;
        // Procesar reports the drop through its results instead of throwing: it returns 0, sets
        // dataOut to 0 and gives a non-empty error.
        IdleOut(() => Assert.Equal(0, server.Procesar(new object[] { "a" }, out dataOut, out error)));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void InputOfTheWrongShapeIsRefused()
    {
        KBpGapRe server = Connect();
        object dataOut;
        string error;
        // A string where an object array is expected is refused with a COMException by
        // ProgramLogin but with InvalidCastException by AS_DataRequest.
        Assert.Throws<COMException>(() => server.ProgramLogin("demo", out dataOut, out error));
        Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("clientes", "a"));
    }
}
