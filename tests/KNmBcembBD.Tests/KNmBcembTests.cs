/*
 * xUnit tests that drive KNmBcemb against a server process run by Servidor and check its return
 * values and its out and ref arguments. KNmBcembTests share one server through IClassFixture. The
 * server keeps its provider tables in a static dictionary for the life of the process, so each
 * test writes to a provider name of its own and its row counts stay exact. Most tests get an
 * object that is already logged in from Servidor.Conectar. RecuperacionTests start a server of
 * their own because they kill and restart it. Server faults are expected to reach the caller as
 * COMException with the server's message.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmBcembBD.Tests
{
    public class KNmBcembTests : IClassFixture<Servidor>
    {
        Servidor g_servidor;

        public KNmBcembTests(Servidor servidor)
        {
            g_servidor = servidor;
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaVacio()
        {
            using (KNmBcemb aux = new KNmBcemb())
            {
                // Conectar is not used here because this test checks the login results itself.
                aux.Set_Appserver("localhost", g_servidor.Puerto);
                object dataOut;
                string txtError;
                // An empty user is refused with 1 and the server's text. The same object then logs
                // in with a valid user and gets 0, so a refused login leaves it usable.
                Assert.Equal(1, aux.ProgramLogin(new object[] { "" }, out dataOut, out txtError));
                Assert.Equal("Usuario no valido", txtError);
                Assert.Equal(0, aux.ProgramLogin(new object[] { "ana" }, out dataOut, out txtError));
                Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_GuardaFilasYDevuelveDBNull()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                int errores;
                object ownerData = null;
                // The server method returns null, yet the client is expected to give DBNull.Value.
                // AS_GetParams reports the provider's row count, here 2.
                Assert.Equal(DBNull.Value, aux.AS_ApplyUpdates("Cargos", new object[] { "c1", "c2" }, 0, out errores, ref ownerData));
                Assert.Equal(0, errores);
                Assert.Equal(2, aux.AS_GetParams("Cargos", ref ownerData));
            }
        }

        [Fact]
        public void AS_GetRecords_CuentaYParametros()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                int errores, recsOut;
                object ownerData = null;
                aux.AS_ApplyUpdates("Empleados", new object[] { "e1", "e2", "e3" }, 0, out errores, ref ownerData);
                object parametros = DBNull.Value;
                // Count 2 gives the first two of the three rows, -1 gives all three, and 0 gives
                // none. Params is sent as DBNull.Value, a string and an object array, and
                // CommandText once as null, so each of these forms has to pass through without an
                // error.
                Assert.Equal(new object[] { "e1", "e2" }, aux.AS_GetRecords("Empleados", 2, out recsOut, 0, null, ref parametros, ref ownerData));
                Assert.Equal(2, recsOut);
                parametros = "p";
                Assert.Equal(new object[] { "e1", "e2", "e3" }, aux.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData));
                Assert.Equal(3, recsOut);
                parametros = new object[] { "p1", 2 };
                aux.AS_GetRecords("Empleados", 0, out recsOut, 0, "", ref parametros, ref ownerData);
                Assert.Equal(0, recsOut);
            }
        }

        [Fact]
        public void LlamadasDeProveedor()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                int errores;
                object ownerData = null;
                aux.AS_ApplyUpdates("Nominas", new object[] { "n1" }, 0, out errores, ref ownerData);
                Assert.Equal(new object[] { "d1", "d2" }, aux.AS_DataRequest("Nominas", new object[] { "d1", "d2" }));
                // Data given as DBNull.Value is expected back as an array with one empty string.
                Assert.Equal(new object[] { "" }, aux.AS_DataRequest("Nominas", DBNull.Value));
                // Provider names come back joined with ';' and include those of other tests on the
                // shared server, hence Contains rather than Equal.
                Assert.Contains("Nominas", ((string)aux.AS_GetProviderNames()).Split(';'));
                // 1 is the row count of Nominas after its single row n1 was applied above.
                Assert.Equal(1, aux.AS_GetParams("Nominas", ref ownerData));
                Assert.Equal("fila", aux.AS_RowRequest("Nominas", "fila", 1, ref ownerData));
                object parametros = null;
                // The server writes CommandText into the ref Params, so parametros must change
                // from null to the command text.
                aux.AS_Execute("Nominas", "UPDATE nominas", ref parametros, ref ownerData);
                Assert.Equal("UPDATE nominas", parametros);
            }
        }

        [Fact]
        public void Generic_DevuelveEmpresaYDatos()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                object dataOut;
                Assert.Equal(2, aux.Generic(new object[] { "a", "b" }, out dataOut));
                // The first element is the session's company, still null because AsignaEmpresa was
                // not called. With DBNull.Value the data again becomes one empty string, so the
                // count is 1 and the array is {null, ""}.
                Assert.Equal(new object[] { null, "a", "b" }, (object[])dataOut);
                Assert.Equal(1, aux.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { null, "" }, (object[])dataOut);
            }
        }

        [Fact]
        public void AsignaEmpresa_CambiaLaEmpresaDeLaSesion()
        {
            // Two sessions set different companies. The server keeps the company per session
            // instance, so aux must still see E1 after the other session sets E2.
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            using (KNmBcemb otra = g_servidor.Conectar("luis"))
            {
                aux.AsignaEmpresa(new object[] { "E1" });
                otra.AsignaEmpresa(new object[] { "E2" });
                object dataOut;
                aux.Generic(new object[0], out dataOut);
                Assert.Equal(new object[] { "E1" }, (object[])dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                // Client and server run on the same machine, so a one-minute window around the
                // local clock is enough.
                Assert.InRange(aux.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            // The user name salida makes the printed line "Salida: salida NM001" unique among the
            // server's console lines that Servidor collects.
            using (KNmBcemb aux = g_servidor.Conectar("salida"))
            {
                aux.ActualizarSalidas("NM001");
                // Lineas is filled by output events on another thread, so it is read under the
                // same lock that the handler takes.
                lock (g_servidor.Lineas)
                {
                    Assert.Contains("Salida: salida NM001", g_servidor.Lineas);
                }
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                object dataOut;
                aux.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-x", "A", "ana", out dataOut);
                // Each program code gets ".exe" and the parameter string appended. The user type
                // and user code do not appear in the result.
                Assert.Equal(new object[] { "NM001.exe -x", "NM002.exe -x" }, (object[])dataOut);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveElNumeroDeDatos()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                // The result is the number of elements sent, 3.
                Assert.Equal(3, aux.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSentenciaYRechazaVacia()
        {
            using (KNmBcemb aux = g_servidor.Conectar("ana"))
            {
                object dataOut;
                string error;
                Assert.Equal(0, aux.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
                Assert.Equal(1, aux.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Sentencia vacia", error);
            }
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            // There is no login, so the server's session check raises a fault. The client is
            // expected to turn it into a COMException with the same text.
            using (KNmBcemb aux = new KNmBcemb())
            {
                aux.Set_Appserver("localhost", g_servidor.Puerto);
                Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => aux.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmBcemb aux = g_servidor.Conectar("ana");
            aux.Dispose();
            // The failure is expected to mention ObjectDisposedException, which shows that Dispose
            // closed the channel and did not just leave a session.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => aux.BuscarFechaServidor()).Message);
        }
    }

    public class RecuperacionTests
    {
        [Fact]
        public void SesionPerdida_IngresaDeNuevoOFallaConElErrorDelServidor()
        {
            // A server of its own, since it is killed and restarted. Iniciar reuses the port
            // chosen in the constructor, so both objects can still reach it.
            using (Servidor servidor = new Servidor())
            {
                KNmBcemb aux = servidor.Conectar("ana");
                // The empty user is refused, so this object has no valid session even before the
                // restart.
                KNmBcemb rechazado = servidor.Conectar("");
                // The restart ends every session held by the old process.
                servidor.Detener();
                servidor.Iniciar();
                object dataOut;
                string error;
                // aux is expected to log in again by itself and run the query. rechazado is
                // expected to fail with the login refusal text and not with a channel error.
                Assert.Equal(0, aux.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
                int recsOut;
                object parametros = DBNull.Value, ownerData = null;
                Assert.Equal("Usuario no valido", Assert.Throws<COMException>(() => rechazado.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData)).Message);
            }
        }
    }
}
