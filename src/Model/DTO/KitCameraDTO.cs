/*
 * One company's camera kit; the number of Camera entries becomes the number of active cameras.
 */
using System.Collections.Generic;

namespace Filmagem.Model.DTO
{
	public class KitCameraDTO
	{
		public int CodKit { get; set; }
		public int CodEmpresa { get; set; }
		public string Nome { get; set; }
		public List<CameraDTO> Camera { get; set; }
	}
}
