#!/usr/bin/env bash
# Prepares the stand-ins once: installs the Debian packages they use, builds GSI and each
# stand-in, and puts each where GSI looks for it (see README, "Stand-ins").
set -euo pipefail
repo=$(cd "$(dirname "$0")/.." && pwd)
export STANDIN=${STANDIN:-/opt/gsi-standin}
export GSI_BIN=${GSI_BIN:-$repo/src/bin/Debug/net48}

need=()
for pkg in mono-complete xvfb xauth p7zip-full gcc iproute2; do
    dpkg -s "$pkg" >/dev/null 2>&1 || need+=("$pkg")
done
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

dotnet build "$repo/src/GSI.csproj" -nologo -v q
# A workstation has the Security Center WMI namespace; its product lists start empty.
mkdir -p "$STANDIN/Windows/System32/wbem/StandIn/root/SecurityCenter2" "$STANDIN/path"
for part in winapi tools vendor; do
    bash "$repo/stubs/$part/build.sh"
done
