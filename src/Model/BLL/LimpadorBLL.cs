/*
 * Runs a nightly cleanup. After a 10 s start delay, each pass of ExecutaLoop checks the clock.
 * Between 00:00 and 00:15 it kills every ffmpeg process and deletes old month folders of each
 * camera. Any error is shown in the tray, reported, and followed by a 24-hour pause.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Filmagem.Model.BLL
{
    public class LimpadorBLL : Processo
    {
        public void LimparInstanciasFFMPEG()
        {
            //Pegar todos os processos do ffmpeg
            Process[] instanciasFFMPEG = Process.GetProcessesByName("ffmpeg");

            foreach (var instancia in instanciasFFMPEG)
            {
                try
                {
                    // Kills every ffmpeg instance regardless of age, unlike the 2-minute rule in
                    // FFMPEGBLL.
                    instancia.Kill();
                }
                catch (InvalidOperationException)
                {
                    // It exited after it was listed.
                }
            }
        }

        private void ExcluirVideosExpirados()
        {
            // Each camera folder that recording writes under Program Files\filmagem\output\video is
            // treated as holding year\month folders.
            string[] cameras = Directory.GetDirectories(Utils.Utils.ObterCaminho(""));

            foreach (var caminho in cameras)
            {
                // The cutoff starts three months back. With MargemDeExclusaoDeArquivos set to 2,
                // the folders for three and four months ago are deleted.
                var dataExclusao = DateTime.Now.AddMonths(-3);
                for (int i = 0; i < Convert.ToInt32(AppSettingsUtil.ObterConfiguracao("MargemDeExclusaoDeArquivos")); i++)
                {
                    DeletarDiretorio(caminho, dataExclusao.AddMonths(-i));
                }
            }
        }

        private void DeletarDiretorio(string caminho, DateTime dataExclusao)
        {
            // Deletes recursively, so every day and hour folder and clip inside that month goes
            // with it.
            if (Directory.Exists(ObterCaminho(caminho, dataExclusao)))
                Directory.Delete(ObterCaminho(caminho, dataExclusao), true);
        }

        private string ObterCaminho(string caminho, DateTime dataExclusao)
        {
            // Month is not padded, as recording names it: March is "3".
            return Path.Combine(caminho, dataExclusao.Year.ToString(), dataExclusao.Month.ToString());
        }

        public override void Executar()
        {
            Thread.Sleep(10000);
            ExecutaLoop(() =>
            {
                try
                {
                    ExecutarValidacoesDeTempo();
                }
                catch (Exception ex)
                {
                    ExibirErro(ex);
                }
            });
        }

        private void ExecutarValidacoesDeTempo()
        {
            // Uses local time. Sleeping for one minute per pass means the 15-minute window is
            // checked several times.
            if (DateTime.Now.Hour == 0 && (DateTime.Now.Minute <= 15))
            {
                ExecutarAcoesDeLimpeza();
                // Sleeping 30 minutes after a cleanup moves past 00:15, so the cleanup runs once
                // per night.
                Thread.Sleep(FilmagemConst.DelayDe30min);
            }
            Thread.Sleep(FilmagemConst.DelayDe1min);
        }

        private void ExecutarAcoesDeLimpeza()
        {
            LimparInstanciasFFMPEG();
            ExcluirVideosExpirados();
        }

        private void ExibirErro(Exception ex)
        {
            TrayIconBLL.Notificar("Erro," + ex.Message);
            new ObterStatusErro().RegistrarErro(ex.Message);
            // After any error the thread sleeps 24 hours before the next check.
            Thread.Sleep(FilmagemConst.DelayDe24horas);
        }
    }
}
