/*
 * Request body naming a company and a kit; a value that is not set serializes as 0.
 */
namespace Filmagem.Model.DTO.Dominio
{
	public class EmpresaKitDominioDTO
	{
		public int EmpresaID { get; set; }
		public int CodKit { get; set; }
	}
}
