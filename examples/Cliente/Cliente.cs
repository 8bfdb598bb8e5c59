// The calling program's part, as a Delphi client does over COM.
// mono Cliente.exe <address> <user> <password>
using System;
using AppServerBridge;

class Cliente
{
    static void Main(string[] args)
    {
        AppServerComBridge bridge = new AppServerComBridge();
        // Set_Appserver has to come before any other call, since it tells the bridge which server
        // address to reach.
        bridge.Set_Appserver("PriveVio", args[0]);

        object datos;
        string error;
        // A return of 1 means the server refused the credentials, and error then holds its text.
        if (bridge.ProgramLogin(new object[] { args[1], args[2] }, out datos, out error) == 1)
        {
            Console.WriteLine(error);
            return;
        }
        Console.WriteLine("ProgramLogin: " + string.Join(",", (object[])datos));
        Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());

        int resultado = bridge.EjecutarSQL(new object[] { "SELECT * FROM empleados" }, out datos, out error);
        Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(",", (object[])datos));

        string proveedores = (string)bridge.AS_GetProviderNames();
        Console.WriteLine("AS_GetProviderNames: " + proveedores);

        int registros;
        // DBNull.Value goes out as an empty parameter array, and after the call the bridge sets
        // parametros to an empty string.
        object parametros = DBNull.Value, owner = "";
        // Takes the first name of the comma-joined provider list; the answer is the server's data
        // packet as bytes.
        byte[] paquete = (byte[])bridge.AS_GetRecords(proveedores.Split(',')[0], -1, out registros, 0, null, ref parametros, ref owner);
        Console.WriteLine("AS_GetRecords: " + registros + " registros, paquete de " + paquete.Length + " bytes");

        // Closes the session, so any later call on this bridge throws a COMException.
        bridge.Dispose();
    }
}
