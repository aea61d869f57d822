using System;
using System.Runtime.InteropServices;
using KRlFamilBD;

/// <summary>
/// Plays the desktop client's part: creates KRlFamil as the client does through COM, connects to the
/// application server given by host and port, logs in as the user and prints what its first calls return.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: Example.exe <host> <port> <user>");
            return 2;
        }
        using (var krl = new KRlFamil())
        {
            try
            {
                krl.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                if (krl.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
                {
                    Console.WriteLine("ProgramLogin refused: " + error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])dataOut));

                var names = (string)krl.AS_GetProviderNames();
                Console.WriteLine("AS_GetProviderNames: " + names);
                int recsOut;
                object parameters = DBNull.Value, ownerData = null;
                var records = (object[])krl.AS_GetRecords(names.Split(',')[0], -1, out recsOut, 0, "", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " values: " + string.Join(", ", records));
                Console.WriteLine("BuscarFechaServidor: " + krl.BuscarFechaServidor());
                return 0;
            }
            catch (COMException e)
            {
                Console.WriteLine("COMException: " + e.Message);
                return 1;
            }
        }
    }
}
