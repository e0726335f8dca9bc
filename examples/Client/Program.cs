/*
 * Runs a console client against the application server. It points a KNmMcrea at the host and port
 * given as the first two arguments and logs in with the third as the user. Only when the login
 * returns 0 does it print the server date, the provider names and the dspEmpresas records. It then
 * disposes the object.
 */
using System;
using System.Text;
using KNmMcreaBD;

namespace Client
{
    // Lo que hace el cliente Delphi: crea KNmMcrea, se conecta, ingresa y llama al servidor.
    // Argumentos: host puerto usuario
    class Program
    {
        static void Main(string[] args)
        {
            KNmMcrea kactus = new KNmMcrea();
            // Fewer than three arguments make one of these indexings throw
            // IndexOutOfRangeException before any call is made.
            kactus.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = kactus.ProgramLogin(new object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: " + kactus.AS_GetProviderNames());
                int registros;
                object parametros = DBNull.Value;
                object owner = null;
                // The result is cast straight to byte[] and printed as UTF-8 text, so any other
                // packet type throws InvalidCastException.
                byte[] paquete = (byte[])kactus.AS_GetRecords("dspEmpresas", -1, out registros, 0, "", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords dspEmpresas: " + registros + " registros");
                Console.WriteLine(Encoding.UTF8.GetString(paquete));
            }
            kactus.Dispose();
        }
    }
}
