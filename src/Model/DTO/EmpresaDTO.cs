/*
 * One company in the list that the setup screen receives sorted by Nome.
 */
using System;

namespace Filmagem.Model.DTO
{
    public class EmpresaDTO
    {
        public int EmpresaID { get; set; }
        public string Nome { get; set; }
        public string CNPJ { get; set; }
        public DateTime DataInsercao { get; set; }
    }
}
