/* Stand-in for the two Win32 console calls of Program.AtivarDesativarJanela: kernel32's
   GetConsoleWindow and user32's ShowWindow. Mono finds this library as libuser32.so, and
   kernel32's call through LD_PRELOAD. It keeps one console window and whether it is shown. */
static int console_visivel = 1;

void *GetConsoleWindow(void)
{
    return &console_visivel;
}

/* SW_HIDE is 0 and SW_SHOW is 5; returns whether the window was visible before the call. */
int ShowWindow(void *janela, int comando)
{
    int anterior;
    if (janela != &console_visivel)
        return 0;
    anterior = console_visivel;
    console_visivel = comando != 0;
    return anterior;
}
