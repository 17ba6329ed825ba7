// The library's example: does a COM client's part, through the interfaces KBpGapRe exposes to COM.
// Arguments: address (host:port), service name, user, password.
using System;
using KBpGapReBD;

static class Program
{
    static int Main(string[] args)
    {
        KBpGapRe instance = new KBpGapRe();
        // The same object is used through two views: IKBpGapRe for the application calls and
        // Midas.IAppServer for the data-provider calls.
        IKBpGapRe server = instance;
        Midas.IAppServer provider = instance;
        // Names the server address and service that later calls use; args must hold at least four
        // entries, since args[0] to args[3] are read unchecked.
        server.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        // A result of 1 means the login was refused, with the reason in error; the instance is
        // still disposed before exit code 1 is returned.
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
        {
            Console.WriteLine("Ingreso rechazado: " + error);
            instance.Dispose();
            return 1;
        }
        Console.WriteLine("Ingreso: " + string.Join(", ", (object[])dataOut));
        Console.WriteLine("Fecha del servidor: " + server.BuscarFechaServidor());

        int res = server.Generic(new object[] { "consulta", 42 }, out dataOut);
        Console.WriteLine("Generic: " + res + " -> " + string.Join(", ", (object[])dataOut));

        int errors, recs;
        // Both are passed by ref below, so the calls may replace them.
        object owner = null, parameters = DBNull.Value;
        provider.AS_ApplyUpdates("clientes", "Ana;Luis", 0, out errors, ref owner);
        object records = provider.AS_GetRecords("clientes", -1, out recs, 0, null, ref parameters, ref owner);
        Console.WriteLine("AS_GetRecords: " + records + " (" + recs + " registro)");

        instance.Dispose();
        return 0;
    }
}
