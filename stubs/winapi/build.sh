#!/bin/bash
# Builds libgsiwinapi.so, the stand-in for the Windows API functions GSI calls under Mono on Linux,
# into GSI_BIN beside GSI.exe (GSI.exe.config maps kernel32, user32 and wevtapi to it).
set -euo pipefail

here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
repo="$(cd "$here/../.." && pwd)"
GSI_BIN="${GSI_BIN:-$repo/src/bin/Debug/net48}"

mkdir -p "$GSI_BIN"
gcc -shared -fPIC -O2 -Wall -o "$GSI_BIN/libgsiwinapi.so" "$here/gsiwinapi.c" -ldl
