#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono inside Xvfb, with a registry
# and a home folder of their own, so a run never touches the user's.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/BetterSMS.Tests/BetterSMS.Tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out="$PWD/tests/BetterSMS.Tests/bin/Debug/net48"
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
export HOME="$tmp/home" MONO_REGISTRY_PATH="$tmp/registry" MONO_IOMAP=all LD_LIBRARY_PATH="$out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
mkdir -p "$HOME"
xvfb-run -a mono "$runner" "$out/BetterSMS.Tests.dll" -noshadow -noappdomain "$@"
