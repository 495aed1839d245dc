/*
 * Status record of one computer: company id, program and monitor versions, disk space as text, and
 * the dates of the first and latest video, with the full company attached.
 */
using System;

namespace Filmagem.Model.DTO
{
    public class StatusDTO
    {
        public int LogId { get; set; }
        public int EmpresaId { get; set; }
        public string NomeComputador { get; set; }
        public string VersaoFilmagem { get; set; }
        public string VersaoMonitor { get; set; }
        public string EspacoDisco { get; set; }
        public string EspacoDiscoLivre { get; set; }
        public DateTime DataUltimoVideo { get; set; }
        public DateTime DataPrimeiroVideo { get; set; }
        public EmpresaDTO Empresa { get; set; }
    }
}
