/*
 * Exercises KNmMcrea end to end against the KactusServer from AppServer, hosted in the test
 * process. Each test first calls Conectar, either directly or through Ingresar, which starts a
 * host on a free loopback port and logs in. xUnit then calls Dispose, which aborts that host, so
 * provider data written by one test never reaches another. The owner field is shared as OwnerData
 * by the provider calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using AppServer;
using Xunit;

namespace KNmMcreaBD.Tests
{
    // Cada prueba usa KNmMcrea como el cliente COM, contra el servidor sustituto en un puerto libre.
    public class KNmMcreaTests : IDisposable
    {
        KactusHost host;
        readonly KNmMcrea kactus = new KNmMcrea();
        object owner = null;

        /// <summary>
        /// With idleSeconds set, the host closes a session once the gap since that session's
        /// previous call exceeds that many seconds.
        /// </summary>
        int Conectar(string usuario, int idleSeconds, out object datos, out string error)
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped only to
            // release that port for the host.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KactusServer.Start(port, idleSeconds);
            kactus.Set_Appserver("localhost", port.ToString());
            return kactus.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        void Ingresar(int idleSeconds = 600)
        {
            object datos;
            string error;
            Assert.Equal(0, Conectar("ana", idleSeconds, out datos, out error));
        }

        /// <summary>
        /// Whatever Params goes in, DBNull or "01", the call must leave it as the empty string.
        /// </summary>
        object GetRecords(object parametros, out int registros)
        {
            object paquete = kactus.AS_GetRecords("dspEmpresas", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal("", parametros);
            return paquete;
        }

        public void Dispose()
        {
            // Abort tears the host down at once instead of waiting for open sessions, as Close
            // would.
            host.Abort();
        }

        [Fact]
        public void ProgramLogin_devuelve_la_respuesta_del_servidor()
        {
            object datos;
            string error;
            Assert.Equal(0, Conectar("ana", 600, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no valido", error);
        }

        [Fact]
        public void Lee_los_datos_de_un_proveedor()
        {
            Ingresar();
            int registros;
            // The server counts records by splitting the packet on '\n': two lines give 2, and
            // AS_GetParams below reports the same count as "dspEmpresas:2".
            Assert.Equal("01;Empresa uno\n02;Empresa dos", Encoding.UTF8.GetString((byte[])GetRecords(DBNull.Value, out registros)));
            Assert.Equal(2, registros);
            Assert.NotNull(GetRecords("01", out registros));
            Assert.Equal("dspEmpresas:2", kactus.AS_GetParams("dspEmpresas", ref owner));
            Assert.Equal("dspEmpresas:01:1", kactus.AS_RowRequest("dspEmpresas", "01", 1, ref owner));
            Assert.Equal("dspEmpresas", kactus.AS_GetProviderNames());
        }

        [Fact]
        public void Guarda_los_cambios_de_un_proveedor()
        {
            Ingresar();
            byte[] delta = Encoding.UTF8.GetBytes("03;Empresa tres");
            int errores;
            // The server answers null, and KNmMcrea must return that as DBNull.Value. The delta
            // replaces the stored packet, so the next read returns exactly those bytes.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("dspEmpresas", delta, -1, out errores, ref owner));
            Assert.Equal(delta, GetRecords(DBNull.Value, out errores));
            object parametros = null;
            kactus.AS_Execute("dspEmpresas", "DELETE", ref parametros, ref owner);
            Assert.Equal("dspEmpresas:DELETE", parametros);
        }

        [Fact]
        public void AS_DataRequest_con_arreglo_y_con_DBNull()
        {
            Ingresar();
            Assert.Equal("dspEmpresas:a,b", kactus.AS_DataRequest("dspEmpresas", new object[] { "a", "b" }));
            Assert.Equal("dspEmpresas:", kactus.AS_DataRequest("dspEmpresas", DBNull.Value));
        }

        [Fact]
        public void Generic_con_la_empresa_asignada()
        {
            Ingresar();
            kactus.AsignaEmpresa(new object[] { "01" });
            object salida;
            // The server prepends the session's user and company, "ana" from login and "01" from
            // AsignaEmpresa, and returns the input length, 2.
            Assert.Equal(2, kactus.Generic(new object[] { "x", 5 }, out salida));
            Assert.Equal(new object[] { "ana", "01", "x", 5 }, (object[])salida);
            // DBNull reaches the server as a one-element array holding "", which gives a length of
            // 1 and a trailing empty string.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "ana", "01", "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_el_reloj_del_servidor()
        {
            Ingresar();
            DateTime antes = DateTime.Now;
            Assert.InRange(kactus.BuscarFechaServidor(), antes, DateTime.Now);
        }

        [Fact]
        public void Llamadas_de_programas()
        {
            Ingresar();
            kactus.ActualizarSalidas("NM001");
            object rutas;
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "ana", out rutas);
            Assert.Equal(new object[] { "p/A/ana/NM001", "p/A/ana/NM002" }, (object[])rutas);
            Assert.Equal(2, kactus.GenerarRMT(new object[] { "NM001", "2026" }));
        }

        [Fact]
        public void EjecutarSQL_filas_y_sentencia_vacia()
        {
            Ingresar();
            object filas;
            string error;
            // Statements are split on ';', trimmed, and empty ones are dropped.
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1; SELECT 2" }, out filas, out error));
            Assert.Equal(new object[] { "SELECT 1", "SELECT 2" }, (object[])filas);
            // The statement is trimmed before the check, so a lone space counts as empty and gives
            // 1.
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { " " }, out filas, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void Despues_de_Dispose_una_llamada_falla()
        {
            Ingresar();
            kactus.Dispose();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }

        [Fact]
        public void Un_error_del_servidor_llega_como_COMException()
        {
            Ingresar();
            // The text of the server's FaultException must survive inside the COMException
            // message.
            COMException e = Assert.Throws<COMException>(() => kactus.AS_GetParams("dspNoExiste", ref owner));
            Assert.Contains("Proveedor desconocido: dspNoExiste", e.Message);
        }

        [Fact]
        public void Tras_la_inactividad_ingresa_de_nuevo_o_avisa()
        {
            // With a 1-second limit, each 2-second sleep exceeds it. The first call after the wait
            // must still return records, the next must fail with the inactivity message, and a
            // later ProgramLogin must return 1.
            Ingresar(1);
            Thread.Sleep(2000);
            int registros;
            Assert.NotNull(GetRecords(DBNull.Value, out registros));
            Thread.Sleep(2000);
            object salida;
            COMException e = Assert.Throws<COMException>(() => kactus.Generic(DBNull.Value, out salida));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            string error;
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana" }, out salida, out error));
        }
    }
}
