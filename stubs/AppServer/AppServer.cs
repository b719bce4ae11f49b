// Stand-in for the application server behind the WCF service IKGnHhadaWCF, so that the library can
// run here; it is no part of the library. Each answer is computed from what it is sent, over one
// in-memory SQLite database. A packet is UTF-8 text: one line a row, its values separated by tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using KGnHhadaBD.ServiceReference;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
public class AppServer : IKGnHhadaWCF
{
    static SqliteConnection db;
    static string serverUser, serverPassword;
    string user, company;

    public static ServiceHost Start(int port, string user, string password)
    {
        serverUser = user;
        serverPassword = password;
        if (db == null)
        {
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            Run("create table SALIDAS (programa, usuario, fecha)");
            Run("create table PROGRAMAS (codigo, ruta)");
        }
        var host = new ServiceHost(typeof(AppServer));
        host.AddServiceEndpoint(typeof(IKGnHhadaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KGnHhadaWCF");
        host.Open();
        return host;
    }

    static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args[1], args[2]);
        Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/KGnHhadaWCF");
        Thread.Sleep(Timeout.Infinite);
    }

    static List<object[]> Run(string sql, params object[] values)
    {
        int changed;
        return Run(sql, values, out changed);
    }

    static List<object[]> Run(string sql, object[] values, out int changed)
    {
        var rows = new List<object[]>();
        lock (db)
        using (var cmd = new SqliteCommand(sql, db))
        {
            foreach (var value in values)
                cmd.Parameters.Add(new SqliteParameter { Value = value });
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                reader.Close();
                changed = reader.RecordsAffected;
            }
        }
        return rows;
    }

    static byte[] Packet(IEnumerable<object[]> rows)
    {
        return Encoding.UTF8.GetBytes(string.Join("\n", rows.Select(r => string.Join("\t", r))));
    }

    void Logged()
    {
        if (user == null)
            throw new FaultException("Debe ingresar al sistema");
    }

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        if (pDataIN.Length == 2 && Equals(pDataIN[0], serverUser) && Equals(pDataIN[1], serverPassword))
        {
            user = serverUser;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }
        pDataOUT = new object[0];
        pStError = "Usuario o clave no válidos";
        return 1;
    }

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        Logged();
        try
        {
            pDataOUT = Run((string)pDataIN[0], pDataIN.Skip(1).ToArray()).Select(r => (object)string.Join("\t", r)).ToArray();
            pStError = "";
            return 0;
        }
        catch (SqliteException e)
        {
            pDataOUT = new object[0];
            pStError = e.Message;
            return 1;
        }
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
        Logged();
        var rows = Run(CommandText == "" ? "select * from " + ProviderName : CommandText, Params);
        if (Count >= 0)
            rows = rows.Take(Count).ToList();
        RecsOut = rows.Count;
        return Packet(rows);
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
        Logged();
        ErrorCount = 0;
        var failed = new List<object[]>();
        foreach (var line in Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (MaxErrors >= 0 && ErrorCount > MaxErrors)
                break;
            var values = line.Split('\t');
            try
            {
                Run("insert into " + ProviderName + " values (" + string.Join(", ", values.Select(v => "?")) + ")", values);
            }
            catch (SqliteException e)
            {
                ErrorCount++;
                failed.Add(new object[] { line, e.Message });
            }
        }
        return ErrorCount == 0 ? null : Packet(failed);
    }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        Logged();
        int changed;
        Run(CommandText, Params == null || Params is DBNull ? new object[0] : new[] { Params }, out changed);
        Params = changed;
    }

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
        Logged();
        return Packet(Run("select * from " + ProviderName + " where rowid = ?", Row));
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
        Logged();
        return Packet(new[] { Run("select name from pragma_table_info(?)", ProviderName).Select(r => r[0]).ToArray() });
    }

    public object AS_GetProviderNames()
    {
        Logged();
        return string.Join(",", Run("select name from sqlite_master where type = 'table'").Select(r => r[0]));
    }

    public object AS_DataRequest(string ProviderName, object[] Data)
    {
        Logged();
        return string.Join("\t", Data);
    }

    public int Generic(object[] pDataIN, out object[] pDataOUT)
    {
        Logged();
        pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
        return pDataIN.Length;
    }

    public void AsignaEmpresa(object[] pDataIN)
    {
        Logged();
        company = (string)pDataIN[0];
    }

    public DateTime BuscarFechaServidor()
    {
        Logged();
        return DateTime.Now;
    }

    public void ActualizarSalidas(string pStCodProg)
    {
        Logged();
        Run("insert into SALIDAS (programa, usuario, fecha) values (?, ?, ?)", pStCodProg, user, DateTime.Now);
    }

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
    {
        Logged();
        pDataOUT = pArrPrograma.Select(codigo => (object)string.Join(" ", Run("select ruta from PROGRAMAS where codigo = ?", codigo).Select(r => r[0] + " " + pStParams))).ToArray();
    }

    public int GenerarRMT(object[] pDataIN)
    {
        Logged();
        return pDataIN.Length;
    }
}
