/*
 * Records a camera stream by running GravadorOpenCV.exe from the current directory with arguments
 * built from settings. PopularGravacao builds the positional argument line. Executar starts the
 * process with its output redirected, ObterErro reads that output to the end, and the call then
 * waits for the process to exit. A last output line containing 'Erro:' is logged and followed by a
 * 10-second pause before control returns.
 */
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Filmagem.Model.BLL
{
    public class OpenCVBLL : ICodec
    {
        public void ExecutarGravacao(string outputFileName, int camera)
        {
            Executar(PopularGravacao(outputFileName, camera));
        }

        public void Executar(string argumentos)
        {
            using (Process openCV = new Process())
            {
                openCV.StartInfo = Parametrizar(argumentos);

                openCV.Start();
                ObterErro(openCV);
                openCV.WaitForExit();
            }
        }

        public void ObterErro(Process openCV)
        {
            string line = string.Empty;

            // Draining the output before WaitForExit matters: with output redirected, a full pipe
            // would stall the child process. Only the last line is kept, and with no output, line
            // stays empty and nothing is logged.
            while (!openCV.StandardOutput.EndOfStream)
                line = openCV.StandardOutput.ReadLine();

            if (line.Contains("Erro:"))
            {
                new ObterStatusErro().RegistrarErro(line);
                Thread.Sleep(10000);
            }
        }

        public ProcessStartInfo Parametrizar(string argumentos)
        {
            return new ProcessStartInfo()
            {
                FileName = Path.GetFullPath("./GravadorOpenCV.exe"),
                Arguments = argumentos,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
        }

        /// <summary>
        /// Arguments are positional: LD stream, quoted output path, frame rate, width, height,
        /// quality with '000' appended (a setting of 2 becomes 2000), debug flag, then the quoted
        /// company label.
        /// </summary>
        public string PopularGravacao(string outputFileName, int camera)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(AppSettingsUtil.ObterConfiguracao("Camera" + camera + "-LD"));
            sb.Append(" ");
            sb.Append("\"").Append(outputFileName).Append("\"");
            sb.Append(" ");
            sb.Append(AppSettingsUtil.ObterConfiguracao("TaxaDeQuadros"));
            sb.Append(" ");
            sb.Append(AppSettingsUtil.ObterConfiguracao("LarguraVideo"));
            sb.Append(" ");
            sb.Append(AppSettingsUtil.ObterConfiguracao("AlturaVideo"));
            sb.Append(" ");
            sb.Append(AppSettingsUtil.ObterConfiguracao("Qualidade") + "000");
            sb.Append(" ");
            sb.Append(AppSettingsUtil.ObterConfiguracao("DebugMode"));
            sb.Append(" ");
            // Accents and double quotes are removed from the company name so the label stays one
            // quoted argument, for example 'São' becomes 'Sao'.
            sb.Append("\"" + RemoverAcentos(AppSettingsUtil.ObterConfiguracao("EmpresaNome")).Replace("\"", string.Empty) + " CNPJ: " + AppSettingsUtil.ObterConfiguracao("EmpresaCNPJ") + "\"");
            return sb.ToString();
        }

        private string RemoverAcentos(string palavra)
        {
            // FormD splits accented letters into a base letter plus combining marks, and dropping
            // NonSpacingMark characters keeps only the base letters.
            return new string(palavra.Normalize(NormalizationForm.FormD)
                .Where(ch => char.GetUnicodeCategory(ch)
                != System.Globalization.UnicodeCategory.NonSpacingMark).ToArray()
            );
        }
    }
}
