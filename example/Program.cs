// Does the desktop application's part: creates the library as CreateObject would, connects,
// logs in with the user of the arguments, makes a few calls and releases the channel.
// Arguments: host port user
using System;
using System.Runtime.InteropServices;
using KFdPrivonixBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KFdPrivonix server = new KFdPrivonix();
            try
            {
                server.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                int rows = server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + rows + " " + string.Join(", ", (object[])dataOut));

                int recsOut;
                object parameters = new object[] { "a", 2 };
                object ownerData = "";
                object records = server.AS_GetRecords("Provider", -1, out recsOut, 0, "", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " " + string.Join(", ", (object[])records));
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
