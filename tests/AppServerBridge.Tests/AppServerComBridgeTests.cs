using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    // Drives the bridge as a calling program does, against the stand-in app server on loopback.
    public class AppServerComBridgeTests : IDisposable
    {
        /// <summary>
        /// Every test opens a host on this same port, so the previous test's Dispose has to release
        /// it before the next test's initializer runs.
        /// </summary>
        const string Direccion = "net.tcp://localhost:8531/PriveVio";
        /// <summary>
        /// Iniciar also overwrites the server's static user, password and provider list, which
        /// every session of that server reads.
        /// </summary>
        ServiceHost host = AppServerWcf.Iniciar(Direccion, "kactus", "clave", new[] { "empleados", "cargos" });
        AppServerComBridge bridge = new AppServerComBridge();
        Llamadas llamadas = new Llamadas();

        public AppServerComBridgeTests()
        {
            Console.SetOut(llamadas);
        }

        public void Dispose()
        {
            // Abort tears the host down at once instead of waiting for open sessions, and it also
            // copes with a host that a test has already aborted.
            host.Abort();
            bridge.Dispose();
        }

        /// <summary>
        /// Only the password varies and the user is always kactus, so any password other than the
        /// host's current one is refused.
        /// </summary>
        int Login(string clave, out object datos, out string error)
        {
            return bridge.ProgramLogin(new object[] { "kactus", clave }, out datos, out error);
        }

        void Conectar()
        {
            object datos;
            string error;
            bridge.Set_Appserver("PriveVio", Direccion);
            Assert.Equal(0, Login("clave", out datos, out error));
        }

        /// <summary>
        /// Abort and reopen on the same address: the server is back, but the bridge's session is
        /// gone, only empleados is exported, and the given password becomes the accepted one.
        /// </summary>
        void Reiniciar(string clave)
        {
            host.Abort();
            host = AppServerWcf.Iniciar(Direccion, "kactus", clave, new[] { "empleados" });
        }

        [Fact]
        public void ProgramLogin_AcceptsRefusesAndReportsTheLostServer()
        {
            object datos;
            string error;
            bridge.Set_Appserver("PriveVio", Direccion);
            Assert.Equal(0, Login("clave", out datos, out error));
            Assert.Equal(new object[] { "kactus" }, datos);

            Assert.Equal(1, Login("mala", out datos, out error));
            Assert.Equal("Usuario o clave no válidos para kactus", error);

            host.Abort();
            // With the server gone, the bridge still returns 0 but reports the failure as data 0
            // and a non-empty error rather than as return code 1.
            Assert.Equal(0, Login("clave", out datos, out error));
            Assert.Equal(0, datos);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void Dispose_ClosesTheSession()
        {
            Conectar();
            bridge.Dispose();
            // After Dispose, calls surface as COMException rather than as WCF exceptions.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            Conectar();
            // Arguments are evaluated left to right, so the upper bound is read after the server
            // has answered from the same machine's clock.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void Generic_SendsTheDataAndDBNullAsOneEmptyString()
        {
            Conectar();
            object datos;
            Assert.Equal(2, bridge.Generic(new object[] { "CONSULTA", 7 }, out datos));
            Assert.Equal(new object[] { "CONSULTA", 7 }, datos);

            // DBNull is sent as a one-element array holding an empty string, which the stub echoes
            // back and counts as 1.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void ProgramServices_ReachTheServerWithWhatWasGiven()
        {
            Conectar();
            object rutas;
            bridge.BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "kactus", "A", "kactus", out rutas);
            // The stub joins pStParams with each program name, so the expected paths also use
            // Path.Combine and get the platform's separator.
            Assert.Equal(new object[] { Path.Combine("kactus", "NOMINA"), Path.Combine("kactus", "PERSONAL") }, rutas);
            Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));

            bridge.ActualizarSalidas("NOMINA");
            bridge.AsignaEmpresa(new object[] { 420, "Empresa" });
            // These two calls return nothing, so the test reads the server's log line instead: the
            // operation name followed by the bracketed arguments.
            Assert.Contains("ActualizarSalidas [NOMINA]", llamadas.ToString());
            Assert.Contains("AsignaEmpresa [420,Empresa]", llamadas.ToString());
        }

        [Fact]
        public void EjecutarSQL_SendsTheStatementAndReturnsTheAnswer()
        {
            Conectar();
            object datos;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "UPDATE cargos SET nombre = 'x'" }, out datos, out error));
            Assert.Equal(new object[] { "UPDATE cargos SET nombre = 'x'" }, datos);

            // The server now stalls three seconds on this call, past the client's timeout, so the
            // bridge raises its timeout text.
            llamadas.Lenta = "EjecutarSQL";
            COMException ex = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "DELETE cargos" }, out datos, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // A single log line shows that a timed-out call is not sent again, unlike a call that
            // met a lost session.
            Assert.Equal(1, Veces("EjecutarSQL [DELETE cargos]"));
        }

        [Fact]
        public void AS_GetRecords_SendsParamsAsAnArrayAndClearsThem()
        {
            Conectar();
            int registros;
            object parametros = 5, owner = "o";
            // The single value 5 goes out wrapped as the array [5], so RecsOut is 1, and the
            // bridge then hands parametros back as an empty string.
            Assert.Equal("[empleados,10,0,SELECT,[5]]", Texto(bridge.AS_GetRecords("empleados", 10, out registros, 0, "SELECT", ref parametros, ref owner)));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);

            parametros = DBNull.Value;
            // DBNull params become an empty array. The stub would print null for a null string, so
            // the empty field shows that the null command text arrives as an empty string.
            Assert.Equal("[empleados,-1,0,,[]]", Texto(bridge.AS_GetRecords("empleados", -1, out registros, 0, null, ref parametros, ref owner)));
            // The log line also carries owner o, which the returned packet leaves out.
            Assert.Contains("AS_GetRecords [empleados,-1,0,,[],o]", llamadas.ToString());

            parametros = new object[] { 1, "dos" };
            bridge.AS_GetRecords("empleados", -1, out registros, 0, "", ref parametros, ref owner);
            // An array is passed through as it is, so two elements give RecsOut 2.
            Assert.Equal(2, registros);
        }

        [Fact]
        public void ProviderCalls_ReachTheProvider()
        {
            Conectar();
            object owner = "o", parametros = "p";
            int errores;
            Assert.Equal("empleados,cargos", bridge.AS_GetProviderNames());
            Assert.Equal("[cargos,o]", Texto(bridge.AS_GetParams("cargos", ref owner)));
            Assert.Equal("[cargos,fila,2]", Texto(bridge.AS_RowRequest("cargos", "fila", 2, ref owner)));
            Assert.Equal("[cargos,[a,b]]", Texto(bridge.AS_DataRequest("cargos", new object[] { "a", "b" })));
            Assert.Equal("[cargos,[]]", Texto(bridge.AS_DataRequest("cargos", DBNull.Value)));
            Assert.Contains("AS_DataRequest [cargos,[]]", llamadas.ToString());
            // The stub returns null here, and the bridge gives it to the caller as DBNull.Value,
            // with ErrorCount 0.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("cargos", new byte[] { 1 }, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            bridge.AS_Execute("cargos", "DELETE", ref parametros, ref owner);
            Assert.Contains("AS_Execute [cargos,DELETE,p,o]", llamadas.ToString());

            llamadas.Lenta = "AS_ApplyUpdates";
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("empleados", new byte[] { 2 }, -1, out errores, ref owner));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // The match includes the empleados prefix, so the earlier AS_ApplyUpdates call on
            // cargos isn't counted.
            Assert.Equal(1, Veces("AS_ApplyUpdates [empleados"));
        }

        [Fact]
        public void ServerFault_BecomesACOMExceptionWithItsText()
        {
            Conectar();
            object owner = null;
            // nomina is not exported, so the stub raises a fault, and its text reaches the caller
            // inside the COMException message.
            COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetParams("nomina", ref owner));
            Assert.Contains("El proveedor nomina no está exportado", ex.Message);
        }

        [Fact]
        public void LostSession_LogsInAgainAndRepeatsTheCall()
        {
            Conectar();
            object datos, parametros = "", owner = null;
            string error;
            int registros;

            Reiniciar("clave");
            // After a restart with the same password the call still succeeds, because the bridge
            // logs in again and repeats it.
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);

            Reiniciar("clave");
            Assert.NotNull(bridge.AS_GetRecords("empleados", -1, out registros, 0, "", ref parametros, ref owner));
            // Three logins: the one from Conectar plus one after each of the two restarts.
            Assert.Equal(3, Veces("ProgramLogin [kactus,clave]"));

            Reiniciar("otra");
            // With the new password the re-login is refused, and the server's refusal text becomes
            // the exception message word for word.
            COMException ex = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos para kactus", ex.Message);

            Reiniciar("clave");
            // Even with the password restored, the next call fails with the timeout text instead
            // of recovering.
            ex = Assert.Throws<COMException>(() => bridge.AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        // Holds the server on the named call longer than the client's sendTimeout (App.config): a late reply.
        class Llamadas : StringWriter
        {
            /// <summary>
            /// No printed call starts with a dash, so by default nothing is delayed.
            /// </summary>
            public string Lenta = "-";

            public override void WriteLine(string valor)
            {
                // The line is written before the pause, so the call is logged even though its
                // reply arrives too late; the sleep runs on the server thread that handles the
                // call.
                base.WriteLine(valor);
                if (valor.StartsWith(Lenta))
                    Thread.Sleep(3000);
            }
        }

        int Veces(string llamada)
        {
            // Splitting on the text gives one more piece than there are matches: "a X b X" split
            // on X yields three pieces, so the count is 2.
            return llamadas.ToString().Split(new[] { llamada }, StringSplitOptions.None).Length - 1;
        }

        static string Texto(object paquete)
        {
            // The stub's packets are the UTF-8 bytes of its bracketed text, and the cast throws if
            // a call returned anything else.
            return System.Text.Encoding.UTF8.GetString((byte[])paquete);
        }
    }
}
