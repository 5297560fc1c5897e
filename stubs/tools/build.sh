#!/bin/bash
# Builds the stand-ins for the Windows tools GSI runs by bare name (regedit.exe, sc, fltmc, ipconfig,
# netsh, tracert), used when running under Mono on Linux, into $STANDIN/path, which goes first on PATH.
set -euo pipefail

here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
STANDIN="${STANDIN:-/opt/gsi-standin}"

mkdir -p "$STANDIN/path"
mcs -nologo -optimize+ -out:"$STANDIN/path/regedit.exe" "$here/Regedit.cs"
for tool in sc fltmc ipconfig netsh tracert; do
    install -m 755 "$here/$tool" "$STANDIN/path/$tool"
done
