/*
 * Starts the application by showing the tray icon and waiting for parameter setup. It then
 * launches status reporting, clock and cleanup work as background tasks, starts the panoramic and
 * recording cameras, and parks the calling thread in an endless sleep. Iniciar first saves this
 * machine's IPv4 address to app settings, then runs Executar through the base class's error
 * handling.
 */
using Filmagem.Model.BLL;
using Filmagem.Model.BLL.Interface;
using Filmagem.Model.BLL.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Filmagem.Controller
{
    public class FilmagemController : Processo
    {
        public override void Executar()
        {
            TrayIconBLL.Iniciar();
            // Blocks until ParametrizadoBLL finishes, so it completes before any of the tasks
            // below start.
            new ParametrizadoBLL().Iniciar().Wait();
            try
            {
                // These tasks are discarded, so an exception thrown inside them does not reach the
                // catch below.
                _ = Task.Run(async () =>
                {
                    await new ComunicarStatusBLL().Iniciar();
                });

                _ = Task.Run(async () =>
                {
                    await new RelogioBLL().Iniciar();
                });

                _ = Task.Run(async () =>
                {
                    await new LimpadorBLL().Iniciar();
                });
                new FilmagemBLL().IniciarCamerasPanoramicas();
                new FilmagemBLL().IniciarCamerasDeGravacao();
                while (true) Thread.Sleep(1000000);
            }
            catch (Exception e)
            {
                new ObterStatusErro().RegistrarErro(e.Message);
            }
        }

        public override Task Iniciar()
        {
            new AppSettingsUtil().AlterarAppSettings("MeuIP", new ValidadorDeConexao().ObterMeuIP());
            return base.Iniciar();
        }
    }
}
