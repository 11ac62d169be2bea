// Does a COM caller's part: creates KNmDispr, connects, logs in, prints a few results.
// Usage: Example HOST PORT USER PASSWORD
using System;
using KNmDisprBD;

// Connects a KNmDispr to the server at HOST:PORT and logs in. Only when ProgramLogin returns zero
// does it go on: it reads the server date, echoes an array through Generic, stores a row under the
// Empleados provider and reads that row back.
var dispatcher = new KNmDispr();
dispatcher.Set_Appserver(args[0], args[1]);
int login = dispatcher.ProgramLogin(new object[] { args[2], args[3] }, out object loginOut, out string loginError);
Console.WriteLine("ProgramLogin: " + login + " " + loginError);
if (login == 0)
{
    Console.WriteLine("BuscarFechaServidor: " + dispatcher.BuscarFechaServidor());
    int count = dispatcher.Generic(new object[] { "uno", 2 }, out object genericOut);
    Console.WriteLine("Generic: " + count + " -> " + string.Join(", ", (object[])genericOut));
    object ownerData = null;
    dispatcher.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, 0, out int errorCount, ref ownerData);
    object parameters = DBNull.Value;
    object records = dispatcher.AS_GetRecords("Empleados", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
    Console.WriteLine("AS_GetRecords: " + recsOut + " -> " + string.Join(", ", (object[])records));
}
dispatcher.Dispose();
