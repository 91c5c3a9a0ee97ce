// Plays the COM client's part: creates KNmPrvig and makes the calls that a MIDAS/DataSnap client
// makes, with the values of its command line: host port user password provider command-text.
using System;
using System.Linq;
using KNmPrvigBD;

class Program
{
    static string Show(object value)
    {
        var array = value as object[];
        return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
    }

    static void Main(string[] args)
    {
        var server = new KNmPrvig();
        server.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + Show(dataOut) + " error: " + error);
        if (result == 1) return;

        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

        int recsOut;
        object parameters = DBNull.Value, ownerData = null;
        object records = server.AS_GetRecords(args[4], -1, out recsOut, 0, args[5], ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + Show(records) + " RecsOut: " + recsOut);

        Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));

        result = server.EjecutarSQL(new object[] { args[5] }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " error: " + error);

        server.Dispose();
    }
}
