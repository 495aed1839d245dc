#!/usr/bin/python3
"""Stand-in for the station's IP cameras.

An RTSP server on 127.0.0.1 (GStreamer's, from Debian's packages) serving a live test pattern for
each camera n: rtsp://127.0.0.1:PORT/camN, the recording stream, and /camNhd, the larger snapshot
stream.
"""
import argparse
import gi

gi.require_version("Gst", "1.0")
gi.require_version("GstRtspServer", "1.0")
from gi.repository import GLib, Gst, GstRtspServer

FLUXO = ("( videotestsrc is-live=true pattern={padrao} ! video/x-raw,width={largura},height={altura},framerate=15/1 "
         "! x264enc tune=zerolatency speed-preset=ultrafast key-int-max=15 "
         "! rtph264pay name=pay0 pt=96 )")

if __name__ == "__main__":
    argumentos = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    argumentos.add_argument("--porta", default="8554")
    argumentos.add_argument("--cameras", type=int, default=4)
    opcoes = argumentos.parse_args()
    Gst.init(None)
    servidor = GstRtspServer.RTSPServer(address="127.0.0.1", service=opcoes.porta)
    for camera in range(opcoes.cameras):
        for sufixo, largura, altura in (("", 640, 360), ("hd", 1280, 720)):
            fabrica = GstRtspServer.RTSPMediaFactory()
            fabrica.set_launch(FLUXO.format(padrao=camera % 4 * 6, largura=largura, altura=altura))
            fabrica.set_shared(True)
            servidor.get_mount_points().add_factory("/cam%d%s" % (camera, sufixo), fabrica)
    servidor.attach(None)
    GLib.MainLoop().run()
