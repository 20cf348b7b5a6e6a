#!/usr/bin/env bash
# Builds the program and starts it under Mono with the phone's stand-ins (README, "Start").
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BetterSMS/BetterSMS.csproj -nologo -v q
out="$PWD/BetterSMS/bin/Debug/net48"
data="$HOME/.bettersms"
mkdir -p "$data/registry"
export BETTERSMS_DEVICE="${BETTERSMS_DEVICE:-$data/device.xml}"
[ -e "$BETTERSMS_DEVICE" ] || cp stubs/Device/sample-device.xml "$BETTERSMS_DEVICE"
export MONO_IOMAP=all MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$data/registry}"
export LD_LIBRARY_PATH="$out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
exec mono "$out/BetterSMS.exe" "$@"
