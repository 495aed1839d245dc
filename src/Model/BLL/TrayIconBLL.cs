/*
 * Holds one notification-area icon shared by the whole program and shows balloon messages on it.
 * Iniciar loads ./LogoFilmagem.ico from the working directory and makes the icon visible.
 * Notificar changes only the balloon text, title and icon type.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Filmagem.Model.BLL
{
    public static class TrayIconBLL
    {
        public static NotifyIcon Icon = new NotifyIcon();

        public static void Iniciar()
        {
            Icon.Icon = new Icon("./LogoFilmagem.ico");
            Icon.Visible = true;
            Icon.Text = "Filmagem " + Application.ProductVersion;
            Icon.BalloonTipText = "Filmagem Iniciado";
            Icon.BalloonTipTitle = "Filmagem " + Application.ProductVersion;
            Icon.BalloonTipIcon = ToolTipIcon.Info;
            // Asks for a 2000 ms balloon with the startup message.
            Icon.ShowBalloonTip(2000);
        }

        public static void Notificar(string mensagem)
        {
            Icon.BalloonTipText = mensagem;
            Icon.BalloonTipTitle = "Filmagem " + Application.ProductVersion;
            Icon.BalloonTipIcon = ToolTipIcon.Info;
            Icon.ShowBalloonTip(2000);
        }
    }
}
