using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using PDUConverter.Pdu;
using Xunit;
using Zenvonex.SMS.Server.Service;
using Zenvonex.Utility;
using Zenvonex.Utility.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenvonex.Tests
{
    /// <summary>The gateway started as Main starts it, unlicensed, on the modem stand-in (behind a socat pty at the port
    /// of ModemConfig.xml) and a new database of the SQL Server stand-in.</summary>
    public class Gateway : IDisposable
    {
        public const string Imei = "356938035643809";
        public static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string SimFile = Path.GetTempFileName();
        public readonly string OutboxFile = Path.GetTempFileName();
        public readonly COMMManager Manager = new COMMManager();
        /// <summary>
        /// A field rather than a property, so tests can pass it by ref to LicenseChecking again.
        /// </summary>
        public bool IsLicensed;
        readonly Process modem;

        public Gateway()
        {
            modem = StartModem("/tmp/zenvonex-modem", SimFile, OutboxFile);
            File.Delete("zenvonex.db");
            CommonConnection connection = new CommonConnection();
            connection.ExecuteNonQuery(File.ReadAllText(Path.Combine(BaseDirectory, "Database", "Schema.sql")));
            connection.Close();
            // With false, a missing key raises no exception, so a first run also works. Clearing
            // the key and License.txt makes the gateway start unlicensed.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Zenvonex", false);
            File.Delete(Path.Combine(BaseDirectory, "License.txt"));
            Manager.InitiateModem();
            Manager.LicenseChecking(ref IsLicensed);
        }

        public static Process StartModem(string port, string simFile, string outboxFile)
        {
            // Removing a stale link first makes the wait below end only once this socat has made a
            // new one.
            File.Delete(port);
            string standIn = Path.Combine(BaseDirectory, "ModemStandIn.exe");
            Process socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,link={0},raw,echo=0 \"EXEC:mono {1} {2} {3} {4}\"", port, standIn, Imei, simFile, outboxFile)) { UseShellExecute = false });
            while (!File.Exists(port))
            {
                Thread.Sleep(100);
            }
            return socat;
        }

        public static void Stop(Process socat)
        {
            socat.Kill();
            socat.WaitForExit();
        }

        public void AddToSim(params string[] pdus)
        {
            File.AppendAllLines(SimFile, pdus);
        }

        public bool SimIsEmpty()
        {
            return File.ReadAllLines(SimFile).All(l => l.Trim().Length == 0);
        }

        /// <summary>The PDUs the modem was given, read back as messages: Sender is the destination.</summary>
        public List<SingleMessage> Outbox()
        {
            return File.ReadAllLines(OutboxFile).Select(Read).ToList();
        }

        /// <summary>An SMS-SUBMIT read by the SMS-DELIVER decoder, after moving its fields to where a DELIVER has them.</summary>
        public static SingleMessage Read(string submit)
        {
            // Chars 6-7 give the destination length in digits, and the digits start at 10 in
            // pairs, so addressEnd is where they stop. For 01711111111, the length 0B is 11,
            // rounded up to 12, giving 22. The DELIVER is an empty SMSC, a first octet keeping
            // only the UDH flag, the address with PID and DCS, a zero timestamp, then the user
            // data. It is read as if no validity period followed DCS.
            int addressEnd = 10 + (Convert.ToInt32(submit.Substring(6, 2), 16) + 1) / 2 * 2;
            return SmsDeliverPdu.Decode("00" + (submit[2] == '4' ? "40" : "00") + submit.Substring(6, addressEnd + 4 - 6) + "00000000000000" + submit.Substring(addressEnd + 4));
        }

        public static void Sql(string sql, params object[] values)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["Zenvonex"];
            using (DbConnection connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection())
            {
                connection.ConnectionString = setting.ConnectionString;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    // Values bind as @p0, @p1 and so on, in argument order, so the SQL must use
                    // those names.
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            Stop(modem);
        }
    }
}
