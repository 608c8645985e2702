//Hace la parte del cliente Delphi: Client <host:port> <service> <user> <provider> [text]
using System;
using System.Text;
using KNmGNHExBD;

class Program
{
    static int Main(string[] args)
    {
        var bridge = new AppServerBridge();
        try
        {
            // args[0] is host:port and args[1] the service name, and they are set on the bridge
            // before any other call.
            bridge.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // Logs in as args[2] with a fixed password, and the run goes on even when the returned
            // code is not 0.
            int code = bridge.ProgramLogin(new object[] { args[2], "password" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            object owner = null;
            int count;
            // Only a fifth argument is applied, as UTF-8 bytes, to provider args[3].
            if (args.Length > 4)
                bridge.AS_ApplyUpdates(args[3], Encoding.UTF8.GetBytes(args[4]), 0, out count, ref owner);
            object parameters = DBNull.Value;
            var records = (byte[])bridge.AS_GetRecords(args[3], -1, out count, 0, null, ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + count + " " + Encoding.UTF8.GetString(records));
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            bridge.Dispose();
            return 0;
        }
        catch (Exception e) //Por COM, el cliente Delphi recibe toda excepcion como error
        {
            Console.WriteLine(e.Message);
            // Any exception, including one from a missing argument, gives exit code 1.
            return 1;
        }
    }
}
