#!/usr/bin/env bash
# Builds everything and runs the tests under Mono (in Xvfb: some tests open windows).
# Its last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all VALRALIA_NONINTERACTIVE=1
dotnet build ValraliaADFGISChecker.sln -nologo -v q -clp:ErrorsOnly || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
# The runner runs from build/, so that the program's folder (Application.StartupPath) is build/.
cp "$packages"/xunit.runner.console/2.9.3/tools/net472/* build/
xvfb-run -a mono --debug build/xunit.console.exe build/Valralia.Tests.dll -parallel none "$@" | tee build/test-output.txt
status=${PIPESTATUS[0]}
summary=$(grep -E 'Total: [0-9]+' build/test-output.txt | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $status
