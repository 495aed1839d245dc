/*
 * Shared constants. Delays are in milliseconds for Thread.Sleep, durations are in seconds for
 * ffmpeg -t, and timeouts are in microseconds for ffmpeg -stimeout.
 */
namespace Filmagem.Model.BLL.Utils
{
    public static class FilmagemConst
    {
        public const int DelayDe1min = 60000;
        public const int DelayDe30min = 1800000;
        public const int DelayDe24horas = 86400000;

        public const int Minuto = 60;
        /// <summary>
        /// Milliseconds, so Segundo * 5 is a 5000 ms wait.
        /// </summary>
        public const int Segundo = 1000;
        public const int SegundoEmMicrosegundos = 1000000;

        /// <summary>
        /// One subtitle cue per second of a 60 s clip.
        /// </summary>
        public const int LinhasLegenda = 60;

        public static int CamerasAtivas { get; set; }
        public static readonly string[] Argumentos = new string[] {
            "--sout",
            "--run-time 60",                                    //Segundos de gravação
            "--stop-time=60",                                   //Tempo limite de gravação
        };
        public const string FormatoHoraMinutoSegundo = "HH:mm:ss";
        public const string FormatoDiaMesAno = "dd/MM/yyyy";

        /// <summary>
        /// Appended to HH:mm:ss to make an SRT time such as 00:00:01,000.
        /// </summary>
        public const string PrecisaoDecimalLegenda = ",000";

        /// <summary>
        /// In minutes: the age at which FFMPEGBLL kills an ffmpeg process.
        /// </summary>
        public const int LimiteDeTempoParaExecucao = 2;
    }
}
