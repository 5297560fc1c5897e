#!/usr/bin/env bash
# Builds the stand-ins for the vendor's programs that GSI runs, used when running GSI under Mono on
# Linux, and puts each where GSI looks for it: GetSystemInfo.exe, avz.7z (holding avz.exe) and
# un_s.exe beside GSI.exe; avp.com and klnagchk.exe under /Program Files. The data files beside
# un_s.exe, avp.com and klnagchk.exe are installed only when missing, so a user's edits stay.
# Needs mono-complete (mcs) and p7zip-full (7z).
# Usage: GSI_BIN=... STANDIN=... bash stubs/vendor/build.sh
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
repo=$(cd "$here/../.." && pwd)
GSI_BIN=${GSI_BIN:-$repo/src/bin/Debug/net48}
STANDIN=${STANDIN:-/opt/gsi-standin}
work="$STANDIN/build/vendor"
avp_dir="/Program Files/Daldario Anti-Virus"
agent_dir="/Program Files/Daldario Lab/NetworkAgent"
compression="-r:System.IO.Compression.dll -r:System.IO.Compression.FileSystem.dll"

mkdir -p "$work" "$GSI_BIN" "$avp_dir" "$agent_dir"

install_default() {
    [ -e "$2" ] || cp "$1" "$2"
}

mcs -nologo -out:"$GSI_BIN/GetSystemInfo.exe" $compression "$here/GetSystemInfo/GetSystemInfo.cs"

mcs -nologo -out:"$GSI_BIN/un_s.exe" "$here/un_s/UnS.cs" "$here/un_s/InstalledSoftware.cs"
install_default "$here/un_s/un_s_list.txt" "$GSI_BIN/un_s_list.txt"

# avz.exe is built into a clean folder, archived there and then moved in one step, because GSI
# waits for avz.7z to appear.
rm -rf "$work/avz"
mkdir -p "$work/avz"
mcs -nologo -out:"$work/avz/avz.exe" $compression "$here/avz/Avz.cs"
(cd "$work/avz" && 7z a -t7z -bd -bso0 avz.7z avz.exe)
mv -f "$work/avz/avz.7z" "$GSI_BIN/avz.7z"

mcs -nologo -out:"$work/avp.exe" "$here/avp/AvpCom.cs" "$here/avp/AvpProfile.cs"
cp "$work/avp.exe" "$avp_dir/avp.com"
install_default "$here/avp/avp_settings.ini" "$avp_dir/avp_settings.ini"

mcs -nologo -out:"$agent_dir/klnagchk.exe" "$here/klnagchk/Klnagchk.cs"
install_default "$here/klnagchk/klnagchk.ini" "$agent_dir/klnagchk.ini"
