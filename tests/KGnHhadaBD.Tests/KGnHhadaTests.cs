/*
 * Runs the KGnHhada client against an AppServer host started in the same process. ServerFixture
 * starts that host on a fixed port with the user ADMIN and the password secret, and every test in
 * the AppServer collection shares it. Connect points a new KGnHhada at the host, and Login also
 * asserts a successful ProgramLogin. The in-memory database is kept across Start calls, so each
 * test creates its own table name and no test drops its tables.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KGnHhadaBD;
using Xunit;

public class ServerFixture : IDisposable
{
    public const int Port = 18523;
    /// <summary>
    /// xUnit starts this host when it builds the fixture, before the first test of the collection
    /// runs. The user and password given here must match the ones Login sends.
    /// </summary>
    public ServiceHost Host = AppServer.Start(Port, "ADMIN", "secret");

    public void Restart()
    {
        // Closing the host ends the sessions of every connected client. The static database
        // survives the restart, so tables such as T_RESTART keep their rows after Start.
        Host.Close();
        Host = AppServer.Start(Port, "ADMIN", "secret");
    }

    public void Dispose()
    {
        Host.Close();
    }
}

/// <summary>
/// One fixture is shared through a collection, and xUnit does not run tests of the same collection
/// in parallel, so a Restart cannot cut into another test.
/// </summary>
[CollectionDefinition("AppServer")]
public class AppServerCollection : ICollectionFixture<ServerFixture>
{
}

[Collection("AppServer")]
public class KGnHhadaTests
{
    readonly ServerFixture server;
    /// <summary>
    /// Passed by ref to the provider calls. xUnit creates a new instance of this class for each
    /// test, so the field starts as null every time.
    /// </summary>
    object ownerData;

    public KGnHhadaTests(ServerFixture server)
    {
        this.server = server;
    }

    static KGnHhada Connect()
    {
        var com = new KGnHhada();
        com.Set_Appserver("localhost:" + ServerFixture.Port, "KGnHhadaWCF");
        return com;
    }

    static KGnHhada Login()
    {
        var com = Connect();
        object dataOut;
        string error;
        Assert.Equal(0, com.ProgramLogin(new object[] { "ADMIN", "secret" }, out dataOut, out error));
        return com;
    }

    static object[] Sql(KGnHhada com, params object[] dataIn)
    {
        object dataOut;
        string error;
        Assert.Equal(0, com.EjecutarSQL(dataIn, out dataOut, out error));
        return (object[])dataOut;
    }

    static string Text(object packet)
    {
        return Encoding.UTF8.GetString((byte[])packet);
    }

    [Fact]
    public void ProgramLogin_returns_the_user_or_the_servers_error()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Connect().ProgramLogin(new object[] { "ADMIN", "secret" }, out dataOut, out error));
        Assert.Equal(new object[] { "ADMIN" }, dataOut);

        Assert.Equal(1, Connect().ProgramLogin(new object[] { "ADMIN", "mala" }, out dataOut, out error));
        Assert.Equal("Usuario o clave no válidos", error);
    }

    [Fact]
    public void Calls_fail_before_Set_Appserver_and_before_login()
    {
        // Without Set_Appserver there is no channel to call. After Connect alone, the COMException
        // is expected to carry the server's not-logged-in fault text.
        Assert.Throws<COMException>(() => new KGnHhada().GenerarRMT(new object[] { "a" }));
        var e = Assert.Throws<COMException>(() => Connect().GenerarRMT(new object[] { "a" }));
        Assert.Equal("Debe ingresar al sistema", e.Message);
    }

    [Fact]
    public void AS_ApplyUpdates_inserts_and_AS_GetRecords_reads_up_to_Count()
    {
        var com = Login();
        Sql(com, "create table T_REC (a, b)");
        int errorCount, recsOut;
        // The server returns null when no line fails, and the test expects that result back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, com.AS_ApplyUpdates("T_REC", Encoding.UTF8.GetBytes("1\tx\n2\ty"), -1, out errorCount, ref ownerData));

        object param = DBNull.Value;
        // Count 1 keeps only the first row. A null CommandText is expected to select the whole
        // table, and the DBNull Params is expected to come back as an empty string.
        Assert.Equal("1\tx", Text(com.AS_GetRecords("T_REC", 1, out recsOut, 0, null, ref param, ref ownerData)));
        Assert.Equal(1, recsOut);
        Assert.Equal("", param);

        param = "0";
        // The rows were inserted as text split from the packet, so a > '0' holds for both rows.
        // Count -1 means no limit.
        Assert.Equal("1\tx\n2\ty", Text(com.AS_GetRecords("T_REC", -1, out recsOut, 0, "select * from T_REC where a > ?", ref param, ref ownerData)));
        Assert.Equal(2, recsOut);
    }

    [Fact]
    public void AS_ApplyUpdates_returns_the_lines_that_failed()
    {
        var com = Login();
        Sql(com, "create table T_ERR (a)");
        int errorCount;
        var result = com.AS_ApplyUpdates("T_ERR", Encoding.UTF8.GetBytes("1\n2\t3"), -1, out errorCount, ref ownerData);
        Assert.Equal(1, errorCount);
        Assert.StartsWith("2\t3\t", Text(result));
    }

    [Fact]
    public void Provider_calls_reach_the_table()
    {
        var com = Login();
        Sql(com, "create table T_PROV (a, b)");
        Sql(com, "insert into T_PROV values (1, 'x'), (2, 'y')");

        Assert.Contains("T_PROV", ((string)com.AS_GetProviderNames()).Split(','));
        Assert.Equal("a\tb", Text(com.AS_GetParams("T_PROV", ref ownerData)));
        // The 2 here is a rowid, and it matches the second inserted row.
        Assert.Equal("2\ty", Text(com.AS_RowRequest("T_PROV", 2, 0, ref ownerData)));
        Assert.Equal("1\tx", com.AS_DataRequest("T_PROV", new object[] { 1, "x" }));
        Assert.Equal("", com.AS_DataRequest("T_PROV", DBNull.Value));

        object param = "z";
        com.AS_Execute("T_PROV", "update T_PROV set b = ?", ref param, ref ownerData);
        // Both rows were updated to b = 'z', and AS_Execute writes the number of changed rows, 2,
        // back into Params.
        Assert.Equal(2, param);
    }

    [Fact]
    public void EjecutarSQL_returns_rows_or_the_error_text()
    {
        var com = Login();
        Sql(com, "create table T_SQL (a)");
        Sql(com, "insert into T_SQL values (1), (2), (3)");
        // Each result row comes back as one tab-joined string, so the integers 2 and 3 become "2"
        // and "3".
        Assert.Equal(new object[] { "2", "3" }, Sql(com, "select a from T_SQL where a > ?", 1));

        object dataOut;
        string error;
        Assert.Equal(1, com.EjecutarSQL(new object[] { "select * from NO_EXISTE" }, out dataOut, out error));
        Assert.Contains("NO_EXISTE", error);
    }

    [Fact]
    public void Generic_returns_the_user_and_the_company_before_the_items()
    {
        var com = Login();
        com.AsignaEmpresa(new object[] { "EMP1" });
        object dataOut;
        // The return value is the number of items sent. dataOut puts the logged-in user and the
        // company set just before ahead of those items.
        Assert.Equal(2, com.Generic(new object[] { "a", "b" }, out dataOut));
        Assert.Equal(new object[] { "ADMIN", "EMP1", "a", "b" }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_returns_the_servers_clock()
    {
        Assert.InRange(Login().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_records_the_program_and_the_user()
    {
        var com = Login();
        com.ActualizarSalidas("PRG_SAL");
        Assert.Equal(new object[] { "ADMIN" }, Sql(com, "select usuario from SALIDAS where programa = ?", "PRG_SAL"));
    }

    [Fact]
    public void BuscarPathProgramaArreglo_gives_the_ruta_with_the_params()
    {
        var com = Login();
        Sql(com, "insert into PROGRAMAS values (?, ?)", "PRG_RUTA", "/bin/prg");
        object dataOut;
        com.BuscarPathProgramaArreglo(new object[] { "PRG_RUTA", "NO_EXISTE" }, "-p", "A", "ADMIN", out dataOut);
        // Each code gives its ruta joined with the params. A code with no row gives an empty
        // string.
        Assert.Equal(new object[] { "/bin/prg -p", "" }, dataOut);
    }

    [Fact]
    public void GenerarRMT_returns_the_number_of_items()
    {
        Assert.Equal(3, Login().GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void Dispose_closes_the_channel_and_does_nothing_when_never_connected()
    {
        var com = Login();
        com.Dispose();
        // A call on a disposed client is expected to fail, and disposing a client that never
        // connected is expected not to throw.
        Assert.Throws<COMException>(() => com.BuscarFechaServidor());
        new KGnHhada().Dispose();
    }

    [Fact]
    public void A_restart_of_the_server_is_handled_as_each_call_says()
    {
        var retries = Login();
        Sql(retries, "create table T_RESTART (a)");
        Sql(retries, "insert into T_RESTART values (1)");
        var noRetry = Login();
        var relogin = Login();

        server.Restart();

        int recsOut;
        object param = DBNull.Value;
        // The test expects this client's AS_GetRecords to succeed after the restart and read the
        // row kept in the database.
        Assert.Equal("1", Text(retries.AS_GetRecords("T_RESTART", -1, out recsOut, 0, "", ref param, ref ownerData)));

        // BuscarFechaServidor is expected to fail with the inactivity message. ProgramLogin is
        // expected to report failure with some error text, even with the right password.
        var e = Assert.Throws<COMException>(() => noRetry.BuscarFechaServidor());
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);

        object dataOut;
        string error;
        Assert.Equal(1, relogin.ProgramLogin(new object[] { "ADMIN", "secret" }, out dataOut, out error));
        Assert.NotEmpty(error);
    }
}
