/*
 * Allows one launcher at a time by creating a global named mutex, and starts the WPF App only when
 * this process created it; any exception is written to the console and rethrown.
 */
using System;
using System.Security.AccessControl;
using System.Threading;

namespace QuataTix.Launcher
{
    /// <summary>
    /// App のエントリポイントクラス
    /// </summary>
    public class Program
    {
        /// <summary>
        /// メイン関数
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                var mutexSecurity = new MutexSecurity();
                var rule = new MutexAccessRule(
                    Environment.UserDomainName + "\\" + Environment.UserName,
                    MutexRights.FullControl,
                    AccessControlType.Allow);
                mutexSecurity.SetAccessRule(rule);

                bool created;
                // created is false when the name already exists; the handle stays open until Run
                // returns, so later launches exit here.
                using (MutexAcl.Create(true, Build.MutexName, out created, mutexSecurity))
                {
                    if (!created)
                    {
                        Console.WriteLine("Launcher's System Mutex owned by different process");
                        return;
                    }

                    var app = new App();
                    app.InitializeComponent();
                    app.Run();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
