#!/usr/bin/env bash
# Builds the library and runs its tests under a virtual display (the error boxes need one).
set -euo pipefail
cd "$(dirname "$0")"
xvfb-run -a dotnet test
