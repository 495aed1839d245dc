/*
 * Exercises the maintenance services: clock resync, removal of old monthly recording folders, tray
 * notifications, and error reports written to the web service's erros.log.
 */
using Filmagem.Model.BLL;
using Filmagem.Model.BLL.Utils;
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Filmagem.Tests
{
    public class ManutencaoTests
    {
        [Fact]
        public void RelogioEhRessincronizado()
        {
            // The log is deleted first, so a single line proves that AjustarRelogio made exactly
            // one accepted request.
            File.Delete("w32tm.log");
            new RelogioBLL().AjustarRelogio();
            // The w32tm stand-in notes each request it accepts: only "/resync /force".
            Assert.Single(File.ReadAllLines("w32tm.log"));
        }

        [Fact]
        public void LimpezaApagaSoOsMesesAntigosDaGravacao()
        {
            string Mes(int meses)
            {
                var data = DateTime.Now.AddMonths(-meses);
                return Utils.ObterCaminho($"Cam3\\{data.Year}\\{data.Month}");
            }
            // Folders are created for 0, 2, 3 and 5 months ago. The test expects the two-month-old
            // folder to stay and those three or more months old to be removed.
            foreach (var meses in new[] { 0, 2, 3, 5 })
                Directory.CreateDirectory(Mes(meses));

            // The cleanup that runs between 00:00 and 00:15.
            typeof(LimpadorBLL).GetMethod("ExecutarAcoesDeLimpeza", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new LimpadorBLL(), null);

            Assert.True(Directory.Exists(Mes(0)));
            Assert.True(Directory.Exists(Mes(2)));
            Assert.False(Directory.Exists(Mes(3)));
            Assert.False(Directory.Exists(Mes(5)));
        }

        [Fact]
        public void ErroVaiAoServicoEAvisoParaABandeja()
        {
            TrayIconBLL.Iniciar();
            TrayIconBLL.Notificar("Aviso de teste");
            Assert.True(TrayIconBLL.Icon.Visible);
            Assert.Equal("Aviso de teste", TrayIconBLL.Icon.BalloonTipText);
            // Hidden again, so that Mono's finalizer of the icon has no balloon to close at exit.
            TrayIconBLL.Icon.Visible = false;

            Apoio.Configurar("MeuIP", "estacao-teste");
            new ObterStatusErro().RegistrarErro("Falha de teste");
            // The reported line must name the station from the MeuIP setting after " em ", ahead
            // of the message.
            Assert.Contains(" em estacao-teste: Falha de teste", Apoio.Erros());
        }
    }
}
