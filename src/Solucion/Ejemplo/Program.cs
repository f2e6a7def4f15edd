// Hace la parte del anfitrión COM: crea KNmIfacs, ingresa al servidor de aplicaciones
// y llama cada operación una vez.
// Uso: dotnet run --project src/Solucion/Ejemplo -- localhost:8523 KNmIfacsWCF
using KNmIfacsBD;
using System;

object datos, salida, parametros = DBNull.Value, owner = null;
string error;
int recs, errores;

using KNmIfacs k = new KNmIfacs();
// args[0] is the server as host:port and args[1] the service name. With fewer than two arguments
// this line throws IndexOutOfRangeException before any connection is made.
k.Set_Appserver(args[0], args[1]);
// The login runs first so that the later calls find a logged-in session on the server.
Console.WriteLine("ProgramLogin: " + k.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out error) + " " + error);
Console.WriteLine("AS_ApplyUpdates: " + k.AS_ApplyUpdates("Empleados", new object[] { "1", "Ana" }, 0, out errores, ref owner) + " " + errores);
// parametros and owner go by reference, so this call may replace their values.
Console.WriteLine("AS_GetRecords: " + Texto(k.AS_GetRecords("Empleados", -1, out recs, 0, "", ref parametros, ref owner)) + " " + recs);
Console.WriteLine("AS_GetProviderNames: " + k.AS_GetProviderNames());
// parametros is set again because AS_GetRecords took it by reference and may have replaced it.
// AS_Execute stores these values for the provider, so AS_GetParams can return them next.
parametros = new object[] { "codigo", 1 };
k.AS_Execute("Empleados", "", ref parametros, ref owner);
Console.WriteLine("AS_GetParams: " + Texto(k.AS_GetParams("Empleados", ref owner)));
Console.WriteLine("AS_RowRequest: " + Texto(k.AS_RowRequest("Empleados", new object[] { "1" }, 0, ref owner)));
Console.WriteLine("AS_DataRequest: " + Texto(k.AS_DataRequest("Empleados", new object[] { "dato" })));
Console.WriteLine("Generic: " + k.Generic(new object[] { "a", "b" }, out salida) + " " + Texto(salida));
Console.WriteLine("BuscarFechaServidor: " + k.BuscarFechaServidor());
k.ActualizarSalidas("NOM001");
Console.WriteLine("ActualizarSalidas: hecho");
k.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "param", "A", "usuario", out salida);
Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
Console.WriteLine("GenerarRMT: " + k.GenerarRMT(new object[] { "rmt" }));
k.AsignaEmpresa(new object[] { "01" });
Console.WriteLine("AsignaEmpresa: hecho");
Console.WriteLine("EjecutarSQL: " + k.EjecutarSQL(new object[] { "select 1" }, out salida, out error) + " " + Texto(salida));
Console.WriteLine("Procesar: " + k.Procesar(new object[] { "p" }, out salida, out error) + " " + Texto(salida));

static string Texto(object o)
{
    // Nested arrays print recursively, so {"1", {"Ana", 2}} gives "[1, [Ana, 2]]". Null and
    // DBNull.Value both give an empty string.
    return o is object[] a ? "[" + string.Join(", ", Array.ConvertAll(a, Texto)) + "]" : Convert.ToString(o);
}
