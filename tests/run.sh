#!/bin/bash
# Builds the program and its tests, runs them with xunit's console runner under mono (in Xvfb),
# and ends with the line "N passed, N failed". Exit status is non-zero when a test fails.
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build tests/DraroDor.Tests/DraroDor.Tests.csproj -c Release -nologo -v q || exit 2
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all
out=$(mktemp)
xvfb-run -a -s "-screen 0 800x600x24" mono "$runner" tests/DraroDor.Tests/bin/Release/net48/DraroDor.Tests.dll -parallel none -noshadow "$@" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
total=$(grep -oE 'Total: [0-9]+' "$out" | tail -1 | grep -oE '[0-9]+')
failed=$(grep -oE 'Failed: [0-9]+' "$out" | tail -1 | grep -oE '[0-9]+')
errors=$(grep -oE 'Errors: [0-9]+' "$out" | tail -1 | grep -oE '[0-9]+')
skipped=$(grep -oE 'Skipped: [0-9]+' "$out" | tail -1 | grep -oE '[0-9]+')
rm -f "$out"
total=${total:-0}; failed=$(( ${failed:-0} + ${errors:-0} )); skipped=${skipped:-0}
echo "$(( total - failed - skipped )) passed, $failed failed, $skipped skipped"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
