#!/usr/bin/env bash
# Installs what a fresh machine lacks, builds everything, starts the SQL Server stand-in (stubs/) and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
./build.sh
stubs/standin.sh start
set -a; . stubs/settings.env; set +a
nuget="$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')"
log="$(mktemp)"
status=0
mono "$nuget/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/Backend.Tests/bin/Debug/net48/Backend.Tests.dll "$@" | tee "$log" || status=$?
summary="$(grep -Eo 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$log" | tail -n 1)"
rm -f "$log"
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
read -r total errors failed skipped <<<"$(echo "$summary" | grep -Eo '[0-9]+' | tr '\n' ' ')"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit $status
