#!/usr/bin/env bash
# Starts the stand-ins, runs the given command with their environment, then stops them:
#  - the company's document service (servico.py) as the HTTP proxy of the program's WebClient calls;
#  - the FTP server (Debian's python3-pyftpdlib) on localhost:2121, user selravex, password selravex,
#    folder stubs/build/ftp;
#  - the TWAIN manager and scanner (twain/twain_32.c), built as libtwain_32.so and libkernel32.so;
#    its feeder is SELRAVEX_ALIMENTADOR (default stubs/build/alimentador).
# It also lays out the program's work folder under trabalho/ with the ok.png logo.
set -eu
raiz=$(cd "$(dirname "$0")/.." && pwd)
build=$raiz/stubs/build
mkdir -p "$build/ftp" "$build/alimentador" "$raiz/trabalho/C:\\SistemaTelrebex\\Digitalizar"
cp "$raiz/src/logo/ok.png" "$raiz/trabalho/C:\\SistemaTelrebex\\Digitalizar\\logo\\ok.png"
gcc -shared -fPIC -O2 -o "$build/libtwain_32.so" "$raiz/stubs/twain/twain_32.c"
cp "$build/libtwain_32.so" "$build/libkernel32.so"

/usr/bin/python3 "$raiz/stubs/servico.py" 8765 & servico=$!
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d "$build/ftp" -u selravex -P selravex 2>"$build/ftp.log" & ftp=$!
trap 'kill $servico $ftp 2>/dev/null' EXIT
for porta in 8765 2121; do
    until (exec 3<>/dev/tcp/127.0.0.1/$porta) 2>/dev/null; do sleep 0.2; done
done

export http_proxy=http://127.0.0.1:8765 no_proxy=localhost,127.0.0.1
export LD_LIBRARY_PATH=$build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
export SELRAVEX_ALIMENTADOR=${SELRAVEX_ALIMENTADOR:-$build/alimentador} SELRAVEX_FTP=$build/ftp
"$@"
