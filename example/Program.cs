/*
 * Runs one session against the server named by HOST and PORT and prints each answer. The client is
 * pointed at the server, logs in as USER and is given COMPANY. It then makes a Generic call, reads
 * the server clock, writes two rows to Clientes and reads every row back.
 */
using System;
using KNmIalicBD;

namespace Example
{
    /// <summary>
    /// Does what the COM caller does: Example.exe HOST PORT USER COMPANY
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            KNmIalic client = new KNmIalic();
            client.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int code = client.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " [" + Show(dataOut) + "] " + error);
            // An answer of 1 means the login was refused, and error carries the reason. The client
            // is disposed on this early exit as well as at the end.
            if (code == 1)
            {
                client.Dispose();
                return;
            }
            client.AsignaEmpresa(new object[] { args[3] });
            int count = client.Generic(new object[] { "SELECT", 1 }, out dataOut);
            Console.WriteLine("Generic: " + count + " [" + Show(dataOut) + "]");
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            int errorCount;
            object ownerData = "";
            object result = client.AS_ApplyUpdates("Clientes", new object[] { "row 1", "row 2" }, 0, out errorCount, ref ownerData);
            // The write answers DBNull, which Show would print as an empty string, so it is named
            // here instead.
            Console.WriteLine("AS_ApplyUpdates: " + (result is DBNull ? "DBNull" : Show(result)) + ", errors " + errorCount);
            int recsOut;
            object parameters = DBNull.Value;
            result = client.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " [" + Show(result) + "]");
            client.Dispose();
        }

        /// <summary>
        /// Joins an object[] with commas. Any other value, null included, goes through
        /// Convert.ToString, so null prints as an empty string.
        /// </summary>
        private static string Show(object value)
        {
            object[] values = value as object[];
            return values == null ? Convert.ToString(value) : string.Join(", ", values);
        }
    }
}
