/*
 * Iniciar can run again after Detener with the same port, and Dispose kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace KNmBcembBD.Tests
{
    // Starts the stand-in server of stubs/KNmBcembWCF under mono on a free port and keeps its console lines.
    public class Servidor : IDisposable
    {
        Process g_proceso;

        public string Puerto;
        public List<string> Lineas = new List<string>();

        public Servidor()
        {
            // Port 0 lets the system pick a free loopback port. Its number is read and the
            // listener stopped so the server can bind it.
            TcpListener aux = new TcpListener(IPAddress.Loopback, 0);
            aux.Start();
            Puerto = ((IPEndPoint)aux.LocalEndpoint).Port.ToString();
            aux.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            ManualResetEventSlim listo = new ManualResetEventSlim();
            g_proceso = new Process();
            // The server assembly's path comes from an AssemblyMetadataAttribute of this test
            // assembly, and the port is its only argument.
            g_proceso.StartInfo = new ProcessStartInfo("mono", typeof(Servidor).Assembly.GetCustomAttribute<AssemblyMetadataAttribute>().Value + " " + Puerto) { RedirectStandardOutput = true };
            g_proceso.OutputDataReceived += (sender, e) =>
            {
                lock (Lineas)
                {
                    Lineas.Add(e.Data);
                }
                // The first line of output, the listening message printed after Open, releases the
                // wait below. Later lines only add to Lineas.
                listo.Set();
            };
            g_proceso.Start();
            g_proceso.BeginOutputReadLine();
            if (!listo.Wait(60000))
            {
                throw new TimeoutException("El servidor no inicio en el puerto " + Puerto);
            }
        }

        public void Detener()
        {
            g_proceso.Kill();
            g_proceso.WaitForExit();
        }

        public KNmBcemb Conectar(string usuario)
        {
            KNmBcemb aux = new KNmBcemb();
            aux.Set_Appserver("localhost", Puerto);
            object dataOut;
            string txtError;
            // The login result is ignored, so a refused user still gets an object, but without a
            // session.
            aux.ProgramLogin(new object[] { usuario }, out dataOut, out txtError);
            return aux;
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
