#!/usr/bin/env bash
# Builds the whole product and runs every test under Mono, on a virtual display, with the
# pseudo-terminal ioctl library preloaded so that the stand-in board can be reached.
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build comlanmenotelvonia.slnx
PRELOAD=$(bash stubs/build-preload.sh)

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
set +e
MONO_IOMAP=all LD_PRELOAD="$PRELOAD" xvfb-run -a mono "$runner" tests/bin/Debug/net48/comlanmenotelvonia.Tests.dll "$@" | tee "$log"
status=${PIPESTATUS[0]}
set -e
# One plain closing line: N passed, N failed.
awk -F'[:,]' '/Total:/ { printf "%d passed, %d failed, %d skipped\n", $2 - $4 - $6 - $8, $4 + $6, $8 }' "$log"
rm -f "$log"
exit "$status"
