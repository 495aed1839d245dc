/*
 * Reply of the activation call. ParametrizadoBLL copies these fields into the settings, and the
 * number of entries in KitCamera.Camera sets how many cameras run.
 */
using Filmagem.Model.DTO;
using System;

namespace Filmagem.Model.DTO.Dominio
{
    public class EmpresaDominioDTO
    {
        public int EmpresaID { get; set; }
        public string Nome { get; set; }
        public string CNPJ { get; set; }
        public string RepositorioUpdate { get; set; }
        public DateTime DataInsercao { get; set; }
        public KitCameraDTO KitCamera { get; set; }
    } 
}
