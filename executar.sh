#!/usr/bin/env bash
# Builds Filmagem, its tests and its stand-ins (stubs/), and runs the tests or starts the program.
#   ./executar.sh testar    builds everything and runs the tests
#   ./executar.sh iniciar   builds everything and starts Filmagem with its stand-ins in execucao/
set -euo pipefail
raiz=$(cd "$(dirname "$0")" && pwd)
programa=$raiz/src/bin/Debug/net48
testes=$raiz/tests/bin/Debug/net48
export MONO_IOMAP=all

compilar() {
  dotnet build "$raiz/tests/Filmagem.Tests.csproj" -nologo -v q
  mkdir -p "$raiz/stubs/bin"
  gcc -shared -fPIC -O2 -o "$raiz/stubs/bin/libValidarVideo.so" "$raiz/stubs/ValidarVideo.c" $(pkg-config --cflags --libs libavformat)
  gcc -shared -fPIC -O2 -o "$raiz/stubs/bin/libuser32.so" "$raiz/stubs/user32.c"
}

# Lays the program and the stand-ins it runs from its working directory into $1, with a copy of
# Mono's runtime named Filmagem: other processes see that name, as Windows shows Filmagem.exe.
preparar() {
  mkdir -p "$1/filmagem"
  cp -r "$programa"/. "$1"
  cp /usr/bin/mono-sgen "$1/Filmagem"
  cp "$raiz"/stubs/bin/*.so "$raiz/stubs/ffmpeg" "$1"
  cp "$raiz/stubs/GravadorOpenCV.py" "$1/GravadorOpenCV.exe"
}

# Starts the web service and the cameras in the background, unless they are already up.
servicos() {
  if ! (exec 3<>/dev/tcp/127.0.0.1/8090) 2>/dev/null; then
    /usr/bin/python3 "$raiz/stubs/servico_web.py" --pasta "$1/servico_web" >"$1/servico_web.log" 2>&1 &
  fi
  if ! (exec 3<>/dev/tcp/127.0.0.1/8554) 2>/dev/null; then
    /usr/bin/python3 "$raiz/stubs/cameras.py" >"$1/cameras.log" 2>&1 &
  fi
  trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
  sleep 2
}

# Runs its arguments on the display, or on a new Xvfb when there is none.
tela() {
  if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1024x768x24" "$@"; fi
}

compilar
export PATH=$raiz/stubs:$PATH
case "${1:-}" in
  testar)
    rm -rf "$testes/filmagem" "$testes/servico_web"
    preparar "$testes"
    cp "$programa/Filmagem.exe.config" "$testes/filmagem/"
    servicos "$testes"
    cd "$testes"
    situacao=0
    tela env LD_PRELOAD="$testes/libuser32.so" mono xunit.console.exe Filmagem.Tests.dll -noshadow -parallel none -appdomains denied >resultado.txt 2>&1 || situacao=$?
    pkill -f "$testes/|/filmagem-[0-9a-f]{32}/" || true
    cat resultado.txt
    grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' resultado.txt |
      awk -F'[:,] *' '{ print "Testes: " $2 - $4 - $6 - $8 " passed, " $4 + $6 " failed, " $8 " skipped" }'
    exit "$situacao"
    ;;
  iniciar)
    preparar "$raiz/execucao"
    servicos "$raiz/execucao"
    cd "$raiz/execucao"
    tela env LD_PRELOAD="$raiz/execucao/libuser32.so" ./Filmagem Filmagem.exe
    ;;
  *)
    echo "uso: $0 testar|iniciar" >&2
    exit 2
    ;;
esac
