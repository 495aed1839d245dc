/*
 * Writes a one-minute SRT subtitle file and returns its path for ffmpeg to burn in. Each of its 60
 * one-second cues shows the company line and a running wall-clock timestamp.
 */
using System;
using System.IO;

namespace Filmagem.Model.BLL.Utils
{
    public class Legenda
    {
        public string CriarLegenda(int camera, string empresa, DateTime dataHoraLegenda)
        {
            // Camera 1 at minute 5 gives ./tarja1_5.srt in the working directory, and the same
            // camera and minute overwrite that file.
            string caminho = "./tarja" + camera.ToString() + "_" + dataHoraLegenda.Minute.ToString() + ".srt";
            using (StreamWriter writer = new StreamWriter(caminho))
            {
                Gravar1MinutoDeLegenda(empresa, writer, dataHoraLegenda);
                writer.Close();
            }
            return caminho;
        }

        private void Gravar1MinutoDeLegenda(string empresa, StreamWriter writer, DateTime dataHoraLegenda)
        {
            var horaSistema = dataHoraLegenda;
            // Cue times start at 00:00:00 from the default DateTime, so they count from the start
            // of the clip.
            var gravacao = new DateTime();
            for (int i = 1; i <= FilmagemConst.LinhasLegenda; i++)
            {
                GravarLinha(writer, empresa, ref horaSistema, ref gravacao, i);
            }
        }

        private void GravarLinha(StreamWriter writer, string empresa, ref DateTime horaSistema, ref DateTime gravacao, int i)
        {
            writer.WriteLine(i);

            // Cue 1 reads 00:00:00,000 --> 00:00:01,000, and cue 60 ends at 00:01:00,000.
            string cabecalho = gravacao.ToString(FilmagemConst.FormatoHoraMinutoSegundo + FilmagemConst.PrecisaoDecimalLegenda);
            gravacao = gravacao.AddSeconds(1);
            cabecalho += " --> ";
            cabecalho += gravacao.ToString(FilmagemConst.FormatoHoraMinutoSegundo + FilmagemConst.PrecisaoDecimalLegenda);
            writer.WriteLine(cabecalho);

            writer.WriteLine(empresa);
            writer.WriteLine("Data: " + horaSistema.ToString(FilmagemConst.FormatoDiaMesAno + ' ' + FilmagemConst.FormatoHoraMinutoSegundo));
            // The shown clock advances one second per cue, in step with the cue times.
            horaSistema = horaSistema.AddSeconds(1);
            writer.WriteLine("");
        }
    }
}
