#!/usr/bin/python3
"""Stand-in for GravadorOpenCV.exe, the recorder that OpenCVBLL runs from the working directory.

Arguments as OpenCVBLL.PopularGravacao builds them: stream, output path, frame rate, width, height,
bitrate (bit/s), debug flag, caption. Records the stream for one minute into that path (backslashes
taken as separators) at that size, rate and bitrate, with the caption drawn on the picture, through
Debian's ffmpeg. On failure the last line it prints starts with "Erro:".
"""
import os, subprocess, sys, tempfile

if len(sys.argv) != 9:
    print("Erro: esperados 8 argumentos, recebidos %d" % (len(sys.argv) - 1))
    sys.exit(1)
fonte, saida, quadros, largura, altura, taxa, debug, legenda = sys.argv[1:]
saida = saida.replace("\\", "/")
with tempfile.NamedTemporaryFile("w", suffix=".txt") as texto:
    texto.write(legenda)
    texto.flush()
    filtro = ("scale=%s:%s,drawtext=textfile=%s:expansion=none:fontcolor=white:fontsize=16:box=1:boxcolor=black@0.5:x=8:y=h-th-8"
              % (largura, altura, texto.name))
    gravacao = subprocess.run(
        ["/usr/bin/ffmpeg", "-y", "-loglevel", "info" if debug == "True" else "error", "-rtsp_transport", "tcp",
         "-timeout", "20000000", "-i", fonte, "-t", "60", "-an", "-vf", filtro, "-r", quadros,
         "-c:v", "libx264", "-b:v", taxa, "-pix_fmt", "yuv420p", saida],
        stderr=subprocess.PIPE, text=True)
if gravacao.returncode != 0 or not os.path.isfile(saida):
    linhas = gravacao.stderr.strip().splitlines() or ["ffmpeg saiu com código %d" % gravacao.returncode]
    print("Erro: %s: %s" % (fonte, linhas[-1]))
    sys.exit(1)
