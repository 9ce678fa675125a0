#!/usr/bin/env bash
# bash example/run.sh DEVICE VALUE...   e.g.  bash example/run.sh D 1234 ABCD 0007
# Builds, joins a socat pty pair, serves one end with the PLC stand-in and runs the example on the
# other; stops what it started when it ends.
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyline.so stubs/ptyline.c -ldl
dotnet build -nologo -v q stubs/PlcStandIn/PlcStandIn.csproj
dotnet build -nologo -v q example/Example.csproj
export LD_PRELOAD=$PWD/stubs/ptyline.so

line=$(mktemp -d)
socat pty,raw,echo=0,link="$line/plc" pty,raw,echo=0,link="$line/pc" &
socat_pid=$!
plc_pid=
trap 'kill $plc_pid $socat_pid 2>/dev/null; rm -rf "$line"' EXIT
while [ ! -e "$line/plc" ] || [ ! -e "$line/pc" ]; do sleep 0.1; done

mono stubs/PlcStandIn/bin/Debug/net48/PlcStandIn.exe "$line/plc" &
plc_pid=$!
sleep 1

display=()
[ -n "${DISPLAY:-}" ] || display=(xvfb-run -a)
"${display[@]}" mono example/bin/Debug/net48/Example.exe "$line/pc" "$@"
echo "frame log: example/bin/Debug/net48/Log/"
