#!/usr/bin/env bash
# Builds everything and runs the tests under Mono (and Xvfb where there is no display);
# ends with a line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build City.sln -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
x=""; [ -n "${DISPLAY:-}" ] || x="xvfb-run -a"
MONO_IOMAP=all $x mono "$runner" tests/bin/Debug/net48/City.Tests.dll -noshadow | tee /tmp/city-tests.log
rc=${PIPESTATUS[0]}
line=$(grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" /tmp/city-tests.log | tail -1)
read -r total errors failed skipped <<<"$(echo "$line" | grep -oE "[0-9]+" | tr '\n' ' ')"
echo "$(( ${total:-0} - ${errors:-0} - ${failed:-0} - ${skipped:-0} )) passed, $(( ${failed:-0} + ${errors:-0} )) failed"
[ -n "$line" ] && exit $rc || exit 1
