// The COM client's part: Program HOST PORT USER
using System;
using KNmBcembBD;

class Program
{
    static void Main(string[] args)
    {
        // The host and port are set before any call, and ProgramLogin must succeed before the
        // calls that follow.
        KNmBcemb aux = new KNmBcemb();
        aux.Set_Appserver(args[0], args[1]);
        object dataOut;
        string txtError;
        // A missing USER is sent as an empty string. A return of 1 means the login was refused and
        // txtError holds the reason, so the object is disposed before leaving.
        if (aux.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out dataOut, out txtError) == 1)
        {
            Console.WriteLine("Ingreso rechazado: " + txtError);
            aux.Dispose();
            return;
        }
        Console.WriteLine("Ingreso: " + ((object[])dataOut)[0]);
        aux.AsignaEmpresa(new object[] { "01" });
        int errores;
        object ownerData = null;
        // Each string is one row for the provider Empleados. ownerData is passed by reference and
        // reused by the read below.
        aux.AS_ApplyUpdates("Empleados", new object[] { "1;Ana", "2;Luis" }, 0, out errores, ref ownerData);
        int recsOut;
        object parametros = DBNull.Value;
        // Count -1 asks for every row, and the result is cast to object[] only so it can be joined
        // for printing.
        object[] filas = (object[])aux.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData);
        Console.WriteLine("Registros (" + recsOut + "): " + string.Join(", ", filas));
        Console.WriteLine("Fecha del servidor: " + aux.BuscarFechaServidor());
        aux.Dispose();
    }
}
