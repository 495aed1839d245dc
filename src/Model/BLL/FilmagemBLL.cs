/*
 * Starts one background task per active camera, both for snapshot serving and for recording, using
 * the count in FilmagemConst.CamerasAtivas.
 */
using System.Threading;
using Filmagem.Model.BLL.Utils;
using System.Threading.Tasks;

namespace Filmagem.Model.BLL
{
	public class FilmagemBLL
	{
		public void IniciarCamerasPanoramicas()
		{
			for (int i = 0; i < FilmagemConst.CamerasAtivas; i++)
			{
				// A fresh copy per iteration, so each task gets its own camera number and not the
				// final value of i.
				int captura = i;
				Task.Run(async () =>
				{
					await new CapturaPanoramicaBLL(captura).Iniciar();
				});
			}
		}

		public void IniciarCamerasDeGravacao()
		{
			int camerasAtivas = FilmagemConst.CamerasAtivas;
			while (camerasAtivas > 0)
			{
				camerasAtivas--;
				// Copy the value so each task records its own camera, whenever it runs.
				int gravacao = camerasAtivas;
				Task.Run(async () =>
				{
					await new GravacaoBLL(gravacao).Iniciar();
				});
				// Recording tasks start spaced by FilmagemConst.Segundo, from the highest camera
				// down: with 3 cameras, 2, then 1, then 0.
				Thread.Sleep(FilmagemConst.Segundo);
			}
		}
	}
}
