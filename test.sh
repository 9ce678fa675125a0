#!/usr/bin/env bash
# Builds the library and runs its tests under a virtual display (the error boxes need one),
# with the pty shim (stubs/ptyline.c) preloaded so that Mono's SerialPort can open socat's ptys.
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/ptyline.so stubs/ptyline.c -ldl
LD_PRELOAD=$PWD/stubs/ptyline.so xvfb-run -a dotnet test
