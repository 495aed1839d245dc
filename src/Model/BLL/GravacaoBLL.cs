/*
 * Records one camera continuously. On each pass of ExecutaLoop it makes sure the folder for the
 * current hour exists and records a clip named after the current minute through OpenCVBLL. An
 * exception is reported on a background task, so the pass ends without waiting for the report.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Filmagem.Model.BLL
{
    public class GravacaoBLL : Processo
    {

        private int Camera { get; set; }

        public GravacaoBLL(int camera)
        {
            Camera = camera;
        }

        public override void Executar()
        {            
            ExecutaLoop(() => {
                try
                {
                    IniciarGravacao(ValidarDiretorioDeGravacao());
                }
                catch (Exception ex)
                {
                    // The report is started and not awaited, and the exception does not leave the
                    // lambda.
                    Task.Run(async () => await RegistrarErro(ex.Message));
                }
            });
        }

        private void IniciarGravacao(string diretorio)
        {
            var dataGravacao = DateTime.Now;
            // The minute is padded to two digits, so minute 7 gives "07.mp4". A second clip
            // started in the same minute of the same hour reuses that name.
            string arquivo = Path.Combine(diretorio, dataGravacao.Minute < 10 ? "0" + dataGravacao.Minute.ToString() + ".mp4" : dataGravacao.Minute.ToString() + ".mp4");
            new OpenCVBLL().ExecutarGravacao(arquivo, Camera);
        }

        private void Legendar(string arquivo, DateTime dataGravacao)
        {
            string tarja = new Legenda().CriarLegenda(Camera, AppSettingsUtil.ObterConfiguracao("EmpresaNome") + " CNPJ: " + AppSettingsUtil.ObterConfiguracao("EmpresaCNPJ"), dataGravacao);
            Task.Run(async () => await new FFMPEGBLL().ProcessarVideo(arquivo, tarja));
        }

        private string ValidarDiretorioDeGravacao()
        {
            DateTime dataGravacao = DateTime.Now;

            // Builds Cam{camera}\year\month\day\hour with no zero padding. LimpadorBLL depends on
            // that when it rebuilds month folder names.
            string caminho = "Cam" + Camera.ToString() + "\\" + dataGravacao.Year.ToString() + "\\"
                  + dataGravacao.Month.ToString() + "\\" + dataGravacao.Day.ToString() + "\\" + dataGravacao.Hour.ToString();

            string diretorio = Utils.Utils.ObterCaminho(caminho);

            if (!Directory.Exists(diretorio))
                Directory.CreateDirectory(diretorio);

            return diretorio;
        }

        async Task RegistrarErro(string erro)
        {
            new ObterStatusErro().RegistrarErro(erro);
        }
    }
}
