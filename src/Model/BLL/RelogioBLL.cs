/*
 * Forces a Windows clock resync by running w32tm /resync /force and waiting for it to exit.
 * Executar repeats this through ExecutaLoop.
 */
using Filmagem.Model.BLL.Interface;
using System.Diagnostics;
using System.Threading;

namespace Filmagem.Model.BLL
{
    public class RelogioBLL : Processo
    {
        public void AjustarRelogio()
        {
            using (Process process = new Process())
            {
                process.StartInfo = PopularProcesso();
                process.Start();
                process.WaitForExit();
            }
            // The 30 s pause after each run spaces the resync commands apart.
            Thread.Sleep(30000);
        }

        private ProcessStartInfo PopularProcesso()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "w32tm";
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.Arguments = " /resync /force";
            return startInfo;
        }

        public override void Executar()
        {
            ExecutaLoop(() =>
            {
                AjustarRelogio();
            });
        }
    }
}
