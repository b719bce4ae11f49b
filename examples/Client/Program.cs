// Does what a COM client does: creates KGnHhada (as COM would from its ProgId KGnHhadaBD.KGnHhada),
// points it at the server and calls it. Arguments: host:port service user password.
using System;
using System.Text;
using KGnHhadaBD;

class Program
{
    static int Main(string[] args)
    {
        var server = new KGnHhada();
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        var result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + error);
        if (result != 0)
            return 1;

        server.EjecutarSQL(new object[] { "create table if not exists CLIENTES (codigo, nombre)" }, out dataOut, out error);
        int errorCount;
        object ownerData = null;
        server.AS_ApplyUpdates("CLIENTES", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), -1, out errorCount, ref ownerData);

        int recsOut;
        object param = DBNull.Value;
        var packet = (byte[])server.AS_GetRecords("CLIENTES", -1, out recsOut, 0, "", ref param, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut);
        Console.WriteLine(Encoding.UTF8.GetString(packet));

        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.Dispose();
        return 0;
    }
}
