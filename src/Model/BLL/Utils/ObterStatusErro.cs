/*
 * Builds the error and status records about this machine and posts error reports. Both records
 * take the company code and MeuIP from configuration and the product version. NovoStatus first
 * measures the drive that holds ./output and shows a tray alert when it is at least 90% full.
 * RegistrarErro serializes the error to JSON and posts it to UrlErro.
 */
using Filmagem.Model.DTO;
using Filmagem.Model.SAL;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Forms;

namespace Filmagem.Model.BLL.Utils
{
    public class ObterStatusErro
    {
        public ErroDTO NovoErro(string descricao)
        {
            ErroDTO Erro = new ErroDTO();
            // EmpresaCodigo must parse as an integer, or Convert throws.
            Erro.EmpresaId = Convert.ToInt32(AppSettingsUtil.ObterConfiguracao("EmpresaCodigo"));
            Erro.NomeComputador = AppSettingsUtil.ObterConfiguracao("MeuIP");
            Erro.VersaoFilmagem = Application.ProductVersion;
            Erro.Descricao = descricao;
            Erro.DataHora = DateTime.Now;
            return Erro;
        }

        public StatusDTO NovoStatus(DateTime DataUltimoVideo)
        {
            double livre = 0, total = 0;
            ObterInformacoesDiscoRigido(ref livre, ref total);
            VerificarEspacoEmDisco(livre, total);

            return PopularStatus(DataUltimoVideo, livre, total);
        }

        private StatusDTO PopularStatus(DateTime DataUltimoVideo, double livre, double total)
        {
            StatusDTO Status = new StatusDTO();
            // LogId is always 0 and DataPrimeiroVideo is always DateTime.MinValue. Only the disk
            // figures and DataUltimoVideo vary between calls.
            Status.LogId = 0;
            Status.EmpresaId = Convert.ToInt32(AppSettingsUtil.ObterConfiguracao("EmpresaCodigo"));
            Status.NomeComputador = AppSettingsUtil.ObterConfiguracao("MeuIP");
            Status.VersaoFilmagem = Application.ProductVersion;
            Status.VersaoMonitor = Application.ProductVersion;
            Status.EspacoDisco = Convert.ToString(total);
            Status.EspacoDiscoLivre = Convert.ToString(livre);
            Status.DataUltimoVideo = DataUltimoVideo;
            Status.DataPrimeiroVideo = DateTime.MinValue;
            return Status;
        }

        void ObterInformacoesDiscoRigido(ref double livre, ref double total)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                VerificarDiscoRigido(ref livre, ref total, drive);
            }
        }

        private static void VerificarDiscoRigido(ref double livre, ref double total, DriveInfo drive)
        {
            // The drive is matched by comparing its name with the root of ./output/ under the
            // working directory, such as "C:\". If none matches, both sizes stay 0.
            if (drive.IsReady && drive.Name == Directory.GetDirectoryRoot(@"./output/"))
            {
                // Converts bytes to GiB rounded to two decimals, so 536870912000 bytes gives 500.
                livre = Math.Round(drive.TotalFreeSpace / 1024.0 / 1024.0 / 1024.0, 2);
                total = Math.Round(drive.TotalSize / 1024.0 / 1024.0 / 1024.0, 2);
            }
        }

        void VerificarEspacoEmDisco(double livre, double total)
        {
            // For example, 50 free of 500 gives 90 and triggers the alert.
            // When total is 0, 0/0 is NaN and Convert.ToInt32 throws OverflowException.
            var percentualOcupado = Convert.ToInt32((100 - ((livre / total) * 100)));
            if (percentualOcupado >= 90)
                TrayIconBLL.Notificar("Alerta! Você já ocupou " + percentualOcupado + "% do seu HD, por favor libere mais espaço.");
        }

        public void RegistrarErro(string resultado)
        {
            try
            {
                // Any exception, including a missing setting or a failed post, is swallowed by the
                // catch below. A report made from inside a catch block therefore never raises a
                // new exception.
                ErroDTO erro = NovoErro(resultado);
                string erroJson = JsonConvert.SerializeObject(erro);
                new FilmagemSAL().WSPost(AppSettingsUtil.ObterConfiguracao("UrlErro"), erroJson, AppSettingsUtil.ObterConfiguracao("UrlHost"));
            }
            catch
            {
            }
        }
    }
}
