/* Stand-in for ValidarVideo.dll, the native clip check of ValidadorDeVideos. Built on Debian's
   libavformat as libValidarVideo.so: true only when the file (backslashes taken as separators)
   opens as media holding a video stream. */
#include <libavformat/avformat.h>
#include <stdlib.h>
#include <string.h>

int ValidarVideo(const char *caminho)
{
    AVFormatContext *contexto = NULL;
    char *arquivo = strdup(caminho);
    int valido = 0;

    for (char *letra = arquivo; *letra; letra++)
        if (*letra == '\\')
            *letra = '/';
    if (avformat_open_input(&contexto, arquivo, NULL, NULL) == 0)
    {
        valido = avformat_find_stream_info(contexto, NULL) >= 0
            && av_find_best_stream(contexto, AVMEDIA_TYPE_VIDEO, -1, -1, NULL, 0) >= 0;
        avformat_close_input(&contexto);
    }
    free(arquivo);
    return valido;
}
