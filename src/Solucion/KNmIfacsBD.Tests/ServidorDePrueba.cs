/*
 * Runs the substitute application server as a mono child process on a free loopback port and waits
 * for its startup line. Tests read the lines the server prints through its standard output.
 * Reiniciar kills the process and starts a new one on the same port, which drops all of the
 * server's state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace KNmIfacsBD.Tests
{
    /// <summary>
    /// Arranca el servidor de aplicaciones sustituto (stubs/AppServer) con mono en un puerto libre.
    /// </summary>
    sealed class ServidorDePrueba : IDisposable
    {
        readonly int puerto;
        Process proceso;

        public ServidorDePrueba()
        {
            // Port 0 makes the system choose a free port. The listener is stopped so the server
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Iniciar();
        }

        public string Direccion => "localhost:" + puerto;

        void Iniciar()
        {
            string raiz = AppContext.BaseDirectory;
            // Walks up from the test output folder. At the root, GetDirectoryName gives null and
            // Path.Combine then throws.
            while (!Directory.Exists(Path.Combine(raiz, "stubs")))
            {
                raiz = Path.GetDirectoryName(raiz);
            }
            ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(raiz, "stubs/AppServer/bin/Debug/net48/AppServer.exe") + " " + puerto)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            proceso = Process.Start(info);
            // This blocks until the host has opened, so no test calls it too early.
            Assert.StartsWith("AppServer escuchando", LeerLinea());
        }

        public string LeerLinea() => proceso.StandardOutput.ReadLine();

        public void Reiniciar()
        {
            Dispose();
            Iniciar();
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }
    }
}
