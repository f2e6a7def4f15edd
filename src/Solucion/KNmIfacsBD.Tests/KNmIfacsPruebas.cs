/*
 * Exercises KNmIfacs end to end against the application server process that ServidorDePrueba
 * starts. Each test opens its own server, so provider records held by one test's server never
 * reach another test. Ingresar gives the tests a client that has already logged in. The checks
 * cover login codes, provider calls, the other operations, disposal, server faults surfacing as
 * COMException, re-login after a server restart, and DBNull being sent as empty text.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmIfacsBD.Tests
{
    public class KNmIfacsPruebas
    {
        /// <summary>
        /// The login result is ignored, so an empty usuario still returns a client; the
        /// rejected-login test relies on this.
        /// </summary>
        static KNmIfacs Ingresar(ServidorDePrueba servidor, string usuario = "usuario")
        {
            KNmIfacs k = new KNmIfacs();
            k.Set_Appserver(servidor.Direccion, "KNmIfacsWCF");
            k.ProgramLogin(new object[] { usuario, "clave" }, out _, out _);
            return k;
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaElVacio()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            using KNmIfacs k = new KNmIfacs();
            k.Set_Appserver(servidor.Direccion, "KNmIfacsWCF");

            Assert.Equal(1, k.ProgramLogin(new object[] { "", "clave" }, out _, out string error));
            Assert.Equal("Usuario no válido", error);
            Assert.Equal(0, k.ProgramLogin(new object[] { "usuario", "clave" }, out object salida, out error));
            Assert.Equal(new object[] { "usuario", "clave" }, salida);

            ((IContextChannel)typeof(KNmIfacs).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(k)).OperationTimeout = TimeSpan.FromTicks(1);
            // The line above reaches the private field com by reflection and sets its
            // OperationTimeout to one tick, so this call times out. ProgramLogin reports that as a
            // nonzero code instead of throwing.
            Assert.NotEqual(0, k.ProgramLogin(new object[] { "usuario", "clave" }, out _, out error));
        }

        [Fact]
        public void DatosDeProveedor()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            using KNmIfacs k = Ingresar(servidor);
            object owner = null;
            // The nested array checks that an object[] inside an object[] survives the round trip.
            object delta = new object[] { "1", new object[] { "Ana", 2 } };

            // The server returns null here, and the client is expected to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, k.AS_ApplyUpdates("Empleados", delta, 0, out int errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = new object[] { new object[] { "codigo", 1 } };
            // A Count of -1 takes every stored record, which here is the single delta. The
            // parameters are expected to come back as an empty string.
            Assert.Equal(new object[] { delta }, k.AS_GetRecords("Empleados", -1, out int recs, 0, null, ref parametros, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal("", parametros);
            // Only one name appears because this test's server has stored nothing but Empleados.
            Assert.Equal("Empleados", k.AS_GetProviderNames());

            parametros = new object[] { "codigo", 1 };
            k.AS_Execute("Empleados", "", ref parametros, ref owner);
            Assert.Equal(new object[] { "codigo", 1 }, k.AS_GetParams("Empleados", ref owner));
            Assert.Equal(new object[] { "1" }, k.AS_RowRequest("Empleados", new object[] { "1" }, 0, ref owner));
            Assert.Equal(new object[] { "dato" }, k.AS_DataRequest("Empleados", new object[] { "dato" }));
        }

        [Fact]
        public void OperacionesPropias()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            using KNmIfacs k = Ingresar(servidor);

            Assert.Equal(2, k.Generic(new object[] { "a", "b" }, out object salida));
            Assert.Equal(new object[] { "a", "b" }, salida);
            Assert.InRange(k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            k.ActualizarSalidas("NOM001");
            // The server prints each ActualizarSalidas call to its standard output, so reading the
            // next line confirms that the call reached it.
            Assert.Equal("ActualizarSalidas NOM001", servidor.LeerLinea());
            k.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "p", "A", "usuario", out salida);
            // Path.Combine joins with the platform separator, which is "/" under mono on Unix.
            Assert.Equal(new object[] { "NOM001/p", "NOM002/p" }, salida);
            // GenerarRMT answers with the count of elements sent: three.
            Assert.Equal(3, k.GenerarRMT(new object[] { 1, 2, 3 }));
            k.AsignaEmpresa(new object[] { "01" });
            Assert.Equal("AsignaEmpresa 01", servidor.LeerLinea());
            Assert.Equal(0, k.EjecutarSQL(new object[] { "select 1" }, out salida, out _));
            Assert.Equal(new object[] { "select 1" }, salida);
            Assert.Equal(1, k.EjecutarSQL(new object[] { "" }, out _, out string error));
            Assert.Equal("Sentencia SQL vacía", error);
            Assert.Equal(0, k.Procesar(new object[] { "p" }, out salida, out _));
            Assert.Equal(new object[] { "p" }, salida);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            // The client is not in a using block because the test disposes it itself.
            KNmIfacs k = Ingresar(servidor);
            k.Dispose();

            // After disposal, each call is expected to fail as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => k.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMException()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            using KNmIfacs k = Ingresar(servidor);
            object parametros = DBNull.Value, owner = null;

            // The server's fault text for an unknown provider arrives unchanged as the
            // COMException message.
            Assert.Equal("Proveedor desconocido: Nadie", Assert.Throws<COMException>(() => k.AS_GetRecords("Nadie", -1, out _, 0, "", ref parametros, ref owner)).Message);
        }

        [Fact]
        public void SesionPerdida_LasLlamadasASIngresanDeNuevo()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            KNmIfacs k = Ingresar(servidor);
            object owner = null;

            // The restart loses the server's session state, yet the AS_ call is expected to log in
            // again and succeed.
            servidor.Reiniciar();
            Assert.Equal(new object[] { "1" }, k.AS_RowRequest("Empleados", new object[] { "1" }, 0, ref owner));

            servidor.Reiniciar();
            // Generic does not log in again. Its failure carries the inactivity text rather than
            // the server's own text about a session that has not logged in.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out _)).Message);
        }

        [Fact]
        public void SesionPerdida_IngresoRechazadoTerminaEnCOMException()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            using KNmIfacs k = Ingresar(servidor, "");
            object owner = null;

            servidor.Reiniciar();
            // The client logged in with an empty user, so the automatic login is rejected and its
            // error text becomes the exception message.
            Assert.Equal("Usuario no válido", Assert.Throws<COMException>(() => k.AS_RowRequest("Empleados", new object[] { "1" }, 0, ref owner)).Message);
        }

        [Fact]
        public void DBNull_SeEnviaComoTextoVacio()
        {
            using ServidorDePrueba servidor = new ServidorDePrueba();
            using KNmIfacs k = Ingresar(servidor);
            object owner = null;
            k.AS_ApplyUpdates("Empleados", "registro", 0, out _, ref owner);

            // DBNull.Value goes out as a single empty string, so Generic counts one element.
            Assert.Equal(1, k.Generic(DBNull.Value, out object salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.Equal(new object[] { "" }, k.AS_DataRequest("Empleados", DBNull.Value));
            object parametros = DBNull.Value;
            // A Count of 1 takes only the first record, which is the "registro" stored above.
            Assert.Equal(new object[] { "registro" }, k.AS_GetRecords("Empleados", 1, out _, 0, "", ref parametros, ref owner));
        }
    }
}
